/*
 * Full-screen view for a rewarded ad. Show loads the prefab once and makes a new view tied to the
 * ad. The opening and started events fire from Start, not from Show. Close, Closed and Reward
 * forward to the ad; Close also destroys the view.
 */
using UnityEngine;
using GoogleMobileAds.Api;
using UnityEngine.UI;

namespace AdMediator
{
	public class AdMediatorRewardedAdView : MonoBehaviour
	{
		private static AdMediatorRewardedAdView adPrefab;

		public Image AdImage;

		private AdMediatorRewardedAd mAd;
		public AdMediatorRewardedAd Ad
		{
			get => mAd;
			private set
			{
				mAd = value;
				AdImage.sprite = mAd.GetSprite();
			}
		}
		public static void Show(AdMediatorRewardedAd ad)
		{
			if(adPrefab == null)
			{
				adPrefab = Resources.Load<AdMediatorRewardedAdView>("AdMediatorRewardedAdView");
			}
			
			ad.AdView = Instantiate(adPrefab);
			ad.AdView.Ad = ad;
		}
		
		protected void Start()
		{
			if(Ad != null)
			{
				Ad.FireOnAdOpening();
				Ad.FireOnAdStarted();
			}
		}
		
		public void Close()
		{
			Ad.FireOnAdClosed();
        
			Destroy();
		}
        
		public void Destroy()
		{
			Destroy(gameObject);
		}
		
		public void Closed()
		{
			Close();
		}
		
		public void Reward()
		{
			Ad.FireOnAdRewarded();
		}
	}
}
