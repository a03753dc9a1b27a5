/*
 * Loads and shows a full-screen house ad. LoadAd starts a coroutine through CoroutineCreator that
 * waits 1 second, asks HouseAdMediator for data, and then fires the loaded or failed event. The
 * loading flag keeps a second call from starting another request in the meantime. Show opens an
 * AdMediatorInterstitialAdView only while data is held, and that view calls back into the Fire
 * methods.
 */
using UnityEngine;
using GoogleMobileAds.Api;
using System;
using System.Collections;
using Network;
using Random = UnityEngine.Random;

namespace AdMediator
{
	public class AdMediatorInterstitialAd
	{
		public event OnAdClicked OnAdClicked;
		public event OnAdClosed OnAdClosed;
		public event OnAdFailedToLoad OnAdFailedToLoad;
		public event OnAdLoaded OnAdLoaded;
		public event OnAdOpening OnAdOpening;

		private HouseAdData houseAdData;
		internal string AdId;
		internal AdMediatorInterstitialAdView AdView;
		
		public AdMediatorInterstitialAd(string adId)
		{
			AdId = adId;
		}
		
		public bool IsLoaded()
		{
			return houseAdData != null;
		}
		
		public void Destroy()
		{
		}

		
		public void Show()
		{
			if(IsLoaded()) AdMediatorInterstitialAdView.Show(this);
		}

		internal Sprite GetSprite() => houseAdData?.Sprite;

		private bool loading = false;
		
		public void LoadAd()
		{
			if(loading == false)
			{
				// sleep and load house ad
				loading = true;
				CoroutineCreator.MakeCoroutine(LoadHouseAd());
			}
		}
		
		private IEnumerator LoadHouseAd()
		{
			yield return new WaitForSeconds(1);
			
			// The flag is cleared before the events fire, so a failed-load handler can call LoadAd
			// again right away.
			loading = false;
			houseAdData = HouseAdMediator.Instance.RequestAd(AdId);
			if(houseAdData != null)
			{
				FireOnAdLoaded();
			}
			else
			{
				FireOnAdFailed("No fill");
			}
		}

		public void FireOnAdLoaded()
		{
			if(OnAdLoaded != null) OnAdLoaded(this, houseAdData.adId);
        }

		public void FireOnAdFailed(string error)
		{
			if(OnAdFailedToLoad != null) OnAdFailedToLoad(this, AdId, error);
        }
		
		public void FireOnAdClosed()
		{
			// The data is dropped first, so close handlers see IsLoaded as false and a new load is
			// needed.
			houseAdData = null;
			if(OnAdClosed != null) OnAdClosed(this,AdId);
        }
		
		public void FireOnAdClicked()
		{
			// house ad clicked
			if(houseAdData != null)
			{
				if(!string.IsNullOrEmpty(houseAdData.adLink.AppId))
				{
					Mediator.OpenStore(houseAdData.adLink.AppId);
				}
				else
				{
					Mediator.OpenDeveloperPage(houseAdData.adLink.AppUrl);
				}
				if(OnAdClicked != null) OnAdClicked(this,AdId);
            }
			else
			{
				// When no data is held, a click only closes the open view, which in turn fires
				// OnAdClosed.
				if (AdView != null) AdView.Close();
			}
		}
		
		public void FireOnAdOpening()
		{
			if(OnAdOpening != null) OnAdOpening(this, AdId);
		}
	}
}
