/*
 * Finds devices reachable over IPv4 TCP or over serial ports and returns one ScaleData per
 * endpoint that accepted a connection or opened. GetScales clears the shared lists and blocks in
 * GetListIP, which starts background threads. A ping sweep and a UDP broadcast both lead to an
 * asynchronous TCP connect on IPPort, and each serial port gets its own probe thread. Over TCP,
 * ConnectCallback, Send_Callback and Receive_Callback chain the commands A0, 90 and 00, and each
 * reply is decoded into the endpoint's TCPp. Entries land in ip_datalist, which is shared between
 * threads like both log lists and is locked on each use.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net.Sockets;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using System.IO.Ports;
using ScalesSyrifen;

#region class ScaleSearchList
/// <summary>
/// Класс для поиска весов в сетевом окружении и на последовательных портах.
/// </summary>
internal class ScaleSearchList
{
    /// <summary>
    /// Hold the sweep threads started by GetListIP; they are background threads and nothing joins
    /// them.
    /// </summary>
    Thread ThreadProcessIP;
    Thread ThreadProcessUDP;
    /// <summary>
    /// Reassigned for each local address in StartListUDP; receive callbacks get their client
    /// through UdpState instead of reading this field.
    /// </summary>
    UdpClient udp;
    #region class UdpState
    /// <summary>
    /// Async state for BeginReceive, so that UdpReceiveCallback ends the receive on the same client
    /// that started it.
    /// </summary>
    public class UdpState
    {
        public IPEndPoint e;
        public UdpClient u;
    }
    #endregion class UdpState
    #region class IPp
    /// <summary>
    /// Ping user state: the target address and the local address whose first three octets produced
    /// it, so pingSender_Complete can skip this host's own address.
    /// </summary>
    class IPp
    {
        public IPAddress ip = IPAddress.None;
        public IPAddress cur_ip = IPAddress.None;

        public IPp(IPAddress _ip, IPAddress _cur_ip, int _id)
        {
            ip = _ip;
            cur_ip = _cur_ip;
        }
    }
    #endregion class IPp

    #region class TCPp
    /// <summary>
    /// Per-endpoint probe state shared by the TCP and serial paths; LastCommand is the step of the
    /// A0, 90, 00 sequence just sent and LastAnsver the reply code decoded last.
    /// </summary>
    class TCPp
    {
        public IPAddress ip;
        public int port;
        public TcpClient tcp;
        public byte[] buff;
        public String ComPort = "";
        public int LastCommand = -1;
        public int LastAnsver = -1;
        public ScaleData mScaleData;

        public TCPp(IPAddress _ip, int _port, TcpClient _tcp)
        {
            ip = _ip;
            tcp = _tcp;
            
            port = _port;
            // Fifty bytes covers the longest read of 34 bytes and the highest decoded index, 22.
            buff = new byte[50];
            LastCommand = -1;
            mScaleData = new ScaleData();
            ComPort = "";
        }

        /// <summary>
        /// The serial constructor leaves ip and tcp null and port 0, so any access to tcp on these
        /// entries throws NullReferenceException.
        /// </summary>
        public TCPp(String _port)
        {
            ComPort = _port;
            buff = new byte[50];
            LastCommand = -1;
            mScaleData = new ScaleData();
        }
    }
    #endregion class TCPp

    /// <summary>
    /// log_str records protocol steps and errors, and logIP_str records discovery steps. Both are
    /// appended from pool and sweep threads under a lock on the list itself, and only log_str is
    /// cleared by GetScales.
    /// </summary>
    public List<String> log_str = new List<string>();
    public List<String> logIP_str = new List<string>();

    public void StoreLog()
    {
    }

    /// <summary>
    /// Every TCP endpoint that connected and every serial port that opened, added before any reply
    /// arrives; endpoints that never answered are therefore returned too, and IsScale shows whether
    /// a reply set it.
    /// </summary>
    List<TCPp> ip_datalist = new List<TCPp>();
    /// <summary>
    /// Target port for both the TCP connects and the UDP broadcast; GetScales sets it before any
    /// thread starts.
    /// </summary>
    int IPPort = 5001;

    #region internal List<ScaleData> GetScales()
    List<ScaleData> mListScale = new List<ScaleData>();
    #endregion internal List<ScaleData> GetScales()

    /// <summary>
    /// The three request frames differ only in bytes 5 and 6, which both hold the command code A0,
    /// 00 or 90.
    /// </summary>
    byte[] commandA0 = new byte[] { 0xF8, 0x55, 0xCE, 0x01, 0x00, 0xA0, 0xA0, 0x00 };
    byte[] command00 = new byte[] { 0xF8, 0x55, 0xCE, 0x01, 0x00, 0x00, 0x00, 0x00 };
    byte[] command90 = new byte[] { 0xF8, 0x55, 0xCE, 0x01, 0x00, 0x90, 0x90, 0x00 };

    #region private bool DecodeIP(TCPp _scale)
    /// <summary>
    /// Reads the reply code at byte 5 of buff and stores it in LastAnsver even when it is not
    /// recognized. For code 1, IDN is the hex of bytes 8 to 10, so 0x01, 0x2A, 0xFF gives "012AFF".
    /// SN is bytes 11 to 14 little-endian, so 0x39, 0x30, 0, 0 gives 12345, and a byte 14 of 0x80
    /// or more wraps negative under default unchecked arithmetic. Code 0x50 takes SN from bytes 6
    /// to 9 and sets interface 2. Codes 0x10 and 0x14 mark a scale at "ip:port". Any other code
    /// returns false.
    /// </summary>
    private bool DecodeIP(TCPp _scale)
    {
        int SerialNum = 0;
        _scale.LastAnsver = _scale.buff[5];
        switch (_scale.buff[5])
        {
            case 1:
                _scale.mScaleData.IDN = string.Format("{0:X2}{1:X2}{2:X2}", _scale.buff[8], _scale.buff[9], _scale.buff[10]);
                SerialNum = _scale.buff[11] + _scale.buff[12] * 256 + _scale.buff[13] * 65536 + _scale.buff[14] * 16777216;
                _scale.mScaleData.SN = SerialNum.ToString();
                _scale.mScaleData.IsP100 = _scale.buff[15] != 0;
                _scale.mScaleData.Interrface = _scale.buff[22];
                _scale.mScaleData.Protokol100_Version = _scale.buff[15];
                return true;
            case 0x50:
                SerialNum = _scale.buff[6] + _scale.buff[7] * 256 + _scale.buff[8] * 65536 + _scale.buff[9] * 16777216;
                _scale.mScaleData.SN = SerialNum.ToString();
                _scale.mScaleData.Interrface = 2;
                return true;
            case 0x10:
            case 0x14:
                _scale.mScaleData.IsScale = true;
                _scale.mScaleData.Connection = String.Format("{0}:{1}", _scale.ip, _scale.port);
                return true;
        }
        return false;
    }
    #endregion private bool DecodeIP(TCPp _scale)

    #region private bool DecodeCOM(TCPp _scale)
    /// <summary>
    /// Serial counterpart of DecodeIP with the same byte layout. Here code 1 also sets Connection
    /// to the port name and IsScale, code 0x28 is accepted as a scale, and code 0x50 sets interface
    /// 0. Every outcome is logged, including a rejection.
    /// </summary>
    private bool DecodeCOM(TCPp _scale)
    {
        int SerialNum = 0;
        _scale.LastAnsver = _scale.buff[5];
        switch (_scale.buff[5])
        {
            case 1:
                lock (log_str) log_str.Add(String.Format("{0},Receive 01", _scale.ComPort));
                _scale.mScaleData.IDN = string.Format("{0:X2}{1:X2}{2:X2}", _scale.buff[8], _scale.buff[9], _scale.buff[10]);
                SerialNum = _scale.buff[11] + _scale.buff[12] * 256 + _scale.buff[13] * 65536 + _scale.buff[14] * 16777216;
                _scale.mScaleData.SN = SerialNum.ToString();
                _scale.mScaleData.IsP100 = _scale.buff[15] != 0;
                _scale.mScaleData.Interrface = _scale.buff[22];
                _scale.mScaleData.Protokol100_Version = _scale.buff[15];
                _scale.mScaleData.Connection = _scale.ComPort;
                _scale.mScaleData.IsScale = true;
                return true;
            case 0x50:
                lock (log_str) log_str.Add(String.Format("{0},Receive 50", _scale.ComPort));
                SerialNum = _scale.buff[6] + _scale.buff[7] * 256 + _scale.buff[8] * 65536 + _scale.buff[9] * 16777216;
                _scale.mScaleData.SN = SerialNum.ToString();
                _scale.mScaleData.Interrface = 0;
                return true;
            case 0x10:
            case 0x14:
            case 0x28:
                lock (log_str) log_str.Add(String.Format("{0},Receive {1}", _scale.ComPort, _scale.buff[5]));
                _scale.mScaleData.IsScale = true;
                _scale.mScaleData.Connection = _scale.ComPort;
                return true;
            default:
                lock (log_str) log_str.Add(String.Format("Err {0},Receive {1}", _scale.ComPort, _scale.buff[5]));
                return false;
        }
    }
    #endregion private bool DecodeCOM(TCPp _scale)
    #region private void pingSender_Complete(object sender, PingCompletedEventArgs e)
    /// <summary>
    /// Runs on each ping completion, and disposes the Ping first because every address uses its own
    /// instance. Only a successful reply from an address other than the local one opens an
    /// asynchronous TCP connect, which continues in ConnectCallback.
    /// </summary>
    private void pingSender_Complete(object sender, PingCompletedEventArgs e)
    {
        ((Ping)sender).Dispose();
        if (e.Cancelled)
        {
            return;
        }

        // Mono reports a ping that could not be sent with no error and no reply.
        if (e.Error != null || e.Reply == null)
        {
            return;
        }

        TcpClient mySocket;
        PingReply reply = e.Reply;
        IPAddress ip = ((IPp)e.UserState).ip;
        IPAddress cur_ip = ((IPp)e.UserState).cur_ip;
        if ((reply.Status == System.Net.NetworkInformation.IPStatus.Success) && !cur_ip.Equals(ip))
        {
            mySocket = new TcpClient(AddressFamily.InterNetwork);
            mySocket.ReceiveTimeout = 1000;

            TCPp t1 = new TCPp(ip, IPPort, mySocket);
            mySocket.BeginConnect(ip, IPPort, ConnectCallback, t1);
            string s_str = String.Format("Send Connect: {0},{1},{2},{3}", ip.ToString(), cur_ip.ToString(), reply.Address.ToString(), reply.Status.ToString());
            lock (logIP_str) logIP_str.Add(s_str);
        }
    }
    #endregion private void pingSender_Complete(object sender, PingCompletedEventArgs e)


    #region public void UdpReceiveCallback(IAsyncResult ar)
    /// <summary>
    /// Each datagram on the broadcast client triggers a TCP connect to its sender at IPPort. There
    /// is no check against addresses already contacted, so a host found by both ping and UDP gets
    /// two connections and two entries.
    /// </summary>
    public void UdpReceiveCallback(IAsyncResult ar)
    {
        TcpClient mySocket;
        UdpClient u = ((UdpState)(ar.AsyncState)).u;
        IPEndPoint e = ((UdpState)(ar.AsyncState)).e;
        
        try
        {
            // EndReceive replaces e with the sender's endpoint. It throws for receives still
            // pending when StartListUDP closes the client, and those simply return.
            u.EndReceive(ar, ref e);
        }
        catch
        {
            return;
        }

        mySocket = new TcpClient(AddressFamily.InterNetwork);
        lock (logIP_str) logIP_str.Add("Find UDP IP " + e.Address.ToString() + " Send Connewct");
        mySocket.ReceiveTimeout = 1000;

        TCPp t1 = new TCPp(e.Address, IPPort, mySocket);
        mySocket.BeginConnect(e.Address, IPPort, ConnectCallback, t1);
       
    }
    #endregion public void UdpReceiveCallback(IAsyncResult ar)

    #region private void Receive_Callback(IAsyncResult ar)
    /// <summary>
    /// Handles each TCP read: it decodes the reply, then advances by the command that was answered,
    /// with A0 leading to 90 and 90 to 00. After the 00 reply it only logs, leaving the socket for
    /// GetListIP to close. A read of zero bytes, or any exception, ends the chain for that
    /// endpoint.
    /// </summary>
    private void Receive_Callback(IAsyncResult ar)
    {
        lock (log_str) log_str.Add("R");
        try
        {
            
            TCPp t1 = (TCPp)ar.AsyncState;
            if (t1 != null)
            {
                if (t1.tcp.Connected)
                {

                    int vall = t1.tcp.GetStream().EndRead(ar);
                    if (vall > 0)
                    {
                        lock (log_str) log_str.Add(String.Format("{0},{1}",t1.ip.ToString(),"Begin Decode"));
                        if (DecodeIP(t1))
                        {
                            lock (log_str) log_str.Add(String.Format("{0},{1},Command=0x{2:x},Ansver=0x{3:x}", t1.ip.ToString(), "Decode ok", t1.LastCommand,t1.LastAnsver));
                        }
                        
                        #region protokol 100
                        // The next step is chosen only by LastCommand and is sent whether or not
                        // decoding succeeded.
                        switch (t1.LastCommand)
                        {
                            case 0:
                                lock (log_str) log_str.Add(String.Format("{0},{1}", t1.ip.ToString(), "Dicsonnect"));
                                break;
                            case 0x90:
                                t1.LastCommand = 0;
                                lock (log_str) log_str.Add(String.Format("{0},{1}", t1.ip.ToString(), "BeginSend 0x00"));
                                t1.tcp.GetStream().BeginWrite(command00, 0, command00.Length, Send_Callback, t1);
                                break;
                            case 0xA0:
                                t1.LastCommand = 0x90;
                                lock (log_str) log_str.Add(String.Format("{0},{1}", t1.ip.ToString(), "BeginSend 0x90"));
                                t1.tcp.GetStream().BeginWrite(command90, 0, command90.Length, Send_Callback, t1);
                                break;
                        }
                        #endregion protokol 100
                    }
                }
                else
                {
                    lock (log_str) log_str.Add(String.Format("{0},{1}", t1.ip.ToString(), "Dicsonnect no read error"));
                }
            }
            else
            {
                lock (log_str) log_str.Add("Error = 3");
            }
        }
        catch (Exception)
        {
            lock (log_str) log_str.Add("Error = 2");
        }
    }
    #endregion private void Receive_Callback(IAsyncResult ar)

    #region private void Send_Callback(IAsyncResult ar)

    /// <summary>
    /// Completes a write and starts the matching read: 14 bytes after A0, 12 after 90, and 34 after
    /// 00 or anything else. The read may finish with fewer bytes, and Receive_Callback works with
    /// whatever arrived.
    /// </summary>
    private void Send_Callback(IAsyncResult ar)
    {
        try
        {

            TCPp t1 = (TCPp)ar.AsyncState;
            if (t1 != null)
            {
                t1.tcp.GetStream().EndWrite(ar);

                int Cnt = 34;
                switch (t1.LastCommand)
                {
                    case 0x90:
                        Cnt = 12;
                        break;
                    case 0xa0:
                        Cnt = 14;
                        break;
                }
                lock (log_str) log_str.Add(String.Format("{0},{1},Command=0x{2:x},ReadLen={3}", t1.ip.ToString(), "BeginReceave", t1.LastCommand,Cnt));
                t1.tcp.GetStream().ReadTimeout = 500;
                t1.tcp.GetStream().BeginRead(t1.buff, 0, Cnt, Receive_Callback, t1);
            }
        }
        catch (Exception)
        {
            lock (log_str) log_str.Add("Error = 4");
        }
    }

    #endregion private void Send_Callback(IAsyncResult ar)

    #region private void ConnectCallback(IAsyncResult ar)
    /// <summary>
    /// Starts the sequence for a new TCP connection, judging success by tcp.Connected without
    /// calling EndConnect. The endpoint enters ip_datalist before A0 is sent, so it is returned
    /// even if it never replies. A failed connect just closes the client.
    /// </summary>
    private void ConnectCallback(IAsyncResult ar)
    {
        try
        {
            TCPp t1 = (TCPp)ar.AsyncState;
            if (t1 != null)
            {
                if (t1.tcp.Connected)
                {
                    t1.tcp.NoDelay = false;
                    t1.LastCommand = 0xa0;
                    t1.tcp.GetStream().ReadTimeout = 100;
                    lock (ip_datalist)
                    {
                        ip_datalist.Add(t1);
                    }
                    lock (log_str) log_str.Add(String.Format("{0},{1}", t1.ip.ToString(), "Connect, BeginSend 0xa0"));
                    t1.tcp.GetStream().BeginWrite(commandA0, 0, commandA0.Length, Send_Callback, t1);
                    lock (logIP_str) logIP_str.Add("Connect  OK: " + t1.ip.ToString());
                }
                else
                {
                    t1.tcp.Close();
                }
            }
        }
        catch (Exception)
        {
            lock (log_str) log_str.Add("Error = 5");
        }
    }
    #endregion private void ConnectCallback(IAsyncResult ar)

    #region public List<ScaleData> GetScales(int port, bool IsIP, bool IsCOM, bool IsAdapter)
    /// <summary>
    /// Returns an empty list without starting anything unless IP or COM is requested. Otherwise it
    /// clears ip_datalist and log_str, sets IPPort and blocks in GetListIP for 3 to 18 seconds. It
    /// then copies each entry's ScaleData reference under the lock.
    /// </summary>
    public List<ScaleData> GetScales(int port, bool IsIP, bool IsCOM, bool IsAdapter)
    {
        List<ScaleData> sl = new List<ScaleData>();

        if (!IsCOM && !IsIP)
        {
            return sl;
        }

        ip_datalist.Clear();
        log_str.Clear();
        IPPort = port;
      
        GetListIP(IsIP, IsCOM, IsAdapter);
            
        lock (ip_datalist)
        {
            for (int i = 0; i < ip_datalist.Count; i++)
            {
                sl.Add(ip_datalist[i].mScaleData);
            }
        }


        return sl;
    }
    #endregion public List<ScaleData> GetScales(int port, bool IsIP, bool IsCOM, bool IsAdapter)

    #region public List<ScaleData> GetScales()
    /// <summary>
    /// Both searches, on port 5001.
    /// </summary>
    public List<ScaleData> GetScales()
    {
        return GetScales(5001,true,true,false);
    }
    #endregion public List<ScaleData> GetScales()

    #region public List<ScaleData> GetScales(int port)
    public List<ScaleData> GetScales(int port)
    {
        return GetScales(port, true,true,false);
    }
    #endregion public List<ScaleData> GetScales(int port)

    #region public List<ScaleData> GetScales(bool IsCom)
    /// <summary>
    /// True searches only serial ports and false only the network, both on port 5001.
    /// </summary>
    public List<ScaleData> GetScales(bool IsCom)
    {
        return GetScales(5001, !IsCom, IsCom, false);
    }
    #endregion public List<ScaleData> GetScales(bool IsCom)

    #region private void GetListIP(bool IsIP, bool IsCOM, bool isAdapter)
    /// <summary>
    /// Starts the searches, then waits 2 seconds followed by one-second checks until every serial
    /// thread has ended, at most 16 checks. With no serial ports the first check passes, its sleep
    /// still runs, and the total is 3 seconds; the maximum is 18. Only serial threads are in tlist,
    /// so the network sweeps are never waited on themselves and get only whatever time this wait
    /// takes. Afterwards, when IP was searched, each TCP client is closed.
    /// </summary>
    private void GetListIP(bool IsIP, bool IsCOM, bool isAdapter)
    {
        List<Thread> tlist = new List<Thread>();
        #region IP
        if (IsIP)
            {
                ThreadProcessIP = new Thread(() => StartListIP());
                ThreadProcessIP.IsBackground = true;
                ThreadProcessIP.Start();
                #region UDP
                ThreadProcessUDP = new Thread(() => StartListUDP());
                
                ThreadProcessUDP.IsBackground = true;
                ThreadProcessUDP.Start();
                #endregion UDP
            }
        #endregion IP
        #region COM
            if (IsCOM)
            {
                string[] portEN = SerialPort.GetPortNames();
                for (int i = 0; i < portEN.Length; i++)
                {
                    // Declared inside the loop so each lambda captures its own variable rather
                    // than the shared index i.
                    String port = portEN[i];
                    Thread threadCom = new Thread(() => ProcessTestCom(port));
                    threadCom.IsBackground = true;
                    threadCom.Start();
                    tlist.Add(threadCom);
                }
            }
        #endregion COM
        System.Threading.Thread.Sleep(2000);
        int cnt = 0;
            do
            {
                bool complete = true;
                foreach (Thread thrl in tlist)
                {
                    if (thrl.IsAlive)
                        complete = false;
                }
                Thread.Sleep(1000);

                if (complete) break;
                cnt++;
            } while (cnt <= 15);
            if (IsIP)
            {
                lock (ip_datalist)
                {
                    for (int i = 0; i < ip_datalist.Count; i++)
                    {
                        // LocalEndPoint is read before closing. Every entry is closed, connected or
                        // not, and the empty catch keeps the loop going over the remaining entries.
                        try
                        {
                            // Serial entries have a null tcp, so for them this line throws and the
                            // catch moves to the next entry.
                            if (ip_datalist[i].tcp.Connected)
                            {
                                lock (log_str) log_str.Add(String.Format("{0},{1}", ip_datalist[i].tcp.Client.LocalEndPoint.ToString(), "Dicsonnect"));
                            }
                            ip_datalist[i].tcp.Close();
                        }
                        catch
                        {
                        }
                    }
                }
            }
    }
    #endregion private void GetListIP(bool IsIP, bool IsCOM, bool isAdapter)
    #region private bool TestCom(String comport)
    private bool TestCom(String comport)
    {
        return TestCom(comport, 57600, Parity.None);
    }
    #endregion private bool TestCom(String comport)
    #region private bool TestCom(String comport, int boude, Parity _par)
    /// <summary>
    /// Probes one port once: it opens the port, registers a TCPp whose Is57600 records the baud
    /// rate, writes the 00 frame, waits 200 ms and makes a single read of up to 34 bytes with 300
    /// ms timeouts. A failure to open, write, read in time or decode returns false. Once the port
    /// is open, it is closed on every return path.
    /// </summary>
    private bool TestCom(String comport, int boude,Parity _par)
    {
        SerialPort sp = new SerialPort(comport, boude, _par);
        try { sp.Open(); }
        catch
        {
            return false;
        }

        if (sp.IsOpen)
        {
            TCPp t1 = new TCPp(comport);
            sp.WriteTimeout = 300;
            sp.ReadTimeout = 300;

            byte[] localBuff;
            int Cnt = 0;
            localBuff = command00;
            t1.LastCommand = 0x00;
            Cnt = 34;
            // Registered before any reply, so a port that opens is listed even when it stays
            // silent.
            lock (ip_datalist)
            {
                t1.mScaleData.Is57600 = boude == 57600;
                ip_datalist.Add(t1);
                lock (log_str) log_str.Add(String.Format("{0}:{1},Send 00", comport, boude));
            }
            System.Threading.Thread.Sleep(100);
            #region 00
            try
            {
                sp.Write(localBuff, 0, localBuff.Length);
            }
            catch
            {
                sp.Close();
                return false;
            }
            System.Threading.Thread.Sleep(200);
            try
            {
                // A single Read can return fewer than 34 bytes, and DecodeCOM works on the buffer
                // as it is.
                sp.Read(t1.buff, 0, Cnt);
            }
            catch
            {
                sp.Close();
                return false;
            }
            if (!DecodeCOM(t1))
            {
                sp.Close();
                return false;
            }
            sp.Close();
            #endregion 00
            return true;
        }
        return false;
    }
    #endregion private bool TestCom(String comport, int boude, Parity _par)
    #region private void ProcessTestCom(String comport)
    /// <summary>
    /// Tries 57600 baud without parity, then 4800 with even parity if the first try fails. A port
    /// that opens but answers only at 4800 therefore leaves two entries: the first with Is57600
    /// true and IsScale false, the second from the slower try.
    /// </summary>
    private void ProcessTestCom(String comport)
    {
        if (!TestCom(comport))
        {
            TestCom(comport, 4800, Parity.Even);
        }
    }

    #endregion private void ProcessTestCom(String comport)
    #region private void StartListIP()
    private void StartListIP()
    {
        IPAddress[] lip;
        lip = Dns.GetHostEntry(Dns.GetHostName()).AddressList;

        List<IPAddress> ipl = new List<IPAddress>();
                
        for (int i = 0; i < lip.Length; i++)
        {
            if (lip[i].AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
            {
                if (lip[i].ToString() != "127.0.0.1")
                    ipl.Add(lip[i]);
            }
        }

        for (int i = 0; i < ipl.Count; i++)
        {
            byte[] ip_int = ipl[i].GetAddressBytes();
            for (int j = 1; j < 255; j++)
            {
                // A failure for one address is swallowed and the sweep goes on.
                try
                {
                    IPAddress cur_ip = IPAddress.Parse(string.Format("{0}.{1}.{2}.{3}", ip_int[0], ip_int[1], ip_int[2], j));
                    Ping pingSender = new Ping();
                    pingSender.PingCompleted += new PingCompletedEventHandler(pingSender_Complete);
                    byte[] buffer = Encoding.ASCII.GetBytes(".............................");
                    PingOptions options = new PingOptions(200, true);
                    IPp t1 = new IPp(cur_ip, ipl[i], i);
                    pingSender.SendAsync(cur_ip, 3000, buffer, options, t1);
                    lock (logIP_str) logIP_str.Add("Ping: " + cur_ip.ToString());
                }
                catch
                {
                }
            }
        }

    }
    #endregion private void StartListIP()

    #region  public int StartListUDP()
    public int StartListUDP()
    {
        int result = 0;

        IPAddress[] lip;
        lip = Dns.GetHostEntry(Dns.GetHostName()).AddressList;

        for (int w = 0; w < lip.Length; w++)
        {
            if (!lip[w].IsIPv6LinkLocal)
            {
                try
                {
                    udp = new UdpClient();
                    ScalesSyrifenLocal coder = new ScalesSyrifenLocal();

                    byte[] localData;
                    IPEndPoint endP = new IPEndPoint(IPAddress.Broadcast, IPPort);
                    coder.CodeData(0,out localData);
                    udp.Send(localData, localData.Length, endP);
                    UdpState UDPstate = new UdpState();
                    UDPstate.e = endP;
                    UDPstate.u = udp;
                    lock (logIP_str) logIP_str.Add("START UDP!!!!!");

                    for (result = 0; result < 100; result++)
                    {
                        udp.BeginReceive(UdpReceiveCallback, UDPstate);
                        Thread.Sleep(20);
                    }
                    udp.Close();
                }
                catch
                {
                    if (udp != null) udp.Close();
                }
            }
        }
        return 0;

    }
    #endregion  public int StartListUDP()
}
#endregion class ScaleSearchList
