using UnityEngine;
using GoogleMobileAds.Api;
using System;
using System.Collections;
using DG.Tweening;
using Popup;
using Random = UnityEngine.Random;

namespace AdMediator
{
	/// <summary>
	/// Like the interstitial, but the view reports a reward and the click clears the ad data.
	/// </summary>
	public class AdMediatorRewardedAd
	{
		public AdMediatorRewardedAd(string adId)
        {
            AdId = adId;
        }

		public event OnAdClicked OnAdClicked;
		public event OnAdClosed OnAdClosed;
		public event OnAdFailedToLoad OnAdFailedToLoad;
		public event OnAdLoaded OnAdLoaded;
		public event OnAdOpening OnAdOpening;
		public event OnAdRewarded OnAdRewarded;
		public event OnAdStarted OnAdStarted;

		private HouseAdData houseAdData;
		private HouseAdData shownAdData;
		internal string AdId;
		internal AdMediatorRewardedAdView AdView;

		public bool IsLoaded()
		{
			return houseAdData != null;
		}
		
		public void Destroy()
		{
		}
		
		public void Show()
		{
			if(IsLoaded())
			{
				shownAdData = houseAdData;
				AdMediatorRewardedAdView.Show(this);
			}
		}
        
		internal Sprite GetSprite() => houseAdData?.Sprite;

		private bool loading = false;
		public void LoadAd()
		{
			if(loading == false)
			{
				loading = true;
				CoroutineCreator.MakeCoroutine(LoadHouseAd());
			}
		}

		/// <summary>
		/// Same one-second delayed request as the interstitial; the flag is cleared before
		/// requesting so a later LoadAd is accepted.
		/// </summary>
		private IEnumerator LoadHouseAd()
		{
			yield return new WaitForSeconds(1);
			
			loading = false;
			houseAdData = HouseAdMediator.Instance.RequestAd(AdId);
			if(houseAdData != null)
			{
				if(OnAdLoaded != null) OnAdLoaded(this, houseAdData.adId);
			}
			else
			{
				if(OnAdFailedToLoad != null) OnAdFailedToLoad(this, AdId, "No fill");
			}
		}
		
		public void FireOnAdClosed()
		{
			// Emptied on close so the next Show needs a fresh load.
			houseAdData = null;
			if(OnAdClosed != null) OnAdClosed(this,AdId);
		}

		public void FireOnAdClicked()
		{
			// house ad clicked
			if(!string.IsNullOrEmpty(houseAdData.adLink.AppId))
			{
				Mediator.OpenStore(houseAdData.adLink.AppId);
			}
			else
			{
				Mediator.OpenDeveloperPage(houseAdData.adLink.AppUrl);
			}
			// After a click the data is dropped, so IsLoaded turns false; FireOnAdRewarded
			// afterwards builds the reward from the data kept when the ad was shown.
			houseAdData = null;
			if(OnAdClicked != null) OnAdClicked(this,AdId);
		}

		public void FireOnAdOpening()
		{
			if(OnAdOpening != null) OnAdOpening(this, AdId);
		}
		
		public void FireOnAdRewarded()
		{
			// The reward type and amount come from the loaded ad data, or from the data kept
			// at show time once close or click has cleared it.
			var rewardData = houseAdData ?? shownAdData;
			if(OnAdRewarded != null) OnAdRewarded.Invoke(this, AdId, new MediatorReward() { Type = rewardData.RewardType, Amount = rewardData.RewardAmount } );
		}
		
		public void FireOnAdStarted()
		{
			if(OnAdStarted != null) OnAdStarted.Invoke(this, AdId);
		}
	}
}
