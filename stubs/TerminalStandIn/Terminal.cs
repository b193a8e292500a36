// Stand-in for a protocol 100 weighing terminal, so that ScalesTerminal runs and is tested without
// the device. It is not the terminal's firmware: it keeps a small state (load, zero, tare,
// calibration, settings) and computes each answer from it. Replies are framed with the project's
// own ScalesSyrifenLocal.CodeData. Usage: TerminalStandIn.exe [--port 5001] [--load grams];
// a number typed on standard input sets a new load in grams.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ScalesSyrifen;

namespace TerminalStandIn
{
    public class Terminal : IDisposable
    {
        const byte GET_INFO = 0, ACK_INFO = 1, GET_NAME = 32, ACK_NAME = 33, SET_SCALE_NAME = 34;
        const byte GET_SYRIFEN = 35, ACK_SYRIFEN = 36, GET_SCALE_IDS = 37, ACK_SCALE_IDS = 38;
        const byte TCP_ACK_SET = 39, TCP_ERROR = 40, GET_SCALE_INFO = 41, ACK_SCALE_INFO = 42;
        const byte TCP_SET_RS232 = 44, GET_ETHERNET = 45, ACK_GET_ETHERNET = 46, TCP_GET_RS232 = 47;
        const byte TCP_ACK_GET_RS232 = 48, SET_WIFI_IP = 49, USB_SET_SCALE_INFO = 50, GET_WIFI_IP = 51;
        const byte ACK_WIFI_IP = 52, TCP_SET_STATE = 53, GET_STATE = 54, ACK_GET_STATE = 55, UPLOAD = 56;
        const byte SET_ETHERNET = 57, GET_WIFI_SSID = 58, ACK_WIFI_SSID = 59, SET_WIFI_SSID = 60;
        const byte SET_DIAP = 96, SET_ENTR_CALIBRATE = 99, SET_CALIBRATE = 100, SET_CALIBRATE_ANGLE = 104;
        const byte GET_ANGLE = 105, ACK_ANGL = 106, GET_LEVEL = 107, ACK_LEVEL = 108;
        const byte ACK_CALIBRATE_ANGLE = 109, SET_ZERO = 114, GET_BASE_PARAM = 117, ACK_BASE_PARAM = 118;
        const byte TCP_ACK_WEIGHT = 16, TCP_ACK_TARE = 17, TCP_ACK_SET_TARE = 18, TCP_NACK_TARE = 21, TCP_ACK_SERIAL = 80;
        const byte TCP_ACK_WORK_MODE = 81, TCP_GET_SERIAL = 144, TCP_SET_WORK_MODE = 145;
        const byte TCP_GET_WEIGHT = 160, TCP_GET_TARE = 161, SET_TARE = 163, TCP_NACK = 240;

        /// <summary>
        /// Error codes sent with TCP_ERROR: a value out of range, a refused operation.
        /// </summary>
        public const byte ErrRange = 8, ErrRefused = 9;
        const int MaxGrams = 30000, TareLimit = 15000, CalCode = 123456;

        static readonly Encoding Cp1251 = Encoding.GetEncoding("windows-1251");
        readonly ScalesSyrifenLocal mCoder = new ScalesSyrifenLocal();
        readonly TcpListener mListener;
        readonly UdpClient mUdp;
        readonly List<TcpClient> mClients = new List<TcpClient>();

        int mLoad, mZero, mTare, mRanges = 2, mRS232, mState, mKeys, mWorkMode, mAngleResult;
        DateTime mLoadChanged = DateTime.MinValue;
        double mFactor = 1;
        public bool Calibrating;
        int mSerialID = 1001;
        byte[] mSerialNumber = { 0x01, 0x02, 0x03, 0x04, 0x05 };
        byte[] mDate = { 0x01, 0x06, 0x25 };
        byte[] mEthMac = { 0x00, 0x1A, 0x2B, 0x3C, 0x4D, 0x5E };
        byte[] mName = Cp1251.GetBytes("Весы 1\r\n");
        byte[] mEthernet;
        byte[] mWifiAddresses = new byte[16];
        byte[] mWifiText = new byte[0];
        int mWifiPort;

        public Terminal(int _port, int _load)
        {
            mLoad = _load;
            mEthernet = Address("192.0.2.1").Concat(Address("255.255.255.0")).Concat(Address("192.0.2.254"))
                .Concat(BitConverter.GetBytes((ushort)_port)).ToArray();
            mWifiPort = _port;
            mListener = new TcpListener(IPAddress.Any, _port);
            mListener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            mListener.Start();
            mUdp = new UdpClient(new IPEndPoint(IPAddress.Any, _port));
            Run(AcceptLoop);
            Run(UdpLoop);
        }

        public void SetLoad(int _grams)
        {
            lock (this)
            {
                mLoad = _grams;
                mLoadChanged = DateTime.Now;
            }
        }

        public void Dispose()
        {
            mListener.Stop();
            mUdp.Close();
            lock (mClients)
                foreach (TcpClient _c in mClients) _c.Close();
        }

        static void Run(ThreadStart _start)
        {
            new Thread(_start) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Address a.b.c.d as the terminal sends it, lowest octet first.
        /// </summary>
        static byte[] Address(string _ip)
        {
            return IPAddress.Parse(_ip).GetAddressBytes().Reverse().ToArray();
        }

        void AcceptLoop()
        {
            while (true)
            {
                TcpClient _client;
                try { _client = mListener.AcceptTcpClient(); }
                catch { return; }
                lock (mClients) mClients.Add(_client);
                Run(() => Serve(_client));
            }
        }

        void Serve(TcpClient _client)
        {
            List<byte> _in = new List<byte>();
            byte[] _buf = new byte[512];
            try
            {
                NetworkStream _stream = _client.GetStream();
                int _n;
                while ((_n = _stream.Read(_buf, 0, _buf.Length)) > 0)
                {
                    _in.AddRange(_buf.Take(_n));
                    byte[] _frame;
                    while ((_frame = NextFrame(_in)) != null)
                    {
                        byte[] _reply = Answer(_frame);
                        // Only a reset has no reply: the terminal restarts and the link drops.
                        if (_reply == null) { _client.Close(); return; }
                        _stream.Write(_reply, 0, _reply.Length);
                    }
                }
            }
            catch { }
            _client.Close();
        }

        void UdpLoop()
        {
            while (true)
            {
                IPEndPoint _from = new IPEndPoint(IPAddress.Any, 0);
                try
                {
                    List<byte> _in = mUdp.Receive(ref _from).ToList();
                    byte[] _frame = NextFrame(_in);
                    byte[] _reply = _frame == null ? null : Answer(_frame);
                    if (_reply != null) mUdp.Send(_reply, _reply.Length, _from);
                }
                catch (ObjectDisposedException) { return; }
                catch (SocketException) { if (mUdp.Client == null) return; }
            }
        }

        /// <summary>
        /// Takes one whole frame (F8 55 CE, 2-byte count, command, data, CRC) off the front of the
        /// input, skipping bytes before a preamble. Null while the frame is incomplete.
        /// </summary>
        static byte[] NextFrame(List<byte> _in)
        {
            while (_in.Count >= 5)
            {
                if (_in[0] != 0xF8 || _in[1] != 0x55 || _in[2] != 0xCE || _in[3] + _in[4] == 0)
                {
                    _in.RemoveAt(0);
                    continue;
                }
                int _total = _in[3] + (_in[4] << 8) + 7;
                if (_in.Count < _total) return null;
                byte[] _frame = _in.Take(_total).ToArray();
                _in.RemoveRange(0, _total);
                return _frame;
            }
            return null;
        }

        byte[] Reply(byte _command, params byte[] _data)
        {
            byte[] _out;
            mCoder.CodeData(_command, _data, out _out);
            return _out;
        }

        byte[] Reply(byte _command, IEnumerable<byte> _data)
        {
            return Reply(_command, _data.ToArray());
        }

        static byte[] Int(int _value)
        {
            return BitConverter.GetBytes(_value);
        }

        static byte[] Short(int _value)
        {
            return BitConverter.GetBytes((ushort)Math.Max(0, Math.Min(65535, _value)));
        }

        int Gross() { return (int)Math.Round((mLoad - mZero) * mFactor); }
        int Net() { return Gross() - mTare; }
        byte Stable() { return (byte)((DateTime.Now - mLoadChanged).TotalSeconds >= 1 ? 1 : 0); }

        /// <summary>
        /// The reply to one request frame, or null for a reset. A frame whose CRC does not match
        /// the one CodeData computes gets TCP_NACK.
        /// </summary>
        byte[] Answer(byte[] _frame)
        {
            byte _command = _frame[5];
            byte[] _data = _frame.Skip(6).Take(_frame.Length - 8).ToArray();
            byte[] _check = Reply(_command, _data);
            if (!_check.Skip(_check.Length - 2).SequenceEqual(_frame.Skip(_frame.Length - 2))) return Reply(TCP_NACK);
            lock (this)
                return Answer(_command, _data);
        }

        byte[] Answer(byte _command, byte[] _data)
        {
            switch (_command)
            {
                case GET_INFO:
                    return Reply(ACK_INFO, new byte[] { 0, 0, 0x10, 0x03, 0x01 }.Concat(Int(mSerialID))
                        .Concat(new byte[] { 3, 0, 0 }).Concat(Int(CalCode)).Concat(new byte[] { 2, 3, 1 }).Concat(new byte[7]));
                case GET_SCALE_INFO:
                    return Reply(ACK_SCALE_INFO, mSerialNumber.Concat(new byte[] { 0x10, 0x03, 0x01 }).Concat(mDate)
                        .Concat(Int(CalCode)).Concat(new byte[] { 0 }).Concat(mEthMac.Reverse()).Concat(new byte[6])
                        .Concat(mEthernet.Take(4)).Concat(mWifiAddresses.Take(4)).Concat(Cp1251.GetBytes("Весовой терминал\r\n")));
                case USB_SET_SCALE_INFO:
                    mSerialNumber = _data.Take(5).ToArray();
                    mSerialID = BitConverter.ToInt32(_data, 5);
                    mDate = _data.Skip(9).Take(3).ToArray();
                    mEthMac = _data.Skip(12).Take(6).ToArray();
                    return Reply(TCP_ACK_SET);
                case GET_NAME:
                    return Reply(ACK_NAME, Int(mSerialID).Concat(mName));
                case SET_SCALE_NAME:
                    mName = _data;
                    return Reply(TCP_ACK_SET);
                case TCP_GET_SERIAL:
                    return Reply(TCP_ACK_SERIAL, Int(mSerialID));
                case GET_SCALE_IDS:
                    return Reply(ACK_SCALE_IDS, 0x01, 0x0A, 0x01, 0x00, 0x00, 0x12, 0x34, 0x56);
                case GET_BASE_PARAM:
                    return Reply(ACK_BASE_PARAM, Cp1251.GetBytes(string.Join("\n",
                        mRanges == 2 ? "Max 15/30 kg" : "Max 30 kg", "Min 0.04 kg", mRanges == 2 ? "e=5/10 g" : "e=10 g",
                        "T=-15 kg", "1", "Code=" + CalCode, "1.03", "5A3C")));
                case GET_SYRIFEN:
                    return Reply(ACK_SYRIFEN, Int(Net()).Concat(new byte[] { 1, Stable(), (byte)(mTare != 0 ? 1 : 0), (byte)(Gross() == 0 ? 1 : 0) })
                        .Concat(Int(mTare)));
                case TCP_GET_WEIGHT:
                    return Reply(TCP_ACK_WEIGHT, Int(Net()).Concat(new byte[] { 1, Stable() }));
                case TCP_GET_TARE:
                    return Reply(TCP_ACK_TARE, Int(mTare).Concat(new byte[] { 1 }));
                case SET_ZERO:
                    mZero = mLoad;
                    return Reply(TCP_ACK_SET);
                case SET_TARE:
                    int _tare = BitConverter.ToInt32(_data, 0);
                    if (_tare < 0 || _tare > TareLimit) return Reply(TCP_NACK_TARE);
                    mTare = _tare;
                    return Reply(TCP_ACK_SET_TARE);
                case SET_ENTR_CALIBRATE:
                    if (BitConverter.ToInt32(_data, 0) != CalCode) return Reply(TCP_ERROR, ErrRefused);
                    Calibrating = true;
                    return Reply(TCP_ACK_SET);
                case SET_CALIBRATE:
                    // The present load is to read as the value sent; calibration mode ends either way.
                    bool _was = Calibrating;
                    Calibrating = false;
                    if (!_was) return Reply(TCP_ERROR, ErrRefused);
                    int _value = BitConverter.ToInt32(_data, 0);
                    if (_value <= 0 || mLoad - mZero <= 0) return Reply(TCP_ERROR, ErrRange);
                    mFactor = (double)_value / (mLoad - mZero);
                    return Reply(TCP_ACK_SET);
                case SET_DIAP:
                    if (_data[0] < 1 || _data[0] > 2) return Reply(TCP_ERROR, ErrRange);
                    mRanges = _data[0];
                    return Reply(TCP_ACK_SET);
                case SET_ETHERNET:
                    mEthernet = _data;
                    return Reply(TCP_ACK_SET);
                case GET_ETHERNET:
                    return Reply(ACK_GET_ETHERNET, mEthernet);
                case SET_WIFI_IP:
                    mWifiAddresses = _data.Take(16).ToArray();
                    mWifiPort = BitConverter.ToUInt16(_data, 16);
                    return Reply(TCP_ACK_SET);
                case GET_WIFI_IP:
                    return Reply(ACK_WIFI_IP, mWifiAddresses.Concat(Short(mWifiPort)));
                case SET_WIFI_SSID:
                    mWifiPort = BitConverter.ToUInt16(_data, 0);
                    mWifiText = _data.Skip(2).ToArray();
                    return Reply(TCP_ACK_SET);
                case GET_WIFI_SSID:
                    return Reply(ACK_WIFI_SSID, Short(mWifiPort).Concat(mWifiText));
                case TCP_SET_RS232:
                    mRS232 = _data[0];
                    return Reply(TCP_ACK_SET);
                case TCP_GET_RS232:
                    return Reply(TCP_ACK_GET_RS232, (byte)mRS232);
                case TCP_SET_STATE:
                    mState = _data[0];
                    mKeys = _data[1];
                    return Reply(TCP_ACK_SET);
                case GET_STATE:
                    // The display state written shows on the LEDs; Wi-Fi works once it has an SSID.
                    return Reply(ACK_GET_STATE, (byte)mKeys, (byte)mState, (byte)(mWifiText.Length > 0 ? 1 : 0), 3);
                case GET_LEVEL:
                    return Reply(ACK_LEVEL, Short(Gross() * 1000 / MaxGrams));
                case SET_CALIBRATE_ANGLE:
                    mAngleResult = Gross() > 0 ? 0 : 1;
                    return Reply(ACK_CALIBRATE_ANGLE, (byte)mAngleResult);
                case GET_ANGLE:
                    int _gross = Gross();
                    byte[] _signal = Int(Math.Abs(_gross));
                    _signal[2] |= (byte)(_gross < 0 ? 0x80 : 0);
                    return Reply(ACK_ANGL, new byte[] { 1 }.Concat(_signal.Take(3)).Concat(new byte[] { (byte)mAngleResult })
                        .Concat(Short(MaxGrams / 1000)).Concat(Short(_gross / 4)).Concat(Short(_gross / 4))
                        .Concat(Short(_gross / 4)).Concat(Short(_gross / 4)).Concat(Short(_gross)));
                case TCP_SET_WORK_MODE:
                    mWorkMode = _data[0];
                    return Reply(TCP_ACK_WORK_MODE, (byte)mWorkMode);
                case UPLOAD:
                    if (_data[0] == 4)
                    {
                        mTare = 0;
                        Calibrating = false;
                        return null;
                    }
                    if (_data[0] != 1) return Reply(TCP_NACK);
                    // Start address and length of the program area that an upload rewrites.
                    return Reply(TCP_ACK_SET, Int(0x08004000).Concat(Int(0x3C000)));
            }
            return Reply(TCP_NACK);
        }

        public static void Main(string[] _args)
        {
            int _port = 5001, _load = 0;
            for (int _i = 0; _i + 1 < _args.Length; _i += 2)
            {
                if (_args[_i] == "--port") _port = int.Parse(_args[_i + 1]);
                if (_args[_i] == "--load") _load = int.Parse(_args[_i + 1]);
            }
            using (Terminal _terminal = new Terminal(_port, _load))
            {
                Console.WriteLine("Терминал на порту {0}, нагрузка {1} г. Новая нагрузка: число граммов и Enter.", _port, _load);
                string _line;
                while ((_line = Console.ReadLine()) != null)
                {
                    int _grams;
                    if (int.TryParse(_line.Trim(), out _grams)) _terminal.SetLoad(_grams);
                }
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
