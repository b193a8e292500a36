/*
 * Plain data for one weight reading: numeric and text weight, status flags, tare text, name,
 * battery, protocol version and error, with "888888" as starting weight and tare text.
 */
using System;
using System.IO.Ports;
using System.Net.Sockets;

#region class WData
public class WData
{
    public double dWeigth = 0;
    public string Weigth = "888888";
    public bool isStable = false;
    public bool isTare = false;
    public bool isTareValueEnable = false;
    public bool isKg = true;
    public bool isZero = false;
    public String Tare="888888";
    public string Name = "";
    public int Bat = 0;
    public bool isLCD = false;
    public int P100Version=0;
    public int Error=0;
}
#endregion class WData
