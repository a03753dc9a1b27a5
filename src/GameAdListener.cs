/*
 * Receives ad mediator callbacks for the whole game and survives scene loads through
 * DontDestroyOnLoad. While a "main_full" or "main_reward" ad opens or plays, the music volume is
 * saved and set to 0, then restored when that ad closes. Rewards from "main_reward" either confirm
 * free daily-challenge attempts or grant virtual currency and buy the item named by the view id.
 */
using System;
using UnityEngine;
using EldeTo;
using CardGameSystem;
using EldeTo.Economy;


public class GameAdListener : MonoBehaviour, AdMediator.IAdMediatorListener {

	private bool musicPaused;
	private float volume;
	
	void Awake()
	{
		GameObject.DontDestroyOnLoad(gameObject);
	}
	#region IAdMediatorListener
	public void OnInitialized ()
	{
		Debug.Log("GameAdListener.OnInitialized()");
	}

	private void StopMusic()
	{
		if (!musicPaused)
		{
			// The flag keeps this to once per ad, since OnAdBegan and OnAdOpening both call it; a
			// second run would save the muted volume of 0 and later restore silence.
			musicPaused = true;
			volume = MusicManager.GetVolume();
			MusicManager.SetVolume(0);
		}
	}
	
	private void PlayMusic()
	{
		if (musicPaused)
		{
			musicPaused = false;
			MusicManager.SetVolume(volume);
		}
	}
	public void OnAdBegan (string adId, string viewId)
	{
		if(adId == "main_full" || adId == "main_reward")
		{
			StopMusic();
		}
	}
	public void OnAdClicked (string adId)
	{
	}
	public void OnAdClosed (string adId, string viewId)
	{
		if(adId == "main_full" || adId == "main_reward")
		{
			PlayMusic();
		}
	}
	public void OnAdEnded (string adId, string viewId)
	{
	}
	public void OnAdFailed (string adId, string error)
	{
	}
	public void OnAdLoaded (string adId)
	{
	}
	public void OnAdOpening (string adId, string viewId)
	{
		if(adId == "main_full" || adId == "main_reward")
		{
			StopMusic();
		}
	}

	public void OnAdRewarded (string adId, string viewId, AdMediator.MediatorReward reward)
	{
		Debug.Log("GameAdListener.OnAdRewarded("+adId+") - viewId: "+viewId+" reward: "+reward);
		switch(adId)
		{
		case "main_reward":
			if(viewId.StartsWith("daily_challenge_"))
			{
				viewId = viewId.Replace("daily_challenge_", string.Empty);
				// View ids look like "daily_challenge_<seed>"; a non-numeric remainder makes
				// int.Parse throw.
				int seed = int.Parse(viewId);
				DateTime dateTime;
				if(GameUtil.SeedToDateTime(seed, out dateTime))
				{
					// Nothing is granted here; the dialog and MonthPanel refresh run only when the
					// seed converts to a date.
					MessageDialog.Show(null, "DAILY CHALLENGE", "You have rewarded with three attempts.", new string[]{"OK"});
					if(MonthPanel.Instance != null)
					{
						MonthPanel.Instance.UpdateFreeAttempts();
					}
				}

			}
			else
			{

				// Runs before the "word_coins" return, so every non-challenge reward resets the
				// "main_full" timer.
				AdMediator.Mediator.ResetShowTime("main_full");
				
				if(string.Equals(viewId, "word_coins")){
					return;
				}
				
				// testmode에서는 항상 1VC 보상
				if(AdMediator.Mediator.ViewMode == AdMediator.ViewMode.AdMobTestUnits)
				{
					reward.Type = "VC";
					reward.Amount = 1;
				}
				
				Debug.Log("GameAdListener.OnAdRewarded("+adId+") - 1");
				VirtualCurrency curr = EconomySettings.Settings.GetCurrency(reward.Type);
				// Currency is added only if EconomySettings defines it and EconomyService has it;
				// otherwise the reward is dropped.
				if(curr != null && EconomyService.HasCurrency(reward.Type))
				{
					Debug.Log("GameAdListener.OnAdRewarded("+adId+") - 2");
					EconomyService.AddCurrency(reward.Type,(int)reward.Amount);
					if(!string.IsNullOrEmpty(viewId))
					{
						Debug.Log("GameAdListener.OnAdRewarded("+adId+") - 3");
						// The view id doubles as an item id, bought with the same currency type
						// just granted.
						EconomyService.PurchaseItem(viewId, 
						                            reward.Type, 
						                            delegate(PurchaseResult result) {
							Debug.Log("Granted to use item: "+result.PurchaseData[0].ItemId);
						}, delegate(ServiceError error) {
							Debug.Log("Failed to grant use item with error: "+error.ErrorMessage);
						});
						
					}
				}
			}
			break;
		}
	}


	#endregion
}
