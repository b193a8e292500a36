/*
 * Calls ScalesSyrifenLocal's request and reply methods directly against a Terminal on Ui.Port.
 * Every call made here returns 0 when it succeeds. Write methods send the values held in
 * properties such as ETH_Par, WiFi_Par and ScaleMain_Par, and Read methods fill those same
 * properties from the reply. For that reason a test clears them between writing and reading, so
 * that a match can only come from the terminal. A result of 100 plus a code is the terminal's
 * refusal, and 12 is returned for values the write checks reject.
 */
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ScalesSyrifen;
using TerminalStandIn;
using Xunit;

namespace ScalesTerminal.Tests
{
    public class ProtocolTests
    {
        [Fact]
        public void WritesAndReadsBackSettings()
        {
            // A load of 0 is enough, since only settings travel.
            using (new Terminal(Ui.Port, 0))
            using (ScalesSyrifenLocal _link = Ui.Open())
            {
                Assert.Equal(0, _link.ReadScaleInfo());
                _link.ETH_Par = new EthernetParam { Ethernet_IP = "192.0.2.50", Ethernet_Mask = "255.255.0.0", Ethernet_Gate = "192.0.2.9", Ethernet_Port = 5005 };
                _link.WiFi_Par = new WifiParam { WiFi_IP = "10.0.0.5", WiFi_Mask = "255.0.0.0", WiFi_Gate = "10.0.0.9", WiFi_AP_IP = "10.0.0.1", WiFi_Port = 6000, WiFi_SSID = "Сеть", WiFi_PWD = "пароль", WiFi_MAC = "0A1B2C3D4E60" };
                // The MAC is written as twelve hex digits and read back in lower case with colons
                // between the pairs.
                _link.ETH_Par.Ethernet_MAC = "0A1B2C3D4E5F";
                _link.RS232Protokol = 2;
                // ScaleState 3 comes back as Leds 3, while Keys comes back as 5.
                _link.ScaleStatus = new Scale_Status { ScaleState = 3, Keys = 5 };
                _link.ScaleMain_Par = new Scale_Main { SerialNumber = "0A0B0C0D0E", ProductionDate = "15.03.2026", SerialID = 4242 };
                Assert.Equal(new[] { 0, 0, 0, 0, 0, 0 }, new[] { _link.WriteEthernetSettings(), _link.WriteWifiSettings(), _link.WriteWifiSSID(),
                    _link.WriteRS232Settings(), _link.WriteScaleState(), _link.WriteSystemInfo() });

                // New objects and zeroes wipe every written value, so the assertions below can
                // pass only with what the terminal sends back.
                _link.ETH_Par = new EthernetParam();
                _link.WiFi_Par = new WifiParam();
                _link.RS232Protokol = 0;
                _link.ScaleStatus = new Scale_Status();
                _link.ScaleMain_Par = new Scale_Main();
                Assert.Equal(new[] { 0, 0, 0, 0, 0, 0, 0 }, new[] { _link.ReadEthernetSettings(), _link.ReadWifiIP(), _link.ReadWifiSSID(),
                    _link.ReadRS232Settings(), _link.ReadScaleState(), _link.ReadScaleSystemInfo(), _link.ReadSerial() });
                Assert.Equal(new object[] { "192.0.2.50", "255.255.0.0", "192.0.2.9", 5005 },
                    new object[] { _link.ETH_Par.Ethernet_IP, _link.ETH_Par.Ethernet_Mask, _link.ETH_Par.Ethernet_Gate, _link.ETH_Par.Ethernet_Port });
                Assert.Equal(new object[] { "10.0.0.5", "255.0.0.0", "10.0.0.9", "10.0.0.1", 6000, "Сеть", "пароль" },
                    new object[] { _link.WiFi_Par.WiFi_IP, _link.WiFi_Par.WiFi_Mask, _link.WiFi_Par.WiFi_Gate, _link.WiFi_Par.WiFi_AP_IP, _link.WiFi_Par.WiFi_Port, _link.WiFi_Par.WiFi_SSID, _link.WiFi_Par.WiFi_PWD });
                Assert.Equal(2, _link.RS232Protokol);
                Assert.Equal(new[] { 5, 3 }, new[] { _link.ScaleStatus.Keys, _link.ScaleStatus.Leds });
                Assert.Equal(new object[] { "0A0B0C0D0E", "15.03.2026", "0a:1b:2c:3d:4e:5f", 4242 },
                    new object[] { _link.ScaleMain_Par.SerialNumber, _link.ScaleMain_Par.ProductionDate, _link.ETH_Par.Ethernet_MAC, _link.ScaleMain_Par.SerialID });
            }
        }

        [Fact]
        public void CommandsAndReads()
        {
            using (new Terminal(Ui.Port, 1250))
            {
                // Not in a using block, because ResetDevice drops this link and a new one replaces
                // it.
                ScalesSyrifenLocal _link = Ui.Open();
                Assert.True(_link.IsConnected());
                Assert.Equal(0, _link.WriteWorkMode());
                Assert.Equal(0, _link.WriteStartUpload());
                // WriteStartUpload fills AddrStart and AddrLen from the terminal's reply.
                Assert.Equal(new[] { 0x08004000, 0x3C000 }, new[] { _link.AddrStart, _link.AddrLen });
                Assert.Equal(0, _link.ReadWeight());
                Assert.Equal(new[] { 1250, 1, 1 }, new[] { _link.Weight_Par.Weight, _link.Weight_Par.Division, _link.Weight_Par.Stable });
                Assert.Equal(0, _link.ReadSerial());
                Assert.Equal(1001, _link.ScaleMain_Par.SerialID);
                Assert.Equal(0, _link.Read4DLevel(true));
                Assert.Equal(41, _link.Level_4D);
                // WriteTare takes grams, and 300 is read back as Tare 300.
                Assert.Equal(0, _link.WriteTare(300));
                Assert.Equal(0, _link.ReadTare());
                Assert.Equal(new[] { 300, 1 }, new[] { _link.Weight_Par.Tare, _link.Weight_Par.TareDivision });

                // A reset restarts the terminal: the link drops and the tare is gone.
                Assert.Equal(0, _link.ResetDevice());
                Assert.False(_link.IsConnected());
                // A new link is needed because the reset closed the old one. Reading the tare on
                // it shows the reset cleared it.
                _link = Ui.Open();
                Assert.Equal(0, _link.ReadTare());
                Assert.Equal(0, _link.Weight_Par.Tare);
                _link.Dispose();

                // Built from an address alone, without Ui.Open. ReadScaleUDPInfo still fills the
                // type, the serial ID and the protocol version.
                ScalesSyrifenLocal _udp = new ScalesSyrifenLocal("127.0.0.1:" + Ui.Port);
                Assert.Equal(0, _udp.ReadScaleUDPInfo());
                Assert.Equal(new object[] { "100301", 1001, 3 }, new object[] { _udp.ScaleMain_Par.ScaleType, _udp.ScaleMain_Par.SerialID, _udp.mConnection.P100Version });
            }
        }

        [Fact]
        public void AConnectPastItsSecondIsDroppedAndTheNextOpenConnects()
        {
            // A listener whose queue holds one waiting connection holds back the next connect
            // beyond OpenConnection's wait, until the first is taken.
            TcpListener _listener = new TcpListener(IPAddress.Loopback, Ui.Port + 2);
            // A backlog of 0 together with the first client's connect leaves no room for the
            // link's connect.
            _listener.Start(0);
            try
            {
                using (TcpClient _first = new TcpClient())
                using (ScalesSyrifenLocal _link = new ScalesSyrifenLocal("127.0.0.1:" + (Ui.Port + 2)))
                {
                    _first.Connect(IPAddress.Loopback, Ui.Port + 2);
                    // OpenConnection gives up and returns 1 while the first connection occupies
                    // the queue.
                    Assert.Equal(1, _link.OpenConnection());
                    // Accepting and closing the first connection frees the queue.
                    _listener.AcceptTcpClient().Close();
                    // Past the connect's retry, a connect left pending would be through.
                    Thread.Sleep(3000);
                    // With the queue free, a fresh OpenConnection succeeds and returns 0.
                    Assert.Equal(0, _link.OpenConnection());
                }
            }
            finally
            {
                _listener.Stop();
            }
        }

        [Fact]
        public void GetScalesListFindsTheTerminalByBroadcast()
        {
            Ui.InNamespace();
            using (new Terminal(Ui.Port, 0))
            {
                // Built without an address, this instance searches on the Ethernet port given in
                // ETH_Par, which is set to the Terminal's port.
                ScalesSyrifenLocal _search = new ScalesSyrifenLocal();
                _search.ETH_Par.Ethernet_Port = Ui.Port;
                Assert.Equal(0, _search.GetScalesList());
                Assert.Equal(1, _search.SearchCount);
                // The entry carries the address and serial the terminal reports, not the loopback
                // address.
                Assert.Equal(new[] { "192.0.2.1:5001 1001 2" }, _search.mScalesUdpList.Select(_s => _s.IP + " " + _s.SN + " " + _s._Interface));
            }
        }

        [Fact]
        public void RefusalsAndWriteChecks()
        {
            using (Terminal _terminal = new Terminal(Ui.Port, 0))
            using (ScalesSyrifenLocal _link = Ui.Open())
            {
                // 20000 g exceeds the tare limit. The terminal answers with code 21, which is
                // returned as 100 plus 21.
                Assert.Equal(100 + 21, _link.WriteTare(20000));
                Assert.Equal(100 + Terminal.ErrRefused, _link.EnterCalibrate(1));

                // Each write below carries a value its checks reject, such as a three-part IP or a
                // short serial number, and each returns 12.
                _link.ETH_Par = new EthernetParam { Ethernet_IP = "1.2.3", Ethernet_Mask = "255.255.255.0", Ethernet_Gate = "1.2.3.4", Ethernet_Port = 5001 };
                _link.WiFi_Par = new WifiParam { WiFi_IP = "10.0.0.5", WiFi_Mask = "255.0.0.0", WiFi_Gate = "10.0.0.9", WiFi_AP_IP = "10.0.0", WiFi_Port = 0 };
                _link.RS232Protokol = 3;
                _link.ScaleMain_Par = new Scale_Main { SerialNumber = "0A0B0C0D", ProductionDate = "15.03.2026", SerialID = 1 };
                Assert.Equal(new[] { 12, 12, 12, 12, 12 }, new[] { _link.WriteEthernetSettings(), _link.WriteWifiSettings(), _link.WriteWifiSSID(),
                    _link.WriteRS232Settings(), _link.WriteSystemInfo() });

                // The reads show the terminal kept its own values, so none of the refused writes
                // reached it.
                Assert.Equal(0, _link.ReadEthernetSettings());
                Assert.Equal("192.0.2.1", _link.ETH_Par.Ethernet_IP);
                Assert.Equal(0, _link.ReadRS232Settings());
                Assert.Equal(0, _link.RS232Protokol);
            }
        }
    }
}
