/*
 * Stand-in for the MarcTron MtAdmob plug-in, an ad service: the banner view and the interstitial
 * calls that the pages make. It serves no ad, so an interstitial never loads.
 */
using System;
using Xamarin.Forms;

namespace MarcTron.Plugin.Controls
{
    public class MTAdView : View
    {
        public string AdsId { get; set; }
    }
}

namespace MarcTron.Plugin
{
    public static class CrossMTAdmob
    {
        public static MTAdmob Current { get; } = new MTAdmob();
    }

    public class MTAdmob
    {
        public event EventHandler OnInterstitialLoaded;

        public void LoadInterstitial(string adUnitId)
        {
        }

        public void ShowInterstitial()
        {
        }
    }
}
