// Part of the Google Mobile Ads stand-in (not an SDK type): every ad request is answered with no fill.
using System;

namespace GoogleMobileAds.Api
{
    internal static class NoFill
    {
        public const string Message = "No fill";

        // Raises the ad's OnAdFailedToLoad at once, as the network's answer to a request.
        public static void Answer(object ad, EventHandler<AdFailedToLoadEventArgs> failed)
        {
            if (failed != null)
            {
                failed(ad, new AdFailedToLoadEventArgs() { Message = Message });
            }
        }
    }
}
