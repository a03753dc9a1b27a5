/*
 * Event arguments carrying a single settable text message.
 */
using System;

namespace GoogleMobileAds.Api
{
    public class AdFailedToLoadEventArgs : EventArgs
    {
        /// <summary>
        /// Null until assigned, since no default is set.
        /// </summary>
        public string Message { get; set; }
    }
}
