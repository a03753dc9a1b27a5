// Stand-in for the Google Mobile Ads SDK's GoogleMobileAds.Api.RewardBasedVideoAd: one shared instance, the
// network answers no fill, so no video plays and no reward is given.
using System;

namespace GoogleMobileAds.Api
{
    public class RewardBasedVideoAd
    {
        private static readonly RewardBasedVideoAd instance = new RewardBasedVideoAd();

        private RewardBasedVideoAd()
        {
        }

        public static RewardBasedVideoAd Instance
        {
            get { return instance; }
        }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public void LoadAd(AdRequest request, string adUnitId)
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

        // No ad was ever loaded, so no mediation adapter served one.
        public string MediationAdapterClassName()
        {
            return null;
        }
    }
}
