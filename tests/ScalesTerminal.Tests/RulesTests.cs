/*
 * Checks frame coding and tare storage without a terminal. Reflection reaches the private search
 * frames in ScaleSearchList and the private DecodeData, so both can be compared with what CodeData
 * builds. TareData.GetNewTareData turns typed kilograms into whole grams. DataTareStore keeps the
 * tare list in TareData.u7 under local application data.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using ScalesSyrifen;
using Xunit;

namespace ScalesTerminal.Tests
{
    public class RulesTests
    {
        [Theory]
        [InlineData("commandA0", 0xA0)]
        [InlineData("command00", 0x00)]
        [InlineData("command90", 0x90)]
        public void CodeDataMakesTheSearchFrames(string _field, byte _command)
        {
            // Each prebuilt search frame must equal what CodeData builds for the same command with
            // no payload, and that frame is eight bytes long.
            byte[] _frame = (byte[])typeof(ScaleSearchList).GetField(_field, BindingFlags.Instance | BindingFlags.NonPublic)
                .GetValue(new ScaleSearchList());
            byte[] _coded;
            Assert.Equal(8, new ScalesSyrifenLocal().CodeData(_command, out _coded));
            Assert.Equal(_frame, _coded);
        }

        [Fact]
        public void DecodeDataRejectsBrokenFrames()
        {
            ScalesSyrifenLocal _link = new ScalesSyrifenLocal();
            MethodInfo _decode = typeof(ScalesSyrifenLocal).GetMethod("DecodeData", BindingFlags.Instance | BindingFlags.NonPublic);
            // DecodeData returns 0 for the good frame and a distinct code for each break: 8 for
            // the seven-byte frame, 9 for an altered byte 1, 10 for an altered byte 3 and 11 for
            // an altered last byte.
            Func<byte[], object> _code = _f => _decode.Invoke(_link, new object[] { _f, _f.Length });
            byte[] _good;
            _link.CodeData(80, new byte[] { 1, 2, 3, 4 }, out _good);

            Assert.Equal(0, _code(_good));
            Assert.Equal(8, _code(new byte[] { 0xF8, 0x55, 0xCE, 1, 0, 0, 0 }));
            byte[] _preamble = (byte[])_good.Clone();
            _preamble[1] = 0x56;
            Assert.Equal(9, _code(_preamble));
            byte[] _length = (byte[])_good.Clone();
            _length[3]++;
            Assert.Equal(10, _code(_length));
            byte[] _crc = (byte[])_good.Clone();
            _crc[_crc.Length - 1]++;
            Assert.Equal(11, _code(_crc));
        }

        [Fact]
        public void GetNewTareDataTakesGramsTruncated()
        {
            // Kilograms become grams with the fraction dropped, so 0,7505 gives 750, not 751.
            Assert.Equal(750, TareData.GetNewTareData("0,7505", "a").TareValue);
            Assert.Equal(1500, TareData.GetNewTareData("1.5", "b").TareValue);
            Assert.Equal(1005, TareData.GetNewTareData("1,005", "d").TareValue);
            // Text that is not a number gives null instead of a TareData.
            Assert.Null(TareData.GetNewTareData("x", "c"));

            // Under a culture whose separator is a dot, a comma still separates the decimals.
            CultureInfo _culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo("en-US");
            try
            {
                Assert.Equal(1500, TareData.GetNewTareData("1,5", "e").TareValue);
            }
            finally
            {
                // The thread's culture is restored even if the assertion fails.
                Thread.CurrentThread.CurrentCulture = _culture;
            }
        }

        [Fact]
        public void TareStoreKeepsTheListAndRefusesAnotherType()
        {
            Assert.True(DataTareStore.SetTareData(new List<TareData> { new TareData(500, "Ящик"), new TareData(1200, "Поддон") }));
            List<TareData> _list = DataTareStore.GetTareData();
            Assert.Equal(new[] { 500, 1200 }, _list.ConvertAll(_t => _t.TareValue));
            Assert.Equal(new[] { "Ящик", "Поддон" }, _list.ConvertAll(_t => _t.TareDescription));

            // A list of another type written into the store's own file makes GetTareData return
            // null.
            string _path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TareData.u7");
            using (FileStream _fs = new FileStream(_path, FileMode.Create))
                new BinaryFormatter().Serialize(_fs, new List<string> { "x" });
            Assert.Null(DataTareStore.GetTareData());
        }
    }
}
