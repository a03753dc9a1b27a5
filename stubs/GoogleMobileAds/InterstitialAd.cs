// Stand-in for the Google Mobile Ads SDK's GoogleMobileAds.Api.InterstitialAd: the network answers no fill.
using System;

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// LoadAd fails at once, inside the call; the SDK reports load results later, asynchronously.
    /// </summary>
    public class InterstitialAd
    {
        public InterstitialAd(string adUnitId)
        {
        }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public void LoadAd(AdRequest request)
        {
            NoFill.Answer(this, OnAdFailedToLoad);
        }

        public bool IsLoaded()
        {
            return false;
        }

        public void Show()
        {
        }

        public void Destroy()
        {
        }
    }
}
