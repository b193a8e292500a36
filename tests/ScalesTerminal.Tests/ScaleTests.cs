/*
 * Tests Scale through a Device, which pairs a Terminal holding the given load in grams with a
 * Scale connected to it. Disposing the Device stops the Scale's process. A change made on the
 * terminal, or by a command, reaches the Scale's getters only after a later reading, so those
 * checks poll with Ui.Wait.
 */
using ScalesSyrifen;
using TerminalStandIn;
using Xunit;

namespace ScalesTerminal.Tests
{
    public class ScaleTests
    {
        [Fact]
        public void ReadsWeightAndInfo()
        {
            using (Device _d = new Device(1250))
            {
                Scale _s = _d.Scale;
                WData _w = _s.GetAllScaleData();
                // GetAllScaleData and the separate getters give the same reading: text with a
                // comma and three decimals, and a double in kilograms.
                Assert.Equal(new object[] { "1,250", 1.25, "0,000", true, false, false, 3 },
                    new object[] { _w.Weigth, _w.dWeigth, _w.Tare, _w.isStable, _w.isZero, _w.isTare, _w.P100Version });
                Assert.Equal(new object[] { "1,250", 1.25, "0,000", 0.0, true, false, false },
                    new object[] { _s.GetWegth(), _s.GetdWegth(), _s.GetTare(), _s.GetdTare(), _s.GetStable(), _s.GetZero(), _s.GetNet() });
                Assert.Equal(new[] { "Весы 1", "1001", "1001, Весы 1", "100301", "Весовой терминал", "01.06.2025", "Ethernet:127.0.0.1:5001", "123456" },
                    new[] { _s.GetName(), _s.GetID(), _s.GetNameAndID(), _s.GetIDN(), _s.GetAdapterName(), _s.GetProductionDate(), _s.GetConnection(), _s.GetCalCode() });
                Assert.Equal(3, _s.GetProt100Version());
                Assert.Equal("Max 15/30 kg", _s.GetMetrParam(iParam.Max));
                Assert.Equal(TypeDLC.DLC_4D, _s.GetDLCType());
                Assert.True(_s.GetScaleProcessStatus());

                _d.Terminal.SetLoad(2000);
                // A new load is reported as not stable when it first appears.
                Assert.True(Ui.Wait(() => _s.GetWegth() == "2,000" && !_s.GetStable()));
            }
        }

        [Fact]
        public void ReconnectsAfterTheLinkDropsAndCloses()
        {
            Device _d = new Device(1250);
            try
            {
                // Once the Terminal is gone, readings carry a nonzero error. A new Terminal on the
                // same port, with 700 g, is then picked up without reopening the Scale.
                _d.Terminal.Dispose();
                Assert.True(Ui.Wait(() => _d.Scale.GetAllScaleData().Error != 0));
                using (new Terminal(Ui.Port, 700))
                    Assert.True(Ui.Wait(() => _d.Scale.GetWegth() == "0,700"));
            }
            finally
            {
                _d.Dispose();
            }
            // The Scale's process must end after the Device is disposed.
            Assert.True(Ui.Wait(() => !_d.Scale.GetScaleProcessStatus()));
        }

        [Fact]
        public void SetZero()
        {
            using (Device _d = new Device(1250))
            {
                _d.Scale.SetZero();
                Assert.True(Ui.Wait(() => _d.Scale.GetWegth() == "0,000" && _d.Scale.GetZero()));
            }
        }

        [Fact]
        public void SetTareGivesNetAndRefusesBeyondTheLimit()
        {
            using (Device _d = new Device(1250))
            {
                Assert.Equal(0, _d.Scale.SetTare(300));
                // 1250 minus 300 gives 950 g net, and GetNet reports that a tare is active.
                Assert.True(Ui.Wait(() => _d.Scale.GetWegth() == "0,950" && _d.Scale.GetTare() == "0,300" && _d.Scale.GetNet()));
                // The refused tare returns 100 plus the terminal's code 21 and leaves the 0,300
                // tare in place.
                Assert.Equal(100 + 21, _d.Scale.SetTare(20000));
                Assert.Equal("0,300", _d.Scale.GetTare());
            }
        }

        [Fact]
        public void WriteName()
        {
            using (Device _d = new Device(0))
            {
                Assert.True(_d.Scale.WriteName("Склад 2"));
                Assert.True(Ui.Wait(() => _d.Scale.GetName() == "Склад 2"));
            }
        }

        [Fact]
        public void ReadParametersTakesTheTerminalsNewValues()
        {
            using (Device _d = new Device(0))
            using (ScalesSyrifenLocal _other = Ui.Open())
            {
                // Another link changes the range on the terminal. The Scale keeps its earlier
                // metrology until ReadParameters asks again.
                Assert.Equal(0, _other.WriteDiap(1));
                Assert.Equal("Max 15/30 kg", _d.Scale.GetMetrParam(iParam.Max));
                Assert.Equal(0, _d.Scale.ReadParameters());
                Assert.Equal("Max 30 kg", _d.Scale.GetMetrParam(iParam.Max));
                Assert.Equal("e=10 g", _d.Scale.GetMetrParam(iParam.e));
            }
        }

        [Fact]
        public void ReadSettings()
        {
            using (Device _d = new Device(0))
            {
                // Both forms of ReadSettings succeed. The texts below use "; " and an empty
                // separator, and the empty one falls back to commas.
                Assert.True(_d.Scale.ReadSettings(false));
                Assert.True(_d.Scale.ReadSettings(true));
                Assert.Equal("IP: 192.0.2.1; Mask: 255.255.255.0; Gate: 192.0.2.254; Port:5001; Текущий IP: 192.0.2.1; MAC: 00:1a:2b:3c:4d:5e; Статус: Подключено к сети",
                    _d.Scale.GetEthernetSettings().GetParametrString("; "));
                Assert.Equal("SSID: ,Key,IP: 0.0.0.0,Mask: 0.0.0.0,Gate: 0.0.0.0,Port:5001,Текущий IP: 0.0.0.0,MAC: 00:00:00:00:00:00,Статус: Не работает",
                    _d.Scale.GetWifiSettings().GetParametrString(""));
            }
        }

        [Fact]
        public void CalibratesAndWritesTheRange()
        {
            using (Device _d = new Device(1250))
            {
                // A wrong code fails and leaves 100 plus Terminal.ErrRefused as the last error
                // code.
                Assert.False(_d.Scale.EnterCalibrate(111111));
                Assert.Equal(100 + Terminal.ErrRefused, _d.Scale.GetErrorCode());
                Assert.True(_d.Scale.EnterCalibrate(123456));
                // Calibrating with 2000 makes the 1250 g on the platform read as 2,000.
                Assert.True(_d.Scale.SetCalibrate(2000));
                Assert.True(Ui.Wait(() => _d.Scale.GetWegth() == "2,000"));

                Assert.True(_d.Scale.WriteDiap(1));
                Assert.True(Ui.Wait(() => _d.Scale.GetMetrParam(iParam.Max) == "Max 30 kg"));
            }
        }

        [Fact]
        public void Reads4DSensor()
        {
            using (Device _d = new Device(1500))
            {
                Assert.Equal(50, _d.Scale.GetLevel4D(0));
                // Before SetAngleCalibrate, GetLastAngle reports -1, and afterwards it reports 0.
                Assert.Equal(-1, _d.Scale.GetLastAngle());
                Assert.True(_d.Scale.SetAngleCalibrate());
                Assert.Equal(0, _d.Scale.GetLastAngle());
                Assert.True(_d.Scale.ReadAngle(1));
                Real_DLC_Data _data = _d.Scale.GetRealData();
                Assert.Equal(new[] { 1, 1500, 30, 375, 375, 1500 },
                    new[] { _data.DLCStatus, _data.DLCSignal, _data.DLCNPV, _data.Channal1, _data.Channal4, _data.Current });
            }
        }
    }
}
