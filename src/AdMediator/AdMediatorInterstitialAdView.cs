/*
 * Full-screen view for an interstitial ad. Show loads the prefab once, makes a new view on each
 * call, links the view and the ad both ways, and fires the opening event. Close and Clicked
 * forward to the ad.
 */
using UnityEngine;
using GoogleMobileAds.Api;
using UnityEngine.UI;

namespace AdMediator
{
	public class AdMediatorInterstitialAdView : MonoBehaviour
	{
		private static AdMediatorInterstitialAdView adPrefab;

		public Image AdImage;

		private AdMediatorInterstitialAd mAd;
		public AdMediatorInterstitialAd Ad
		{
			get => mAd;
			private set
			{
				mAd = value;
				// The image takes the sprite the ad holds at the moment Show assigns it.
				AdImage.sprite = mAd.GetSprite();
			}
		}
		public static void Show(AdMediatorInterstitialAd ad)
		{
			if(adPrefab == null)
			{
				adPrefab = Resources.Load<AdMediatorInterstitialAdView>("AdMediatorInterstitialAdView");
			}

			ad.AdView = Instantiate(adPrefab);
			ad.AdView.Ad = ad;
			ad.FireOnAdOpening();
		}

		protected void Start()
		{
			DontDestroyOnLoad(gameObject);
		}

		public void Close()
		{
			if (Ad != null) Ad.FireOnAdClosed();
		
			Destroy();
		}

		public void Destroy()
		{
			Destroy(gameObject);
		}
		
		public void Clicked()
		{
			if(Ad != null) Ad.FireOnAdClicked();
		}

	}
}
