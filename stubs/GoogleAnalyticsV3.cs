// Stand-in for Google Analytics: each hit is printed as one line.
using System;
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
    public void StartSession() { Console.WriteLine("analytics: session started"); }
    public void StopSession() { Console.WriteLine("analytics: session stopped"); }
    public void LogScreen(string name) { Console.WriteLine("analytics: screen " + name); }
}
