// Stand-in for the Google Mobile Ads SDK's event arguments GoogleMobileAds.Api.Reward and CustomNativeEventArgs.
using System;

namespace GoogleMobileAds.Api
{
    public class Reward : EventArgs
    {
        public string Type { get; set; }

        public double Amount { get; set; }
    }

    public class CustomNativeEventArgs : EventArgs
    {
    }
}
