// Stand-in for the Google Mobile Ads SDK's GoogleMobileAds.Api.MobileAds: accepts the calls, no ad network behind it.
namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId)
        {
        }

        public static void SetApplicationVolume(float volume)
        {
        }

        public static void SetApplicationMuted(bool muted)
        {
        }
    }
}
