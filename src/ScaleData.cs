/*
 * Holds what the device search learned about one endpoint: connection text, identifier, serial
 * number, interface code and protocol flags.
 */
using System;
using System.IO.Ports;
using System.Net.Sockets;

#region class ScaleData
public class ScaleData
{
    public String Connection = "";
    public String IDN = "";
    public String SN = "";
    public int Interrface = -1;
    public bool Is57600 = true;

    public bool IsP100;
    public bool IsScale = false;
    public int Protokol100_Version = 0;
}
#endregion class ScaleData
