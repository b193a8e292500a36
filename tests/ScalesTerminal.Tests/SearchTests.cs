using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Reflection;
using ScalesSyrifen;
using TerminalStandIn;
using Xunit;

namespace ScalesTerminal.Tests
{
    public class SearchTests
    {
        [Fact]
        public void GetScalesFindsTheTerminalOnItsPort()
        {
            // This must run first, because the search pings a whole /24 and the host's only
            // address has to be 192.0.2.1.
            Ui.InNamespace();
            using (new Terminal(5002, 0))
            {
                ScaleSearchList _search = new ScaleSearchList();
                Assert.Contains(_search.GetScales(5002), _s => _s.IsScale && _s.Connection == "192.0.2.1:5002" && _s.SN == "1001");
                // No COM port answers here, and a search of nothing finds nothing.
                Assert.Empty(_search.GetScales(true));
                Assert.Empty(_search.GetScales(5002, false, false, false));
            }
        }

        [Fact]
        public void PingCallbackPassesOverAFailedPing()
        {
            ScaleSearchList _search = new ScaleSearchList();
            // The callback is private, so reflection reaches it. If the name does not match
            // exactly, GetMethod returns null and Invoke throws.
            MethodInfo _complete = typeof(ScaleSearchList).GetMethod("pingSender_Complete", BindingFlags.Instance | BindingFlags.NonPublic);
            // IPp is the private per-ping state, and these three values go to its constructor in
            // this order.
            object _state = Activator.CreateInstance(typeof(ScaleSearchList).GetNestedType("IPp", BindingFlags.NonPublic),
                IPAddress.Parse("192.0.2.5"), IPAddress.Parse("192.0.2.1"), 0);
            ConstructorInfo _args = typeof(PingCompletedEventArgs).GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic)[0];
            // Mono's arguments are error, cancelled, state and reply: a cancelled ping, a failed one,
            // and one that could not be sent, which Mono reports with neither error nor reply.
            foreach (object[] _ping in new[] { new object[] { null, true, _state, null }, new object[] { new PingException("x"), false, _state, null },
                new object[] { null, false, _state, null } })
                _complete.Invoke(_search, new object[] { new Ping(), _args.Invoke(_ping) });
            // None of the three pings adds an entry to the log, so it stays empty.
            Assert.Empty(_search.logIP_str);
        }

        [Fact]
        public void StoreKeepsTheTerminalsData()
        {
            using (new Terminal(Ui.Port, 0))
            using (ScalesSyrifenLocal _link = Ui.Open())
            {
                // Each read returns 0 on success, and all three must load before there is anything
                // to store.
                Assert.Equal(new[] { 0, 0, 0 }, new[] { _link.ReadScaleInfo(), _link.ReadScaleSystemInfo(), _link.ReadScaleParameters() });
                // Clears earlier settings so the counts below start from nothing.
                ScalesSyrifenStore.DeleteSettings();
                Assert.True(ScalesSyrifenStore.StoreSettings(_link));
                Assert.True(ScalesSyrifenStore.IsDataEnable());

                ScalesSyrifenLocal _stored;
                Assert.Equal(1, ScalesSyrifenStore.GetSettings(out _stored));
                Assert.Equal(new object[] { "Весы 1", "Весовой терминал", "0102030405", 1001 },
                    new object[] { _stored.ScaleMain_Par.Name, _stored.ScaleMain_Par.FullName, _stored.ScaleMain_Par.SerialNumber, _stored.ScaleMain_Par.SerialID });

                // DeleteSettings returns how many entries it removed, here the one stored above.
                Assert.Equal(1, ScalesSyrifenStore.DeleteSettings());
                Assert.False(ScalesSyrifenStore.IsDataEnable());
                Assert.Equal(0, ScalesSyrifenStore.GetSettings(out _stored));
                Assert.Null(_stored);
            }
        }
    }
}
