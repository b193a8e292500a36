/*
 * Drives a weighing terminal over a serial port, a TCP socket or UDP, all using one framed binary
 * protocol. Each public Read or Write method packs a command and payload with CodeData (preamble,
 * length, command, data, CRC16). SendDataLocalMain writes the packet and polls in 50 ms steps
 * until DecodeData accepts a reply. DecodeData checks the frame and copies the reply's fields into
 * the public parameter objects, so results are read from those objects once a call returns 0.
 * ErrorCode, the InDataReady flag and the receive buffer are shared between the calling thread and
 * the asynchronous TCP and UDP callbacks, and each exchange overwrites them. ReadScaleInfo's reply
 * sets the version byte that decides how ReadScaleSystemInfo's reply is parsed, while
 * GetScalesList broadcasts an info request on each local subnet and gathers the answers in
 * mScalesUdpList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO.Ports;
using System.Net.Sockets;
using System.Net;
using System.Threading;
using System.Globalization;

namespace ScalesSyrifen
{
    // Работа с весами через COM порт, TCP и UDP
    public class ScalesSyrifenLocal : IDisposable
    {
        #region Команды для весов
        /// <summary>
        /// Request codes: CodeData writes one of these at packet byte 5, and SendDataLocalMain
        /// reads that byte back to treat CMD_GET_INFO specially when a serial wait runs out.
        /// </summary>
        private const byte CMD_GET_NAME = 32;
        private const byte CMD_SET_SCALE_NAME = 34;
        private const byte CMD_GET_SYRIFEN = 35;
        private const byte CMD_SET_ETHERNET = 57;
        private const byte CMD_GET_ETHERNET = 45;
        private const byte CMD_TCP_GET_WIFI_SSIDS = 43;
        private const byte CMD_SET_ZERO = 114;
        private const byte CMD_GET_BASE_PARAM = 117;
        private const byte CMD_GET_WIFI_SSID = 58;
        private const byte CMD_GET_WIFI_IP = 51;
        private const byte CMD_SET_WIFI_IP = 49;
        private const byte CMD_GET_LEVEL = 107;
        private const byte CMD_SET_WIFI_SSID = 60;
        private const byte CMD_SET_CALIBRATE = 100;
        private const byte CMD_SET_ENTR_CALIBRATE = 99;
        private const byte CMD_SET_CALIBRATE_ANGLE = 104;
        private const byte CMD_GET_INFO = 0;
        private const byte CMD_SET_TARE = 163;
        private const byte CMD_TCP_GET_TARE = 161;
        private const byte CMD_TCP_GET_WEIGHT = 160;
        private const byte CMD_TCP_GET_SERIAL = 144;
        private const byte CMD_TCP_SET_WORK_MODE = 145;
        private const byte CMD_GET_SCALE_INFO = 41;
        private const byte CMD_GET_SCALE_IDS = 37;
        private const byte CMD_TCP_SET_RS232 = 44;
        private const byte CMD_TCP_GET_RS232 = 47;
        private const byte CMD_USB_SET_SCALE_INFO = 50;
        private const byte CMD_TCP_SET_STATE = 53;
        private const byte CMD_GET_STATE = 54;
        private const byte CMD_SET_DIAP = 96;
        private const byte CMD_UPLOAD = 56;
        private const byte CMD_GET_ANGLE = 105;
        #endregion
        #region Ответы весов
        /// <summary>
        /// Reply codes matched by the switch in DecodeData; each case copies the reply's payload
        /// into the public fields, and a code not listed here ends in ErrorCode 71.
        /// </summary>
        private const byte CMD_ACK_SYRIFEN = 36;
        private const byte CMD_ACK_NAME = 33;
        private const byte CMD_ACK_GET_ETHERNET = 46;
        private const byte CMD_ACK_WIFI_IP = 52;
        private const byte CMD_ACK_WIFI_SSID = 59;
        private const byte CMD_ACK_BASE_PARAM = 118;
        private const byte CMD_ACK_LEVEL = 108;
        private const byte CMD_ACK_INFO = 1;
        private const byte CMD_TCP_ACK_SERIAL = 80;
        private const byte CMD_TCP_ACK_WORK_MODE = 81;
        private const byte CMD_TCP_ACK_TARE = 17;
        private const byte CMD_TCP_ACK_SET_TARE = 18;
        private const byte CMD_TCP_NACK_TARE = 21;
        private const byte CMD_TCP_ACK_WEIGHT = 16;
        private const byte CMD_TCP_NACK_WEIGHT = 20;
        private const byte CMD_ACK_GET_STATE = 55;
        private const byte CMD_TCP_ACK_GET_RS232 = 48;
        private const byte CMD_ACK_SCALE_INFO = 42;
        private const byte CMD_ACK_SCALE_IDS = 38;
        private const byte CMD_ACK_ANGL = 106;
        private const byte CMD_ACK_CALIBRATE_ANGLE = 109;

        /// <summary>
        /// CMD_TCP_ERROR becomes ErrorCode 100 plus the reply's first data byte, which is above 100
        /// and so ends every wait at once; CMD_TCP_ACK_SET yields 0 and CMD_TCP_NACK yields 32.
        /// </summary>
        private const byte CMD_TCP_ERROR = 40;
        private const byte CMD_TCP_ACK_SET = 39;
        private const byte CMD_TCP_NACK = 240;
        #endregion
        /// <summary>
        /// Holds the connection string plus the version and interface bytes taken from an info
        /// reply; P100Version picks the layout of the system info reply and ActiveInterface is
        /// copied into each UDP search result.
        /// </summary>
        public Scale_Connection mConnection = new Scale_Connection();       // Параметры соединения
        public Scale_Main ScaleMain_Par = new Scale_Main();                  // Основные параметры весов
        public Weight_Main Weight_Par = new Weight_Main();                   // Текущий вес
        public Scale_Status ScaleStatus = new Scale_Status();                // Состояние дисплея
        public EthernetParam ETH_Par = new EthernetParam();                  // Параметры ETH
        public WifiParam WiFi_Par = new WifiParam();                         // Параметры WIFI
        /// <summary>
        /// Cleared and rebuilt by every CMD_ACK_SCALE_IDS reply, one entry per 8-byte record.
        /// </summary>
        public List<Dev_info> Scale_IDs = new List<Dev_info>();              // Подключенные весы
        public Metrologic Metrologic_Par = new Metrologic();                 // Метрологические параметры
        public Real_DLC_Data RealDLCData = new Real_DLC_Data();
        /// <summary>
        /// Stays -1 until a CMD_ACK_CALIBRATE_ANGLE reply stores its first data byte here.
        /// </summary>
        public int LastCalibrateAngle = -1;                                  // Код последнего результата калибровки мостов 4Д

        /// <summary>
        /// Set from a CMD_ACK_LEVEL reply as a 16-bit little-endian value built from data bytes 6
        /// and 7.
        /// </summary>
        public int Level_4D;        // Уровень сигнала от 4Д датчика
        /// <summary>
        /// Filled by a CMD_TCP_ACK_GET_RS232 reply and sent by WriteRS232Settings, which accepts
        /// only 0, 1 or 2.
        /// </summary>
        public int RS232Protokol;   // Протокол последовательного порта

        public string[] SSIDs;      // Список SSID

        // Параметры операции
        public int AddrStart;
        /// <summary>
        /// Filled by a CMD_TCP_ACK_SET reply: AddrStart from data bytes 6 to 9 and AddrLen from 10
        /// to 13, both little-endian, when the reply's length field reaches them.
        /// </summary>
        public int AddrLen;
        
        /// <summary>
        /// Written by DecodeData and by the receive callbacks, and returned by DecodeData itself;
        /// reply cases that never assign it hand back whatever an earlier exchange left here.
        /// </summary>
        private int ErrorCode;              // Код ошибки операции с весами
        /// <summary>
        /// Created only by OpenConnection for a connection string starting with COM; while it is
        /// null every access throws, and the surrounding catch blocks move the code on to the TCP
        /// path.
        /// </summary>
        private SerialPort mSerialPort;     // Порт последовательный
        private TcpClient mTCP_Port;        // Порт ТСП
        /// <summary>
        /// Taken from mTCP_Port once it connects; the send path writes to it and ReceivedIPCallBack
        /// ends its reads.
        /// </summary>
        private NetworkStream stream;       // Ссылка на поток

        /// <summary>
        /// Reused by SendDataUDP and GetScalesList, each of which creates a new client and closes
        /// it when done.
        /// </summary>
        private UdpClient udp;

        /// <summary>
        /// Handshake with the asynchronous callbacks: the sender clears it before starting a
        /// receive and then polls it, and a callback sets it when a reply decodes to 0 or above
        /// 100, or when the receive throws.
        /// </summary>
        private bool InDataReady = true;    // Данные IP приняты
        /// <summary>
        /// Target of the TCP BeginRead, which asks for at most 500 bytes of it.
        /// </summary>
        private byte[] IPReceiveBuffer = new byte[2048];   // Буфер для IP данных
        /// <summary>
        /// Filled by ReceiveCallback while GetScalesList runs, and cleared at the start of each
        /// search.
        /// </summary>
        public List<ScalesUdpList> mScalesUdpList = new List<ScalesUdpList>();  // Список весов по UDP

        /// <summary>
        /// Номер сканированиядля определения конца
        /// </summary>
        public int SearchInterface;
        /// <summary>
        /// SearchCount and SearchList count and list the scales that answered the last search with
        /// code 0, one IP:port per CRLF-terminated line.
        /// </summary>
        public int SearchCount = 0;
        public string SearchList = "";

        /// <summary>
        /// Освобождение ресурсов
        /// </summary>
        public void Dispose()
        {
            // Closes whichever link is open; the code CloseConnection returns is not used here.
            CloseConnection();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Сброс текущих данных
        /// </summary>
        public void Reset()
        {
            // Only weight, metrological and sensor data are cleared; connection, network and scale
            // parameters keep their last decoded values.
            Weight_Par.Reset();
            Metrologic_Par.Reset();
            RealDLCData.Reset();
        }

        /// <summary>
        /// Объект весы
        /// </summary>
        public ScalesSyrifenLocal()
        {
        }
        /// <summary>
        /// Объект весы
        /// </summary>
        /// <param name="_sConnection">Строка соединения</param>
        public ScalesSyrifenLocal(string _sConnection)
        {
            // A string starting with COM is used as the serial port name; any other is parsed as
            // an IPv4 address, a colon and a port when the connection is opened.
            mConnection.Connection = _sConnection;
        }

        public ScalesSyrifenLocal(string _sConnection, int _baude)
        {
            mConnection.Connection = _sConnection;
            // OpenConnection picks even parity for 4800, space parity for 19200 and no parity for
            // any other rate.
            mConnection.ComBoude = _baude;
        }
        /// <summary>
        /// Закрыть соединение
        /// </summary>
        public int CloseConnection()
        {
            try
            {
                // A null port throws and a closed one is skipped, so control reaches the TCP
                // client; the result is 1 only when the serial port was not open and no TCP client
                // had been created.
                if (mSerialPort.IsOpen)
                {
                    mSerialPort.Close();
                    return 0;
                }
            }
            catch (Exception)
            {
            }
            try
            {
                mTCP_Port.Close();
                return 0;
            }
            catch
            {
            }
            return 1;
        }

        /// <summary>
        ///  Открыть соединение
        /// </summary>
        public int OpenConnection()
        {
            int i, port;
            IPAddress addr;
            string[] adr;

            try
            {
                // Returns 2 without reopening when either link is already up; a port object that
                // was never created throws here and the empty catch moves on.
                if (mSerialPort.IsOpen) return 2;
            }
            catch { }
            try
            {
                if (mTCP_Port.Connected) return 2;
            }
            catch { }

            // The test is case-sensitive and needs COM at position 0, as in COM3; the same test
            // picks the transport in IsConnected and in the send path.
            if (mConnection.Connection.IndexOf("COM")==0)
            {
                switch (mConnection.ComBoude)
                {
                    case 4800:
                        // Only the parity varies with the rate; data bits and stop bits stay at
                        // the SerialPort defaults of 8 and one.
                        mSerialPort = new SerialPort(mConnection.Connection, 4800, Parity.Even);
                        break;
                    case 19200:
                        mSerialPort = new SerialPort(mConnection.Connection, 19200, Parity.Space);
                        break;
                    default:
                        mSerialPort = new SerialPort(mConnection.Connection, mConnection.ComBoude, Parity.None);
                        break;
                }

                try
                {
                    // A port that is missing or already in use makes Open throw, reported as 1.
                    mSerialPort.Open();
                }
                catch { return 1; }
                return 0;
            }

            // Exactly one colon is accepted, so an IPv6 address, a host name or a string without a
            // port returns 1.
            adr = mConnection.Connection.Split(new char[] { ':' });
            if (adr.Length != 2) return 1;

            if (IPAddress.TryParse(adr[0], out addr) == false) return 1;
            if (Int32.TryParse(adr[1], out port) == false) return 1;

            mTCP_Port=new TcpClient();
            // Reads and writes on the stream give up after 800 ms; NoDelay sends each short
            // command packet at once instead of letting Nagle batching hold it back.
            mTCP_Port.ReceiveTimeout = 800;
            mTCP_Port.SendTimeout = 800;
            mTCP_Port.NoDelay = true;
            // The connect runs in the background and EndConnect is never called; only the
            // Connected property is polled below.
            mTCP_Port.BeginConnect(addr, port, null, null);
            // The connect is polled 20 times at 50 ms, about 1 s, before giving up with 1. The
            // client is then closed, so a connect that completes later leaves no open link.
            for (i = 0; i < 20; i++)
            {
                if (mTCP_Port.Connected)
                {
                    stream = mTCP_Port.GetStream();
                    return 0;
                }
                Thread.Sleep(50);
            }
            mTCP_Port.Close();
            return 1;
        }

        /// <summary>
        /// Есть ли соединение
        /// </summary>
        public bool IsConnected()
        {
            // Uses the same COM prefix rule as OpenConnection, so a serial connection string never
            // reports a TCP link.
            if (mConnection.Connection.IndexOf("COM") == 0)
            {
                try
                {
                    if (mSerialPort.IsOpen) return true;
                }
                catch { }
                return false;
            }
            try
            {
                if (mTCP_Port.Connected) return true;
            }
            catch { }
            return false;
        }


        #region Простые команды
        /// <summary>
        /// Локальная отправка данных и ожидание ответа
        /// </summary>
        /// <param name="mdata">Отправляемые данные</param>
        /// <returns>Код ошибки</returns>
        private int SendDataLocal(byte[] mdata)
        {
            // Default wait of 30 cycles of 50 ms, about 1.5 s.
            return SendDataLocalMain(mdata, 30);
        }
        /// <summary>
        /// Локальная отправка данных с заданным ожиданием ответа
        /// </summary>
        /// <param name="mdata">Отправляемые данные</param>
        /// <param name="_wait">Число циклов ожидания</param>
        /// <returns>Код ошибки</returns>
        private int SendDataLocal(byte[] mdata, int _wait)
        {
            return SendDataLocalMain(mdata, _wait);
        }

        /// <summary>
        /// Отправка данных через COM или TCP и ожидание ответа
        /// </summary>
        /// <param name="mdata">Отправляемые данные</param>
        /// <param name="_wait">Число циклов ожидания</param>
        /// <returns>Код ошибки</returns>
        private int SendDataLocalMain(byte[] mdata, int _wait)
        {
            // Serial replies accumulate here across reads; DecodeData always parses from index 0,
            // so the reply has to begin with the first byte received.
            byte[] _indata = new byte[500];
            int l;
            int val;
            int rec_length = 0;

            try
            {
                // With a null serial port this throws; the catch returns 1 for a COM connection
                // string and otherwise lets the TCP path below run.
                if (mSerialPort.IsOpen)
                {
                    mSerialPort.WriteTimeout = 200;
                    mSerialPort.Write(mdata, 0, mdata.Length);
                    // A wait of 0 means no reply is expected, as for SendDataNoAnsver; the packet
                    // is written and 0 returned at once.
                    if (_wait == 0) return 0;
                    for (l = 0; l < _wait; l++)
                    {                       
                        if (mSerialPort.BytesToRead > 0)
                        {
                            // Reads only what is already buffered and appends it after earlier
                            // bytes, so a reply spread over several 50 ms cycles is joined before
                            // decoding.
                            val = mSerialPort.Read(_indata, rec_length, 500-rec_length);
                            rec_length += val;                            
                        }

                        // The whole buffer is decoded again each cycle: 8, 9, 10 and 11 mean the
                        // frame is short, misaligned, incomplete or corrupt, and reply codes such
                        // as 21, 32 and 71 also keep the loop going.
                        val = DecodeData(_indata, rec_length);
                        // OK
                        if (val == 0)
                        {
                            ErrorCode = 0;
                            return 0;
                        }
                        // другая ошибка
                        if (val > 100)
                        {
                            ErrorCode = val;
                            return val;
                        }
                        // Идет прием результат пока не понятен
                        Thread.Sleep(50);
                    }
                    // When the wait runs out, an info request reports a timeout as 2, while any
                    // other command returns the last decode result, for example 8 if fewer than
                    // eight bytes arrived.
                    if (mdata[5] == CMD_GET_INFO) return 2;
                    return DecodeData(_indata, rec_length);
                }
            }
            catch (Exception)
            {
                if (mConnection.Connection.IndexOf("COM") == 0) return 1;
            }
            try
            {
                if (mTCP_Port.Connected)
                {
                    // ErrorCode is cleared before the write, so the value returned after the wait
                    // comes from this reply's decode or from the callback's failure path.
                    ErrorCode = 0;
                    stream.Write(mdata, 0, mdata.Length);
                    ErrorCode = 0;
                    // The flag has to be cleared before BeginRead starts, otherwise a callback
                    // that finished quickly could have its true overwritten.
                    InDataReady = false;
                    // One read of up to 500 bytes is started per command, so DecodeData in the
                    // callback sees only the bytes delivered by that single read.
                    stream.BeginRead(IPReceiveBuffer, 0, 500, new AsyncCallback(ReceivedIPCallBack), null);
                    // Polls every 50 ms; with the default 30 the reply has about 1.5 s, and a wait
                    // of 0 skips the loop and returns 2 right after the write.
                    for (l = 0; l < _wait; l++)
                    {
                        if (InDataReady) return ErrorCode;
                        Thread.Sleep(50);
                    }
                    // 2 is the timeout code, the same one the serial and UDP paths use.
                    return 2;
                }
            }
            catch
            {
            }
            // 1 when neither transport is usable, for example with no TCP client or when the write
            // throws.
            return 1;
        }

        /// <summary>
        /// Callback TCP
        /// </summary>
        /// <param name="result"></param>
        private void ReceivedIPCallBack(IAsyncResult result)
        {
            int rec_length;
            try
            {
                // EndRead returns how many bytes this one read delivered; a stream closed in the
                // meantime throws and the catch reports ErrorCode 1.
                rec_length = stream.EndRead(result);
                // Обработка данных
                int val = DecodeData(IPReceiveBuffer, rec_length);
                // Ответ принят или получена ошибка устройства
                if ((val == 0) || (val > 100))
                {
                    // As on the serial port, only 0 and a device error above 100 release the
                    // sender. Any other result leaves the flag false, and the sender returns 2
                    // after its wait.
                    InDataReady = true;
                }
            }
            catch
            {
                ErrorCode = 1;
                InDataReady = true;
            }
        }
        #endregion

        #region До конца оттестированные команды
        /// <summary>
        /// Отправка данных через UDP
        /// </summary>
        /// <param name="_addr">Адрес получателя</param>
        /// <param name="_port">Порт получателя</param>
        /// <returns>код ошибки</returns>
        private int SendDataUDP(IPAddress _addr, int _port)
        {
            udp = new UdpClient();
            IPEndPoint endPoint = new IPEndPoint(_addr, _port);
            byte[] mdata;
            int i;

            // The UDP query is always CMD_GET_INFO, so a reply fills ScaleMain_Par and the
            // interface bytes of mConnection through DecodeData.
            CodeData(CMD_GET_INFO, out mdata);
            udp.Send(mdata, mdata.Length, endPoint);

            // Начинаем асинхронный прием и выходим. Принятый пакет будет обрабатываться
            // в функции UdpReceiveCallback
            UdpState s = new UdpState();
            s.e = endPoint;
            s.u = udp;

            // Cleared before the receive starts so that only this exchange's callback can release
            // the wait below.
            InDataReady = false;
            udp.BeginReceive(new AsyncCallback(UdpReceiveCallback), s);

            // 30 cycles of 50 ms give the scale about 1.5 s to answer; the client is closed on
            // both exits.
            for (i = 0; i < 30; i++)
            {
                if (InDataReady) {
                    udp.Close();
                    return ErrorCode;
                }
                Thread.Sleep(50);
            }
            udp.Close();
            return 2;
        }

        /// <summary>
        /// Структура для параметров Udp
        /// </summary>
        public class UdpState
        {
            public IPEndPoint e;
            public UdpClient u;
        }

        /// <summary>
        /// Найденные по UDP весы
        /// </summary>
        public class ScalesUdpList
        {
            public string SN;
            public string IP;
            public int _Interface;
        }

        // Callback приема ответа по UDP
        public void UdpReceiveCallback(IAsyncResult ar)
        {
            // Client and target endpoint come from the UdpState handed to BeginReceive; EndReceive
            // then overwrites e with the sender's endpoint.
            UdpClient u = ((UdpState)(ar.AsyncState)).u;
            IPEndPoint e = ((UdpState)(ar.AsyncState)).e;
            int i;
            try
            {
                Byte[] receiveBytes = u.EndReceive(ar, ref e);
                i = DecodeData(receiveBytes, receiveBytes.Length);
                // Same release rule as the TCP callback; any other result leaves SendDataUDP
                // waiting until its 30 cycles end.
                if ((i == 0) || (i > 100))
                {
                    InDataReady = true;
                }
            }
            catch
            {
                // EndReceive throws once the client has been closed, for example after SendDataUDP
                // stopped waiting, and the exchange is then marked finished with code 1.
                ErrorCode = 1;
                InDataReady = true;
            }
        }

        /// <summary>
        /// Отправка перезагрузка устройства
        /// </summary>
        /// <returns>0 - Ок</returns>
        public int ResetDevice()
        {
            byte[] bdata = new byte[1];
            // CMD_UPLOAD goes out with the single data byte 4 and no wait, and the link is closed
            // straight after, so 0 is returned whatever the device does.
            bdata[0] = 4;
            SendDataNoAnsver(CMD_UPLOAD, bdata);
            CloseConnection();
            return 0;
        }

        #endregion

        /// <summary>
        /// Callback  обработчик входящих UDP сообщений
        /// Только для сканирования сленных весов
        /// </summary>
        /// <param name="ar"></param>
        public void ReceiveCallback(IAsyncResult ar)
        {
            UdpClient u = ((UdpState)(ar.AsyncState)).u;
            IPEndPoint receivEndPoint = ((UdpState)(ar.AsyncState)).e;
            Byte[] receiveBytes;
            try
            {
                // receivEndPoint starts as the broadcast endpoint and is replaced here by the
                // address of the scale that answered.
                receiveBytes = u.EndReceive(ar, ref receivEndPoint);
            }
            catch { return; } // Сокет закрыли, не разрешаем коннекта.

            // Each reply is decoded into the shared ScaleMain_Par and mConnection fields. The list
            // entry has to be built right after decoding, before the next reply overwrites them, so
            // the replies, which arrive on pool threads, are taken one at a time.
            lock (mScalesUdpList)
            {
                // A reply that decodes to 0, as a CMD_ACK_INFO answer does after filling SerialID
                // and ActiveInterface, becomes a found scale; any other result becomes an ERR
                // entry.
                ErrorCode = DecodeData(receiveBytes, receiveBytes.Length);

                ScalesUdpList sp = new ScalesUdpList();

                if (ErrorCode==0)
                {                
                    sp.SN = ScaleMain_Par.SerialID.ToString();
                    // The port appended is the one the broadcast was sent to,
                    // ETH_Par.Ethernet_Port, not the reply's source port, giving an address:port
                    // string that OpenConnection can parse.
                    sp.IP = receivEndPoint.Address.ToString() + ":" + ETH_Par.Ethernet_Port.ToString();

                    SearchList = SearchList + sp.IP +"\r\n";

                    SearchCount++;

                    sp._Interface = mConnection.ActiveInterface;
                    mScalesUdpList.Add(sp);
                    return;
                }
                // Failed replies are kept as ERR plus the code with the bare sender address, but
                // they are not counted and not added to SearchList.
                sp.SN = "ERR " + ErrorCode.ToString();
                sp.IP = receivEndPoint.Address.ToString(); // Error 
                mScalesUdpList.Add(sp);
            }

        }

        /// <summary>
        /// Получить список весов работающих по UDP
        /// </summary>
        public int GetScalesList()
        {
            int res=0;
            // Every address of the local host is tried in turn, IPv4 and IPv6 alike.
            IPAddress[] addres = System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName()).AddressList;

            mScalesUdpList.Clear();
            SearchList = "";

            // Ищет свои порты
            SearchCount = 0;
            for (int i = 0; i < addres.Length; i++)
            {
                try
                {
                    udp = new UdpClient();
                    // A subnet broadcast is refused unless the socket allows broadcasts.
                    udp.EnableBroadcast = true;
                    byte[] mdata;
                    string[] _ips = addres[i].ToString().Split(new char[] { '.', ',', ':', ';' });
                    // The request goes to ETH_Par.Ethernet_Port, so that field must hold the
                    // scales' port before a search is started.
                    IPEndPoint endPoint = new IPEndPoint(IPAddress.Parse(string.Format("{0}.{1}.{2}.255", _ips[0], _ips[1], _ips[2])), ETH_Par.Ethernet_Port);

                    CodeData(CMD_GET_INFO, out mdata);
                    udp.Send(mdata, mdata.Length, endPoint);

                    // Начинаем асинхронный прием и выходим. Принятый пакет будет обрабатываться
                    // в функции ReceiveCallback
                    UdpState s = new UdpState();
                    s.e = endPoint;
                    s.u = udp;

                    // A new receive is started every 20 ms for 100 rounds, about 2 s per local
                    // address, so at most 100 replies are taken; res only serves as the counter
                    // and the method returns 0 whatever was found.
                    for (res = 0; res < 100; res++ )
                    {
                        udp.BeginReceive(new AsyncCallback(ReceiveCallback), s);
                        Thread.Sleep(20);
                    }

                    // Closing the client ends the receives still pending with an exception, and
                    // ReceiveCallback then returns without touching the list.
                    udp.Close();
                }
                catch
                {
                    if (udp != null) udp.Close();
                }
            }
            return 0;
        }
        #region Отправка данных (в циклах)
        /// <summary>
        /// Writes the packet with a wait of 0; 100 comes back only if CodeData reports no bytes.
        /// </summary>
        private int SendDataNoAnsver(byte command, byte[] data)
        {
            byte[] tdata;
            if (CodeData(command, data, out tdata) <= 0) return 100;
            return SendDataLocal(tdata, 0);
        }
        private int SendData(byte command, byte[] data)
        {
            byte[] tdata;
            if (CodeData(command, data, out tdata) <= 0) return 100;
            return SendDataLocal(tdata);
        }
        /// <summary>
        /// The explicit wait lets slow operations such as calibration allow 80 cycles, about 4 s,
        /// instead of 30.
        /// </summary>
        private int SendData(byte command, byte[] data, int _wait)
        {
            byte[] tdata;
            if (CodeData(command, data, out tdata) <= 0) return 100;
            return SendDataLocal(tdata, _wait);
        }
        private int SendData(byte command)
        {
            byte[] tdata;
            if (CodeData(command, out tdata) <= 0) return 100;
            return SendDataLocal(tdata);
        }
        private int SendData(byte command, int _wait)
        {
            byte[] tdata;
            if (CodeData(command, out tdata) <= 0) return 100;
            return SendDataLocal(tdata, _wait);
        }

        #endregion

        #region Чтение данных
        /// <summary>
        /// Читать имеющиеся SSIDs
        /// </summary>
        public int ReadScaleSSIDs()
        {
            return SendData(CMD_TCP_GET_WIFI_SSIDS);
        }

        /// <summary>
        /// Чтение уровня сигнала 4D
        /// </summary>
        public int Read4DLevel(bool isDataRead)
        {
            // true sends 0 and false sends 1 as the single data byte; the reply is stored in
            // Level_4D.
            byte resp = isDataRead ? (byte)0 : (byte)1;
            byte[] bresp = new byte[] { resp };
            return SendData(CMD_GET_LEVEL, bresp);
        }

        /// <summary>
        /// Чтение уровня сигнала 4D
        /// </summary>
        public int Read4DLevel(byte DataRead)
        {
            byte[] bresp = new byte[] { DataRead };
            return SendData(CMD_GET_LEVEL, bresp);
        }

        /// <summary>
        /// Чтение общего веса
        /// </summary>
        public int ReadWeight()
        {
            // A CMD_TCP_ACK_WEIGHT reply fills Weight_Par with the weight, the division byte, the
            // stability byte and the kilogram unit.
            return SendData(CMD_TCP_GET_WEIGHT);
        }

        /// <summary>
        /// Чтение массы в терминальном
        /// </summary>
        public int ReadSyrifen()
        {
            // The CMD_ACK_SYRIFEN reply adds tare and zero flags, and the tare value when present,
            // to what ReadWeight gives.
            return SendData(CMD_GET_SYRIFEN);
        }

        /// <summary>
        /// Чтение настроек ETH
        /// </summary>
        public int ReadEthernetSettings()
        {
            // The reply fills IP, mask, gateway and port of ETH_Par and sets Ethernet_IsUse.
            return SendData(CMD_GET_ETHERNET);
        }

        /// <summary>
        /// Чтение настроек WIFi
        /// </summary>
        public int ReadWifiSSID()
        {
            return SendData(CMD_GET_WIFI_SSID);
        }

        /// <summary>
        /// Чтение настроек IP терминала для WIFi
        /// </summary>
        public int ReadWifiIP()
        {
            // The reply fills WiFi IP, mask, gateway, access point address and port, and sets
            // WiFi_IsUse.
            return SendData(CMD_GET_WIFI_IP);
        }

        /// <summary>
        /// Чтение состояние терминала
        /// </summary>
        public int ReadScaleState()
        {
            // The reply fills the key and LED bytes and passes the WiFi and Ethernet status bytes
            // to their SetStatus methods.
            return SendData(CMD_GET_STATE);
        }

        /// <summary>
        /// Чтение настроек RS232 терминала
        /// </summary>
        public int ReadRS232Settings()
        {
            return SendData(CMD_TCP_GET_RS232);
        }

        /// <summary>
        /// Чтение информации о терминале
        /// </summary>
        public int ReadScaleInfo()
        {
            // The reply sets P100Version, which the decoder of ReadScaleSystemInfo's reply depends
            // on, so this call belongs before that one.
            return SendData(CMD_GET_INFO);
        }

        /// <summary>
        /// Чтение информации о весах по UDP
        /// </summary>
        public int ReadScaleUDPInfo()
        {
            IPAddress addr;
            int iport;
            string[] adr;

            // Uses the same address:port string as OpenConnection but needs no open link; a string
            // without a colon makes adr[1] throw, reported as -1.
            adr = mConnection.Connection.Split(new char[] { ':' });

            try
            {
                if (IPAddress.TryParse(adr[0], out addr) == false) return -1;
                if (Int32.TryParse(adr[1], out iport) == false) return -1;
            }
            catch
            {
                return -1;
            }
            return SendDataUDP(addr, iport);
        }

        /// <summary>
        /// Чтение серийный номер терминала
        /// </summary>
        public int ReadSerial()
        {
            // The reply sets SerialID and marks ActiveInterface as -1, leaving ErrorCode as it
            // was.
            return SendData(CMD_TCP_GET_SERIAL);
        }

        /// <summary>
        /// Чтение названия и ID весов
        /// </summary>
        public int ReadScaleParameters()
        {
            // The reply sets SerialID and the first text line as Name.
            return SendData(CMD_GET_NAME);
        }

        /// <summary>
        /// Чтение системной информации весов
        /// </summary>
        public int ReadScaleSystemInfo()
        {
            // The reply layout depends on mConnection.P100Version: above 2 it carries the current
            // Ethernet and WiFi addresses before the name.
            return SendData(CMD_GET_SCALE_INFO);
        }

        /// <summary>
        /// Чтение тары
        /// </summary>
        public int ReadTare()
        {
            // The reply fills Weight_Par.Tare and TareDivision.
            return SendData(CMD_TCP_GET_TARE);
        }

        /// <summary>
        /// Чтение метрологических параметров весов
        /// </summary>
        public int ReadBaseParameters()
        {
            // The reply is line-based text decoded into Metrologic_Par.
            return SendData(CMD_GET_BASE_PARAM);
        }

        /// <summary>
        /// Прочитать ID подключенных весов
        /// </summary>
        public int ReadSerialIDs()
        {
            // The reply clears and refills Scale_IDs.
            return SendData(CMD_GET_SCALE_IDS);
        }

        /// <summary>
        /// Чтение угла
        /// </summary>
        public int ReadAngle(byte _angle)
        {
            byte[] bresp = new byte[1];
            bresp[0] = _angle;
            // The byte is sent unchanged as the only data byte; the CMD_ACK_ANGL reply fills
            // RealDLCData.
            return SendData(CMD_GET_ANGLE, bresp);
        }
        #endregion
        #region Запись настроек
        /// <summary>
        /// Записать 232 настройки
        /// </summary>
        public int WriteRS232Settings()
        {
            byte[] bdata = new byte[6];
            // Only protocols 0, 1 and 2 are accepted; 12 is the validation error code the other
            // Write methods also return.
            if (RS232Protokol < 0 || RS232Protokol > 2) return 12;
            bdata[0] = (byte)RS232Protokol;
            for (int i = 1; i < 6; i++) bdata[i] = 0;
            return SendData(CMD_TCP_SET_RS232, bdata);
        }
        /// <summary>
        /// Записать параметры для ETHERNET
        /// </summary>
        /// <returns>код ошибки</returns>
        public int WriteEthernetSettings()
        {
            IPAddress addr;
            int ip;
            int tindex = 0;
            string[] ips;
            byte bip;

            // IPAddress.TryParse also accepts short forms such as 10.1, so the four-part split
            // below is still needed before any bytes are taken.
            if (IPAddress.TryParse(ETH_Par.Ethernet_IP, out addr) == false) return 12;
            if (IPAddress.TryParse(ETH_Par.Ethernet_Mask, out addr) == false) return 12;
            if (IPAddress.TryParse(ETH_Par.Ethernet_Gate, out addr) == false) return 12;
            if (ETH_Par.Ethernet_Port == 0) return 12;

            byte[] tdata = new byte[14];

            ips = ETH_Par.Ethernet_IP.Split(new char[] { '.' });
            if (ips.Length != 4) return 12;
            for (ip = 3; ip >= 0; ip--)
            {
                if (Byte.TryParse(ips[ip], out bip) == false) return 12;
                tdata[tindex++] = bip;
            }
            ips = ETH_Par.Ethernet_Mask.Split(new char[] { '.' });
            if (ips.Length != 4) return 12;
            for (ip = 3; ip >= 0; ip--)
            {
                if (Byte.TryParse(ips[ip], out bip) == false) return 12;
                tdata[tindex++] = bip;
            }
            ips = ETH_Par.Ethernet_Gate.Split(new char[] { '.' });
            if (ips.Length != 4) return 12;
            for (ip = 3; ip >= 0; ip--)
            {
                if (Byte.TryParse(ips[ip], out bip) == false) return 12;
                tdata[tindex++] = bip;
            }
            // Port little-endian: 5000 is 0x1388 and goes out as 0x88 then 0x13, only the low 16
            // bits surviving; the payload is 14 bytes, three addresses and the port.
            tdata[tindex++] = (byte)ETH_Par.Ethernet_Port;
            tdata[tindex++] = (byte)(ETH_Par.Ethernet_Port >> 8);

            return SendData(CMD_SET_ETHERNET, tdata);
        }

        /// <summary>
        /// Запись названия
        /// </summary>
        /// <param name="_name">Название весов</param>
        public int WriteScaleName(string _name)
        {
            // Scratch buffer of 200 bytes, room for names of up to 198 encoded bytes plus CR LF.
            byte[] tdata = new byte[200];

            int ind=0;
            int i;
            // windows-1251 gives one byte per character; the CR LF terminator matches the decoder,
            // which keeps only the first line and trims CR.
            byte[] namearray = Encoding.GetEncoding("windows-1251").GetBytes(_name);
            for (i = 0; i < namearray.Length; i++)
                tdata[ind++] = namearray[i];
            tdata[ind++] = 13;
            tdata[ind++] = 10;

            // Only the used bytes are sent, so a two-character name gives 4 data bytes and a
            // length byte of 5 in the packet.
            byte[] fdata = new byte[ind];
            for (i = 0; i < ind; i++) fdata[i] = tdata[i];

            return SendData(CMD_SET_SCALE_NAME, fdata);
        }

        /// <summary>
        /// Записать настройки WIFi
        /// </summary>
        public int WriteWifiSettings()
        {
            IPAddress addr;
            int ip;
            int tindex = 0;
            string[] ips;
            byte bip;

            if (IPAddress.TryParse(WiFi_Par.WiFi_IP, out addr) == false) return 12;
            if (IPAddress.TryParse(WiFi_Par.WiFi_Mask, out addr) == false) return 12;
            if (IPAddress.TryParse(WiFi_Par.WiFi_Gate, out addr) == false) return 12;
            if (WiFi_Par.WiFi_Port == 0) return 12;

            byte[] tdata = new byte[200];

            // Same checks and reversed octet order as WriteEthernetSettings, plus a fourth
            // address, WiFi_AP_IP, which gets only the four-part and byte checks.
            ips = WiFi_Par.WiFi_IP.Split(new char[] { '.' });
            if (ips.Length != 4) return 12;
            for (ip = 3; ip >= 0; ip--)
            {
                if (Byte.TryParse(ips[ip], out bip) == false) return 12;
                tdata[tindex++] = bip;
            }
            ips = WiFi_Par.WiFi_Mask.Split(new char[] { '.' });
            if (ips.Length != 4) return 12;
            for (ip = 3; ip >= 0; ip--)
            {
                if (Byte.TryParse(ips[ip], out bip) == false) return 12;
                tdata[tindex++] = bip;
            }
            ips = WiFi_Par.WiFi_Gate.Split(new char[] { '.' });
            if (ips.Length != 4) return 12;
            for (ip = 3; ip >= 0; ip--)
            {
                if (Byte.TryParse(ips[ip], out bip) == false) return 12;
                tdata[tindex++] = bip;
            }
            ips = WiFi_Par.WiFi_AP_IP.Split(new char[] { '.' });
            if (ips.Length != 4) return 12;
            for (ip = 3; ip >= 0; ip--)
            {
                if (Byte.TryParse(ips[ip], out bip) == false) return 12;
                tdata[tindex++] = bip;
            }

            // The 18-byte payload follows the layout the CMD_ACK_WIFI_IP decoder reads: IP, mask,
            // gateway, access point address, then the little-endian port.
            tdata[tindex++] = (byte)WiFi_Par.WiFi_Port;
            tdata[tindex++] = (byte)(WiFi_Par.WiFi_Port >> 8);


            byte[] fdata = new byte[tindex];
            for (ip = 0; ip < tindex; ip++) fdata[ip] = tdata[ip];

            return SendData(CMD_SET_WIFI_IP, fdata);
        }
        /// <summary>
        /// Запись параметров WIFi подключения
        /// </summary>
        public int WriteWifiSSID()
        {
            int ip;
            int tindex = 0;
            if (WiFi_Par.WiFi_Port == 0) return 12;            
            byte[] tdata = new byte[200];
            // Payload: port low and high byte, SSID, CR LF, password, CR LF, the shape the
            // CMD_ACK_WIFI_SSID decoder splits; a 3-character SSID and 4-character password give
            // 13 bytes.
            tdata[tindex++] = (byte)WiFi_Par.WiFi_Port;
            tdata[tindex++] = (byte)(WiFi_Par.WiFi_Port >> 8);
            byte[] ss = Encoding.GetEncoding("windows-1251").GetBytes(WiFi_Par.WiFi_SSID);
            for (ip = 0; ip < ss.Length; ip++) tdata[tindex++] = ss[ip];
            tdata[tindex++] = 13;
            tdata[tindex++] = 10;
            ss = Encoding.GetEncoding("windows-1251").GetBytes(WiFi_Par.WiFi_PWD); 
            for (ip = 0; ip < ss.Length; ip++) tdata[tindex++] = ss[ip];
            tdata[tindex++] = 13;
            tdata[tindex++] = 10;

            byte[] fdata = new byte[tindex];
            for (ip = 0; ip < tindex; ip++) fdata[ip] = tdata[ip];

            return SendData(CMD_SET_WIFI_SSID, fdata);
        }

        /// <summary>
        /// Записать состояние дисплея
        /// </summary>
        public int WriteScaleState()
        {
            byte[] tdata = new byte[4];
            // Only ScaleState and Keys are sent, each cut to one byte; the two trailing bytes are
            // zero.
            tdata[0] = (byte)ScaleStatus.ScaleState;
            tdata[1] = (byte)ScaleStatus.Keys;
            tdata[2] = 0;
            tdata[3] = 0;

            return SendData(CMD_TCP_SET_STATE, tdata);
        }

        /// <summary>
        /// Калибровка мостов 4Д датчика
        /// </summary>
        /// <returns>Код ошибки</returns>
        public int Write4DCalibrateAngle()
        {
            // No payload and an 80-cycle wait; the device's result lands in LastCalibrateAngle,
            // and because that reply does not set ErrorCode the return value is the code left from
            // before.
            return SendData(CMD_SET_CALIBRATE_ANGLE, 80);
        }

        /// <summary>
        /// Установка калибровочного значения в весах
        /// </summary>
        /// <param name="CalValue">Значение калибровочного веса</param>
        /// <returns>Код ошибки</returns>
        public int WriteCalibrate(int CalValue)
        {
            byte[] tdata = new byte[4];
            // Little-endian 32-bit value: 1000 is 0x3E8 and goes out as E8 03 00 00, and negative
            // values go out in two's complement.
            tdata[0] = (byte)CalValue;
            tdata[1] = (byte)(CalValue >> 8);
            tdata[2] = (byte)(CalValue >> 16);
            tdata[3] = (byte)(CalValue >> 24);

            // Waits 80 cycles, about 4 s, instead of the default 30.
            return SendData(CMD_SET_CALIBRATE, tdata, 80);
        }

        /// <summary>
        /// Вход в режим калибровки
        /// </summary>
        /// <param name="CalValue">Передаваемое значение</param>
        public int EnterCalibrate(int CalValue)
        {
            // Same little-endian encoding as WriteCalibrate, with the default wait.
            byte[] tdata = new byte[4];
            tdata[0] = (byte)CalValue;
            tdata[1] = (byte)(CalValue >> 8);
            tdata[2] = (byte)(CalValue >> 16);
            tdata[3] = (byte)(CalValue >> 24);

            return SendData(CMD_SET_ENTR_CALIBRATE, tdata);
        }

        /// <summary>
        /// Записать системную информацию весов
        /// </summary>
        public int WriteSystemInfo()
        {
            UInt64 ser_num, eth_mac, wf_mac;
            UInt32 id_num, data_i;
            DateTime _date;
            byte[] ddata = new byte[21];
            int ch=0;

            // Lengths are counted in hex digits, 10 for the 5-byte serial number and 12 for each
            // 6-byte MAC; an empty string passes here but fails the hex or date parse below, so it
            // also returns 12.
            if (ScaleMain_Par.SerialNumber.Length != 10 && ScaleMain_Par.SerialNumber.Length != 0) return 12;
            if (ScaleMain_Par.ProductionDate.Length != 10 && ScaleMain_Par.ProductionDate.Length != 0) return 12;
            if (ETH_Par.Ethernet_MAC.Length != 12 && ETH_Par.Ethernet_MAC.Length != 0) return 12;
            if (WiFi_Par.WiFi_MAC.Length != 12 && WiFi_Par.WiFi_MAC.Length != 0) return 12;
            if (ScaleMain_Par.SerialID == 0) return 12;


            if (UInt64.TryParse(ScaleMain_Par.SerialNumber, NumberStyles.HexNumber, null, out ser_num) == false) return 12;
            if (UInt64.TryParse(ETH_Par.Ethernet_MAC, NumberStyles.HexNumber, null, out eth_mac) == false) return 12;
            if (UInt64.TryParse(WiFi_Par.WiFi_MAC, NumberStyles.HexNumber, null, out wf_mac) == false) return 12;

            if (DateTime.TryParse(ScaleMain_Par.ProductionDate, out _date) == false) return 12;

            
            // The serial number goes out high byte first: each round takes bits 32 to 39 and
            // shifts left 8, so 0102030405 gives 01 02 03 04 05.
            for (int i = 0; i < 5; i++)
            {
                ddata[ch] = (byte)(ser_num >> (2 * 16));
                ser_num <<= 8;
                ch++;
            }
            // SerialID goes out low byte first, four bytes.
            id_num = (UInt32)ScaleMain_Par.SerialID;
            for (int i = 0; i < 4; i++)
            {
                ddata[ch] = (byte)(id_num);
                id_num >>= 8;
                ch++;
            }
            // Day, month and two-digit year are printed as decimal digits and read as hex, giving
            // one BCD byte each: day 25, month 3, year 2021 make 250321, i.e. 0x250321, and taking
            // bits 16 to 23 per round sends 0x25, 0x03, 0x21.
            if (UInt32.TryParse(string.Format("{0:00}{1:00}{2:00}", _date.Day, _date.Month, _date.Year - 2000), NumberStyles.HexNumber, null, out data_i) == false) return 12;
            for (int i = 0; i < 3; i++)
            {
                ddata[ch] = (byte)(data_i >> (2 * 8));
                data_i <<= 8;
                ch++;
            }
            
            // The Ethernet MAC goes out high byte first, taking bits 40 to 47 each round.
            for (int i = 0; i < 6; i++)
            {
                ddata[ch] = (byte)(eth_mac >> (5 * 8));
                eth_mac <<= 8;
                ch++;
            }
            // The fixed byte 0xA5 sits at index 18 after the 18 data bytes; indices 19 and 20 of
            // the 21-byte array stay zero.
            ddata[ch] = 0xa5;
            return SendData(CMD_USB_SET_SCALE_INFO, ddata);
        }

        /// <summary>
        /// Установить нуль
        /// </summary>
        public int WriteZero()
        {
            return SendData(CMD_SET_ZERO);
        }
        /// <summary>
        ///  Установить тару
        /// </summary>
        /// <param name="_tare">Значение тары</param>
        public int WriteTare(int _tare)
        {
            byte[] tdata = new byte[4];
            tdata[0] = (byte)_tare;
            tdata[1] = (byte)(_tare >> 8);
            tdata[2] = (byte)(_tare >> 16);
            tdata[3] = (byte)(_tare >> 24);
            // Little-endian like WriteCalibrate; a CMD_TCP_ACK_SET_TARE reply gives 0 and a
            // CMD_TCP_NACK_TARE reply gives 121.
            return SendData(CMD_SET_TARE, tdata);
        }

        /// <summary>
        /// Записать значение диапазона
        /// </summary>
        /// <param name="Diap">Диапазон</param>
        public int WriteDiap(byte Diap)
        {
            byte[] tdata = new byte[1];
            tdata[0] = Diap;
            return SendData(CMD_SET_DIAP, tdata);
        }

        /// <summary>
        /// Установить режим выдачи по TCP
        /// </summary>
        public int WriteWorkMode()
        {
            byte[] tdata = new byte[1];
            // Sends mode byte 4; a CMD_TCP_ACK_WORK_MODE reply sets ErrorCode to 0.
            tdata[0] = 4;
            return SendData(CMD_TCP_SET_WORK_MODE, tdata);
        }
        /// <summary>
        ///  Начать обновление прошивки контроллера
        /// </summary>
        public int WriteStartUpload()
        {
            // Fixed five-byte payload whose second byte is the value of CMD_TCP_SET_WORK_MODE and
            // whose last is 0xA5, sent with an 80-cycle wait.
            byte[] tdata = new byte[5];
            tdata[0] = 1;
            tdata[1] = CMD_TCP_SET_WORK_MODE;
            tdata[2] = 21;
            tdata[3] = 55;
            tdata[4] = 0xa5;
            return SendData(CMD_UPLOAD, tdata,80);
        }
        #endregion

        /// <summary>
        /// Подсчет контрольной суммы CRC16
        /// </summary>
        /// <param name="buf">Буфер</param>
        /// <param name="Start">Начальный индекс</param>
        /// <param name="len">Количество байт</param>
        /// <returns>Контрольная сумма</returns>
        private ushort CRC16(byte[] buf, int Start, int len)
        {
            // CRC with polynomial 0x1021 starting at 0: per byte, i gets the remainder of the
            // current high byte bit by bit, then crc becomes i XOR crc shifted left 8 XOR the new
            // byte in the low bits. One byte from 0 yields itself, so command 32 gives 0x0020.
            ushort r, j, i;
            ushort crc = 0;
            for (j = 0; j < len; j++)
            {
                i = 0;
                ushort buf1 = (ushort)((((ushort)(crc >> 8)) << 8));
                for (r = 0; r < 8; r++)
                {
                    if (((buf1 ^ i) & 0x8000) != 0) i = (ushort)((i << 1) ^ 0x1021);
                    else i <<= 1;
                    buf1 <<= 1;
                }
                crc = (ushort)(i ^ ((ushort)(crc << 8)) ^ (((ushort)buf[j + Start]) & 0x00ff));
            }
            return (crc);
        }

        /// <summary>
        /// Формирование пакета для весов
        /// </summary>
        /// <param name="Command">Команда</param>
        /// <param name="Data">Данные</param>
        /// <param name="DataOut">Буфер</param>
        /// <returns>количество байт для отправки</returns>
        public int CodeData(byte Command, byte[] Data, out byte[] DataOut)
        {
            int i;
            ushort mcrc;
            // Layout: three preamble bytes, length low byte equal to data length + 1 (command plus
            // data), a zero high length byte, the command, the data, then CRC low and high byte, 8
            // bytes of overhead.
            DataOut = new byte[Data.Length + 8];
            // Заполняем преамбулу
            DataOut[0] = 0xf8;
            DataOut[1] = 0x55;
            DataOut[2] = 0xce;
            DataOut[3] = (byte)(Data.Length + 1);
            DataOut[4] = 0x00;
            DataOut[5] = Command;
            for (i = 0; i < Data.Length; i++) DataOut[6 + i] = Data[i];
            // Заполняем контрольную сумму
            mcrc = CRC16(DataOut, 5, Data.Length + 1);

            // The CRC covers the command and data, Data.Length + 1 bytes from index 5, the same
            // span DecodeData checks; its low byte precedes its high byte.
            DataOut[Data.Length + 7] = (byte)(mcrc >> 8); // CRC 1
            DataOut[Data.Length + 6] = (byte)mcrc;        // CRC 2
            // The SendData helpers only test that this count is positive; the whole DataOut array
            // is what gets written.
            return (Data.Length + 7);
        }
        /// <summary>
        /// Кодирование без данных
        /// </summary>
        /// <param name="Command">Команда</param>
        /// <param name="DataOut">Буфер</param>
        /// <returns>количество байт готового к отправке</returns>
        public int CodeData(byte Command, out byte[] DataOut)
        {
            // Same layout with no data: 8 bytes and length byte 1, and since a one-byte CRC from 0
            // equals that byte, bytes 6 and 7 end up as the command and 0.
            DataOut = new byte[8];
            DataOut[0] = 0xf8;
            DataOut[1] = 0x55;
            DataOut[2] = 0xce;
            DataOut[3] = 1;
            DataOut[4] = 0x00;
            DataOut[5] = Command;
            // Заполняем контрольную сумму
            ushort mcrc = CRC16(DataOut, 5, 1);

            DataOut[7] = (byte)(mcrc >> 8); // CRC 1
            DataOut[6] = (byte)mcrc;        // CRC 2
            return 8;
        }

        /// <summary>
        /// Декодирование весовых данных
        /// </summary>
        /// <param name="indata">Входной массив</param>
        /// <param name="Length">Размер прочитанного</param>
        /// <returns>Код ошибки</returns>
        private int DecodeData(byte[] indata, int Length)
        {
            int l, ss,i;
            uint ww;
            string[] ips;
            ushort mcrc;

            // Checks stop at the first failure: buffer shorter than Length gives 150, fewer than 8
            // bytes 8, wrong preamble 9, length mismatch 10, bad CRC 11; none of them change
            // ErrorCode.
            if (indata.Length < Length) return 150;
            // Минимальная длина
            if (Length < 8) return 8;
            // Проверка преамбулы
            if ((indata[0] != 0xf8) || (indata[1] != 0x55) || (indata[2] != 0xce)) return 9;
            // Проверка длины
            l = indata[3];   //  [3] - Data.Length + 1 [4]-2  [N] - данные
            // The length field is 16-bit little-endian from bytes 3 and 4.
            l += indata[4] << 8;
            // The frame must be exactly the length field + 7 bytes: 4 data bytes give l = 5 and a
            // 12-byte frame, and any other size gives 10, which the serial loop treats as not
            // finished.
            if (Length != l + 7) return 10;
            // Читаем команду
            byte mcommand = indata[5];
            // Контрольная сумма
            mcrc = CRC16(indata, 5, l);
            // The CRC low byte must sit at l + 5 and the high byte at l + 6, right after the last
            // data byte.
            if ((indata[l + 5] != (byte)mcrc) || (indata[l + 6] != (byte)((mcrc) >> 8))) return 11;

            switch (mcommand)
            {
                // TCP NACK Код ошибки
                case CMD_TCP_NACK_WEIGHT:
                    {
                        // 21 and 32 are not above 100, so they neither end the serial wait nor
                        // release the TCP or UDP callbacks; they surface only when the wait runs
                        // out.
                        ErrorCode = 21;
                    }
                    break;
                case CMD_TCP_NACK:
                    {
                        ErrorCode = 32;
                    }
                    break;
                // Команда WORK MODE 
                case CMD_TCP_ACK_WORK_MODE:
                    {
                        ErrorCode = 0;
                    }
                    break;
                // Ответ NACK внешней ошибки
                case CMD_TCP_ERROR:
                    {
                        // The device's code is added to 100, so 5 becomes 105, which every wait
                        // treats as final; codes 17 and 16 also mark Ethernet and WiFi as not in
                        // use.
                        ErrorCode = 100 + indata[6];
                        if (indata[6] == 17)
                        {
                            ETH_Par.Ethernet_IsUse = false;
                        }
                        if (indata[6] == 16)
                        {
                            WiFi_Par.WiFi_IsUse = false;
                        }
                    }
                    break;
                // ACK Code Calibrate 4D
                case CMD_ACK_CALIBRATE_ANGLE:
                    {
                        // Only the result byte is stored; ErrorCode keeps its earlier value.
                        LastCalibrateAngle = indata[6];
                    }
                    break;
                // Ответ ACK TCP OK
                case CMD_TCP_ACK_SET:
                    {
                        if (l >= 4)
                        {
                            // Both values are little-endian 32-bit.
                            AddrStart = indata[6] + (indata[7] << 8) + (indata[8] << 16) + (indata[9] << 24);
                        }
                        if (l >= 8)
                        {
                            AddrLen = indata[10] + (indata[11] << 8) + (indata[12] << 16) + (indata[13] << 24);
                        }
                        ErrorCode = 0;
                    }
                    break;
                // Ответ на CMD_GET_ANGLE данные датчика
                case CMD_ACK_ANGL:
                    {
                        if (l > 4)
                        {
                            RealDLCData.DLCStatus = indata[6];
                            // Знак в старшем бите старшего байта
                            ss = ((indata[9] & (byte)0x80) == 0)?1:-1;
                            // 24-bit sign and magnitude: bytes 7, 8 and 9 little-endian with the
                            // sign in bit 7 of byte 9, so 10 00 81 gives magnitude 0x010010 =
                            // 65552, negated to -65552.
                            RealDLCData.DLCSignal = ((indata[9] & ~(byte)(0x80))<<16) + (indata[8]<<8) + indata[7];
                            RealDLCData.DLCSignal = RealDLCData.DLCSignal * ss;
                        }
                        else
                        {
                            RealDLCData.DLCStatus = 0;
                            RealDLCData.DLCSignal = 0;
                        }
                        // The later 16-bit little-endian fields are read only when the length
                        // field covers them, and set to 0 otherwise.
                        RealDLCData.DLCError = l > 5?indata[10]:0;
                        RealDLCData.DLCNPV = l > 7 ? (indata[12] << 8) + indata[11] : 0;
                        RealDLCData.Channal1 = l > 9 ? (indata[14] << 8) + indata[13] : 0;
                        RealDLCData.Channal2 = l > 11 ? (indata[16] << 8) + indata[15] : 0;
                        RealDLCData.Channal3 = l > 13 ? (indata[18] << 8) + indata[17] : 0;
                        RealDLCData.Channal4 = l > 15 ? (indata[20] << 8) + indata[19] : 0;
                        RealDLCData.Current  = l > 17 ? (indata[22] << 8) + indata[21] : 0;
                        ErrorCode = 0;
                    }
                    break;
                // Ответ на CMD_GET_INFO
                case CMD_ACK_INFO:
                    {
                        // Needs at least 25 bytes so that byte 24 exists; a shorter reply returns
                        // 10 and leaves every field untouched.
                        if (Length <= 24) return 10;
                        // Type is three bytes shown as six hex digits; SerialID is read
                        // little-endian from bytes 11 to 14 and CalibrationCode from 18 to 21.
                        ScaleMain_Par.ScaleType = String.Format("{0:X2}{1:X2}{2:X2}", indata[8], indata[9], indata[10]);
                        ScaleMain_Par.SerialID = (indata[14] << 24) + (indata[13] << 16) + (indata[12] << 8) + indata[11];
                        // P100Version chooses the CMD_ACK_SCALE_INFO layout later; ActiveInterface
                        // is what ReceiveCallback copies into each search result.
                        mConnection.P100Version = indata[15];
                        ScaleMain_Par.CalibrationCode = (indata[21] << 24) + (indata[20]<<16) + (indata[19]<<8) + indata[18];
                        mConnection.ActiveInterface = indata[22];
                        mConnection.ExternalInterfaces = indata[23];
                        mConnection.InternalInterfaces = indata[24];
                        ErrorCode = 0;
                    }
                    break;
                // Ответ на CMD_RS232
                case CMD_TCP_ACK_GET_RS232:
                    {
                        RS232Protokol = indata[6];
                        ErrorCode = 0;
                    }
                    break;
                // Ответ на CMD_GET_SCALE
                case CMD_ACK_SCALE_INFO:
                    {
                        // Each field is read only if the length field covers it, otherwise set to
                        // ? or 0.
                        ScaleMain_Par.SerialNumber = (l > 5) ? String.Format("{0:X2}{1:X2}{2:X2}{3:X2}{4:X2}", indata[6], indata[7],
                            indata[8], indata[9], indata[10]) : "?";
                        ScaleMain_Par.ScaleType = (l > 8) ? String.Format("{0:X2}{1:X2}{2:X2}", indata[11], indata[12], indata[13]) : "?";
                        ScaleMain_Par.ProductionDate = (l > 11) ? String.Format("{0:X2}.{1:X2}.20{2:X2}", indata[14], indata[15],
                            indata[16]) : "?";
                        ScaleMain_Par.CalibrationCode = (l > 15) ? indata[17] + (indata[18] << 8) + (indata[19] << 16) + (indata[20] << 24) : 0;
                        ScaleMain_Par.Latitude = (l > 16) ? indata[21] : 0;
                        // MACs are stored with their bytes reversed, colon-separated in lower
                        // case, so bytes 22 to 27 holding 01 to 06 give 06:05:04:03:02:01.
                        ETH_Par.Ethernet_MAC = (l > 22) ? String.Format("{0:x2}:{1:x2}:{2:x2}:{3:x2}:{4:x2}:{5:x2}", indata[27], indata[26],
                            indata[25], indata[24], indata[23], indata[22]) : "?";
                        WiFi_Par.WiFi_MAC = (l > 28) ? String.Format("{0:x2}:{1:x2}:{2:x2}:{3:x2}:{4:x2}:{5:x2}", indata[33], indata[32],
                            indata[31], indata[30], indata[29], indata[28]) : "?";
                        // Для версий старше 2 здесь будут еще и адреса
                        if (mConnection.P100Version > 2)
                        {
                            // With a version above 2 the Ethernet and WiFi addresses at 34 to 41
                            // come first and the name starts at 42; otherwise the name starts at
                            // 34. The version is whatever the last info reply set.
                            ETH_Par.Ethernet_CUR_IP = (l > 32) ? String.Format("{3}.{2}.{1}.{0}", indata[34], indata[35],
                            indata[36], indata[37]) : "?";

                            WiFi_Par.WiFi_CUR_IP = (l > 36) ? String.Format("{3}.{2}.{1}.{0}", indata[38], indata[39],
                            indata[40], indata[41]) : "?";

                            if (l >= 37)
                            {
                                // The text runs from its start offset to the last data byte (l -
                                // 37 bytes from 42 end at index l + 4); only its first line, CR
                                // trimmed, is kept as FullName.
                                ips = Encoding.GetEncoding("windows-1251").GetString(indata, 42, l - 37).Split(new char[] { '\n' });
                                ScaleMain_Par.FullName = ips[0].Trim(new char[] { '\r' });
                            }
                            else ScaleMain_Par.FullName = "?";
                        }
                        else
                        {                            
                            if (l >= 29)
                            {
                                ips = Encoding.GetEncoding("windows-1251").GetString(indata, 34, l - 29).Split(new char[] { '\n' });
                                ScaleMain_Par.FullName = ips[0].Trim(new char[] { '\r' });
                            }
                            else ScaleMain_Par.FullName = "?";
                        }
                        ErrorCode = 0;
                    }
                    break;
                // Ответ на TCP_GET_WEIGHT
                case CMD_TCP_ACK_WEIGHT:
                    {
                        // Needs 12 bytes, up to the stability byte at index 11.
                        if (Length <= 11) return 10;
                        // The weight is a little-endian 32-bit value cast to int, so 0xFFFFFFFF
                        // reads as -1.
                        ww = (uint)indata[6] + ((uint)indata[7] << 8) + ((uint)indata[8] << 16) + ((uint)indata[9] << 24);
                        Weight_Par.Weight = (int)ww;
                        Weight_Par.Division = indata[10];
                        Weight_Par.Stable = indata[11];
                        Weight_Par.Unit = Units.Kilogramm;
                        ErrorCode = 0;
                    }
                    break;
                // Ответ на CMD_GET_SYRIFEN
                case CMD_ACK_SYRIFEN:
                    {
                        if (Length <= 13) return 10;
                        ww = (uint)indata[6] + ((uint)indata[7] << 8) + ((uint)indata[8] << 16) + ((uint)indata[9] << 24);
                        Weight_Par.Weight = (int)ww;
                        Weight_Par.Division = indata[10];
                        Weight_Par.Stable = indata[11];
                        // Флаг тары
                        Weight_Par.bTare = indata[12];   
                        // Флаг нуля
                        Weight_Par.bZero = indata[13];   
                        // Значение тары в единицах
                        if (l > 12)
                        {
                            // The tare reuses the weight's division byte.
                            ww = (uint)indata[14] + ((uint)indata[15] << 8) + ((uint)indata[16] << 16) + ((uint)indata[17] << 24);
                            Weight_Par.Tare = (int)ww;
                            Weight_Par.TareDivision = Weight_Par.Division;
                        }
                        ErrorCode = 0;
                        Weight_Par.Unit = Units.Kilogramm;
                    }
                    break;
                // Ответ на CMD_TCP_GET_TARE
                case CMD_TCP_ACK_TARE:
                    {
                        if (Length <= 10) return 10;
                        ww = (uint)indata[6] + ((uint)indata[7] << 8) + ((uint)indata[8] << 16) + ((uint)indata[9] << 24);
                        Weight_Par.Tare = (int)ww;
                        Weight_Par.TareDivision = indata[10];
                        ErrorCode = 0;
                    }
                    break;
                // Ответ на CMD_TCP_GET_STATE состояние дисплея
                case CMD_ACK_GET_STATE:
                    {
                        if (Length <= 9) return 10;
                        // Needs 10 bytes so that byte 9 exists.
                        ScaleStatus.Keys = indata[6];
                        ScaleStatus.Leds = indata[7];

                        // Bytes 8 and 9 are handed to the WiFi and Ethernet objects' SetStatus
                        // methods.
                        WiFi_Par.SetStatus(indata[8]);
                        ETH_Par.SetStatus(indata[9]);
                        ErrorCode = 0;
                    }
                    break;
                // Ответ на ETH настройки
                case CMD_ACK_GET_ETHERNET:
                    {
                        if (Length <= 19) return 10;
                        ETH_Par.Ethernet_IP = String.Format("{3}.{2}.{1}.{0}", indata[6], indata[7], indata[8], indata[9]);
                        ETH_Par.Ethernet_Mask = String.Format("{3}.{2}.{1}.{0}", indata[10], indata[11], indata[12], indata[13]);
                        ETH_Par.Ethernet_Gate = String.Format("{3}.{2}.{1}.{0}", indata[14], indata[15], indata[16], indata[17]);
                        ETH_Par.Ethernet_Port = indata[18] + (indata[19] << 8);
                        ETH_Par.Ethernet_IsUse = true;
                        ErrorCode = 0;
                    }
                    break;
                // Ответ на CMD_GET_NAME название веса
                case CMD_ACK_NAME:
                    {
                        if (l < 4) return 10;
                        ScaleMain_Par.SerialID = (indata[9] << 24) + (indata[8] << 16) + (indata[7] << 8) + indata[6];
                        // The name is the first line of the text after the 4-byte ID, CR trimmed.
                        ips = Encoding.GetEncoding("windows-1251").GetString(indata, 10, l - 4).Split(new char[] { '\n' });
                        ScaleMain_Par.Name = ips[0].Trim(new char[] { '\r' });
                        ErrorCode = 0;
                    }
                    break;
                // Ответ на CMD_GET_WIFI ВИФИ настройки
                case CMD_ACK_WIFI_IP:
                    {
                        // Needs 24 bytes so the port's high byte at index 23 exists.
                        if (Length <= 23) return 10;
                        WiFi_Par.WiFi_IP = String.Format("{3}.{2}.{1}.{0}", indata[6], indata[7], indata[8], indata[9]);
                        WiFi_Par.WiFi_Mask = String.Format("{3}.{2}.{1}.{0}", indata[10], indata[11], indata[12], indata[13]);
                        WiFi_Par.WiFi_Gate = String.Format("{3}.{2}.{1}.{0}", indata[14], indata[15], indata[16], indata[17]);
                        WiFi_Par.WiFi_AP_IP = String.Format("{3}.{2}.{1}.{0}", indata[18], indata[19], indata[20], indata[21]);
                        WiFi_Par.WiFi_Port = indata[22] + (indata[23] << 8);
                        WiFi_Par.WiFi_IsUse = true;
                        ErrorCode = 0;
                    }
                    break;
                // Ответ на CMD_GET_WIFI_SSID подключения
                case CMD_ACK_WIFI_SSID:
                    {
                        if (l < 2) return 10;
                        WiFi_Par.WiFi_Port = indata[6] + (indata[7] << 8);
                        // SSID and password are taken only when the text splits into more than two
                        // pieces, as when both lines end in LF: net CR LF pass CR LF gives net,
                        // pass and an empty tail. This case leaves ErrorCode unchanged.
                        ips = Encoding.GetEncoding("windows-1251").GetString(indata, 8, l - 2).Split(new char[] { '\n' });
                        if (ips.Length > 2)
                        {
                            WiFi_Par.WiFi_SSID = ips[0].Trim(new char[] { '\r' });
                            WiFi_Par.WiFi_PWD = ips[1].Trim(new char[] { '\r' });
                            WiFi_Par.WiFi_IsUse = true;
                        }
                    }
                    break;
                // Ответ ACK на CMD_TCP_GET_SERIAL
                case CMD_TCP_ACK_SERIAL:
                    {
                        if (Length <= 9) return 10;
                        ScaleMain_Par.SerialID = (indata[9] << 24) + (indata[8] << 16) + (indata[7] << 8) + indata[6];
                        // Marks the interface as unknown; ErrorCode is left unchanged.
                        mConnection.ActiveInterface = -1;
                    }
                    break;
                // Ответ ACK на адреса подключенных весов
                case CMD_ACK_SCALE_IDS:
                    {
                        // Each record is 8 bytes, 3 of ID then 5 of serial, both printed as hex: l
                        // = 17 gives 2 records, and a partial record at the end is ignored.
                        int cnt = (l - 1) / 8;  // 3 байта ID, 5 байт серийный
                        Scale_IDs.Clear();
                        for (int j = 0; j < cnt; j++)
                        {
                            Dev_info di = new Dev_info();                                            
                            di.SN = String.Format("{0:X2}{1:X2}{2:X2}{3:X2}{4:X2}", indata[9 + j * 8], indata[10 + j * 8],
                                indata[11 + j * 8], indata[12 + j * 8], indata[13 + j * 8]);
                            di.IDN = String.Format("{0:X2}{1:X2}{2:X2}", indata[6 + j * 8], indata[7 + j * 8], indata[8 + j * 8]);
                            Scale_IDs.Add(di);
                        }
                        ErrorCode = 0;
                    }
                    break;
                // Ответ на CMD_GET_BASE метрологические  
                case CMD_ACK_BASE_PARAM:
                    {
                        // The text is split into lines assigned in order to Max, Min, e, T, Fix,
                        // Code, PO_Ver and PO_KS; fields beyond the lines received keep their
                        // values and extra lines are ignored.
                        ips = Encoding.GetEncoding("windows-1251").GetString(indata, 6, l - 1).Split(new char[] { '\n' });
                        for (i = 0; i < Math.Min(ips.Length, 8); i++)
                        {
                            switch (i)
                            {
                                case 0: Metrologic_Par.M_Max = ips[i].Trim(new char[] { '\r' }); break;
                                case 1: Metrologic_Par.M_Min = ips[i].Trim(new char[] { '\r' }); break;
                                case 2: Metrologic_Par.M_e = ips[i].Trim(new char[] { '\r' }); break;
                                case 3: Metrologic_Par.M_T = ips[i].Trim(new char[] { '\r' }); break;
                                case 4: Metrologic_Par.M_Fix = ips[i].Trim(new char[] { '\r' }); break;
                                case 5: Metrologic_Par.M_Code = ips[i].Trim(new char[] { '\r' }); break;
                                case 6: Metrologic_Par.M_PO_Ver = ips[i].Trim(new char[] { '\r' }); break;
                                case 7: Metrologic_Par.M_PO_KS = ips[i].Trim(new char[] { '\r' }); break;
                            }
                        }
                        ErrorCode = 0;
                    }
                    break;
                case CMD_ACK_LEVEL:
                    {
                        Level_4D = (indata[7] << 8) + indata[6];
                        ErrorCode = 0;
                    }
                    break;
                // Ответ на установку тары
                case CMD_TCP_ACK_SET_TARE:
                    {
                        ErrorCode = 0;
                    }
                    break;
                // Отказ в установке тары
                case CMD_TCP_NACK_TARE:
                    {
                        // Gives 121, above 100, so a refused tare ends any wait at once as a
                        // device error.
                        ErrorCode = 100 + CMD_TCP_NACK_TARE;
                    }
                    break;
                default:
                    // An unknown reply code gives 71, which is not above 100 and so does not end a
                    // wait early.
                    ErrorCode = 71;
                    break;
            }
            // Cases that never assign ErrorCode return the value it already held.
            return ErrorCode;
        }
    }
}
