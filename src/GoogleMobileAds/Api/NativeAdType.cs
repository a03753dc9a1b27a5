/*
 * Lists native ad types; only CustomTemplate, with value 0, exists.
 */
namespace GoogleMobileAds.Api
{
    public enum NativeAdType
    {
        CustomTemplate = 0
    }
}
