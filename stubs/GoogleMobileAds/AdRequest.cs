// Stand-in for the Google Mobile Ads SDK's GoogleMobileAds.Api.AdRequest and its Builder: keeps the test devices.
using System.Collections.Generic;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        private AdRequest(List<string> testDevices)
        {
            TestDevices = testDevices;
        }

        public List<string> TestDevices { get; private set; }

        public class Builder
        {
            private readonly List<string> testDevices = new List<string>();

            public Builder AddTestDevice(string deviceId)
            {
                testDevices.Add(deviceId);
                return this;
            }

            public AdRequest Build()
            {
                return new AdRequest(new List<string>(testDevices));
            }
        }
    }
}
