// Stand-in for the Google Mobile Ads SDK's GoogleMobileAds.Api.BannerView: the network answers no fill, nothing is shown.
using System;

namespace GoogleMobileAds.Api
{
    public class BannerView
    {
        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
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

        public void Show()
        {
        }

        public void Hide()
        {
        }

        public void Destroy()
        {
        }

        // No ad was ever loaded, so no mediation adapter served one.
        public string MediationAdapterClassName()
        {
            return null;
        }
    }
}
