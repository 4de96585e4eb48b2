// Stand-in for the ad network: no ad is fetched, the interstitial is only reported.
using System;
using UnityEngine;

public class FBAudience : MonoBehaviour
{
    public void InterstitialLoadShow() { Console.WriteLine("ad: interstitial shown"); }
}
