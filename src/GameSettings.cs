/*
 * Keeps one persistent object that sets quality and frame rate at startup, then reacts to login,
 * purchase, economy, card-game and scene events. It shows interstitial ads, strips ads for owners
 * of "AdRemover" or "Premium", and resets card themes whose ownership has lapsed. Awake subscribes
 * the handlers on the first instance, and OnDestroy unsubscribes them only for that same instance.
 * Static helpers share the ad and theme rules so menus can call them directly; a card back theme
 * value packs a theme group and a card variant as group * 4 + variant. Preferences such as the
 * language choice and the last gift date live in PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using EldeTo.Purchase;
using EldeTo;
using EldeTo.Economy;
using System.Collections;
using CardGameSystem;
using System.Collections.Generic;
using CardGameSystem.Theme;
using CyveTix.Game.UI;
using UnityEngine.UI;
using System;

public class GameSettings : MonoBehaviour {

	public float delay = 0;

	/// <summary>
	/// Debounce flag for the deck-failed notice; it is set when the notice shows and cleared by the
	/// panel's callback, so repeated failures don't stack notices.
	/// </summary>
	bool deckFailedMessage = false;

	public static GameSettings Instance { get; private set; }

	/// <summary>
	/// Stored as int 1 or 0 because PlayerPrefs has no bool type; Save writes the choice to disk
	/// right away.
	/// </summary>
	public static bool LanguageSelected { 
		get{ return PlayerPrefs.GetInt("LanguageSelected", 0) == 1; }
		set{
			Debug.Log("GameSettings.LanguageSelected: " + value);
			PlayerPrefs.SetInt("LanguageSelected", value ? 1 : 0);
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// Only the kept instance detaches handlers; a duplicate destroyed in Awake never subscribed,
	/// so it must not remove the live instance's handlers.
	/// </summary>
	void OnDestroy(){
		if (Instance == this) {
			Instance = null;

			LoginController2.UserChanged -= LoginController_UserChanged;
			PurchaseService.InitializeSucceeded -= PurchaseService_InitializeSucceeded;

			EconomyService.ItemRevoked -= EconomyService_ItemRevoked;
			EconomyService.ItemGranted -= EconomyService_ItemGranted;
			EconomyService.PurchaseSucceeded -= EconomyService_PurchaseSucceeded;
            EconomyService.PurchaseFailed -= EconomyService_PurchaseFailed;

			CardGameSetup.OnGameResultDialogClosed -= GameManager_OnGameResultDialogClosed;
			CardGameSetup.OnNewGame -= GameManager_OnNewGame;            
			CardGameSetup.OnDeckFailed -= GameManager_OnDeckFailed;
            			
			SceneManager.activeSceneChanged -= SceneManager_activeSceneChanged;
		}
	}

	/// <summary>
	/// The first instance becomes the singleton and survives scene loads; any later copy destroys
	/// itself, so each event gets a single handler.
	/// </summary>
	void Awake(){
		if (Instance == null) {
			Instance = this;

			// Optimize
			QualitySettings.SetQualityLevel(1);
			QualitySettings.vSyncCount = 0;												
			QualitySettings.antiAliasing = 0;
			QualitySettings.pixelLightCount = 0;			
			Application.targetFrameRate = 60;
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
            // Runs alongside the rest of Awake; the coroutine waits for the purchase service
            // before it reads purchased items.
            StartCoroutine(HandlePurchasedItems());
			
			// Handle Event
            LoginController2.UserChanged += LoginController_UserChanged;
			// Setup
			UIModalDialog.Opaque = GameControlSettings.BackgroundOpaque;

			// Statistic groups are sized only when a statistic view menu exists.
			GameStatisticViewMenu vm = GameStatisticViewMenu.ViewMenu;
			if (vm != null) {
				int statCount = vm.GetStatisticCount();
				Debug.Log ("GameSettings.Awake() - Statistic Count: " + statCount + " Stast per Group: " + vm.StatsInGroup);
				GameStatisticsManager.Instance.Setup (vm.StatsInGroup, statCount);
			}

			PurchaseService.InitializeSucceeded += PurchaseService_InitializeSucceeded;

			EconomyService.ItemRevoked += EconomyService_ItemRevoked;
			EconomyService.ItemGranted += EconomyService_ItemGranted;
			EconomyService.PurchaseSucceeded += EconomyService_PurchaseSucceeded;
            EconomyService.PurchaseFailed += EconomyService_PurchaseFailed;

			CardGameSetup.OnGameResultDialogClosed += GameManager_OnGameResultDialogClosed;
			CardGameSetup.OnNewGame += GameManager_OnNewGame;
            CardGameSetup.OnExitGame += GameManager_OnExitGame;
            CardGameSetup.OnGameEnded += GameManager_OnGameEnded;
            CardGameSetup.OnDeckFailed += GameManager_OnDeckFailed;


            SceneManager.activeSceneChanged += SceneManager_activeSceneChanged;
			
			DontDestroyOnLoad (gameObject);
		}
		else {
			Destroy (gameObject);
		}
	}


    void LoginController_UserChanged(IUserProfile profile) {
		ChallengeManager.Instance.Setup (2010, 40);
    }

	void GameManager_OnDeckFailed (Deck deck)
	{
		// Only the deck named "DeckP" with cards left triggers the notice, and only while no
		// earlier notice is showing.
		if (deck.name == "DeckP" && deck.Count > 0 && !deckFailedMessage) {            
			deckFailedMessage = true;
			ZalveTia.NotifyPanel.Show(I2.Loc.ScriptLocalization.Get("game msg 1")+".", ZalveTia.NotifyPanel.Position, 3f, ()=>deckFailedMessage=false); 
		}
	}

	public static void SetAdVolume(){
		// The quieter of sound and music sets the ad volume; for example, 0.8 and 0.3 give 0.3.
		float vol = Mathf.Min(SoundManager.GetVolume(), MusicManager.GetVolume());
		AdMediator.Mediator.SetVolume(vol);
	}

    /// <summary>
    /// Four game events (result dialog closed, new game, exit and game ended) each request the
    /// "main_full" ad placement.
    /// </summary>
    void GameManager_OnGameResultDialogClosed (string gameId, bool challenge) {		
        AdMediator.Mediator.Show("main_full");
    }

    void GameManager_OnNewGame (string gameId) {		
        AdMediator.Mediator.Show("main_full");
    }   

    void GameManager_OnExitGame(string gameId, bool challenge)
    {        
        AdMediator.Mediator.Show("main_full");
    }

    void GameManager_OnGameEnded(bool solved)
    {        
        AdMediator.Mediator.Show("main_full");
    }

	void EconomyService_PurchaseFailed (CatalogItem item, string currency, ServiceError error)
	{
		// An error shows only for "RM" purchases, and only when the user did not cancel and the
		// purchase panel is closed.
		if (currency == "RM" && error.ErrorCode != EldeTo.ServiceErrorCode.UserCancelled && !PurchasePanel.IsOpen) {
			// Show Error Notification
			ZalveTia.MessageBox.Show ("Purchase Error", error.ErrorMessage, new string[]{ "OK" });
		}
	}

	void SceneManager_activeSceneChanged (Scene from, Scene to)
	{
		// Ownership of the current card back is checked again each time "CGS_MainScene" becomes
		// active.
		if (to.name == "CGS_MainScene") {
			CheckCardBackTheme (ThemeManager.Instance.CardBackTheme);
		}
	}

	/// <summary>
	/// id / 4 gives the theme group, e.g. 11 / 4 = 2. If that group's item id is not empty and the
	/// item is not owned, the theme falls back to 4, the first variant of group 1. Nothing is
	/// checked until the inventory is loaded.
	/// </summary>
	public static void CheckCardBackTheme(int id) {
		if (EconomyService.HasInventory) {
			string item_id = ThemeManager.Instance.GetCardBThemeItemId(id / 4);
			if (!String.IsNullOrEmpty (item_id)) {
				Debug.Log ("GameSettings.CheckCardBackTheme()" + item_id);
				if (!EconomyService.IsItemOwned (item_id)) {
					var item = EconomyService.GetCatalogItem(item_id);
					ThemeManager.Instance.CardBackTheme = 4;
					ZalveTia.MessageBox.Show ("Usage Period Ended", "Using current card back theme ("+item.Title+") time period is ended. Switched back to basic theme.", new string[]{ "OK" });
				}
			}
		}

	}

	void EconomyService_ItemGranted (CatalogItem item)
	{
		Debug.Log ("GameSettings.EconomyService_ItemGranted: "+item.ItemId);
		// The current back theme value is saved under "back_theme" whenever an item whose id
		// starts with "BTheme" is granted.
		if (item.ItemId.StartsWith("BTheme")) {
			PlayerPrefs.SetInt ("back_theme", ThemeManager.Instance.CardBackTheme);
		}
	}

	void EconomyService_ItemRevoked (CatalogItem item)
	{
		Debug.Log ("GameSettings.EconomyService_ItemRevoked: "+item.ItemId);
		// A revoke resets anything only once the inventory is loaded and the item is no longer
		// owned.
		if (EconomyService.HasInventory) {
			Debug.Log ("GameSettings.EconomyService_ItemRevoked()" + item.ItemId);
			if (!EconomyService.IsItemOwned (item.ItemId)) {
				if (item.ItemId.StartsWith("BTheme")) {
					// Back themes are compared by group (CardBackTheme / 4) and reset to 4. Front
					// themes compare the raw front value and reset to 1. Both rebuild the card
					// visuals through CardManager.SetupTheme.
					string item_id = ThemeManager.Instance.GetCardBThemeItemId(ThemeManager.Instance.CardBackTheme / 4);
					if (item_id == item.ItemId) {
						ThemeManager.Instance.CardBackTheme = 4; // Default
						CardManager.SetupTheme();
						ZalveTia.MessageBox.Show ("Usage Period Ended", "Using current card back theme ("+item.Title+") time period is ended. Switched back to basic theme.", new string[]{ "OK" });
					}
				}
				if (item.ItemId.StartsWith("FTheme")) {
					string item_id = ThemeManager.Instance.GetCardFThemeItemId(ThemeManager.Instance.CardThemeFront);
					if (item_id == item.ItemId) {
						ThemeManager.Instance.CardThemeFront = 1; // Default
						CardManager.SetupTheme();
						ZalveTia.MessageBox.Show ("Usage Period Ended", "Using current card front theme ("+item.Title+") time period is ended. Switched back to basic theme.", new string[]{ "OK" });
					}
				}
				// Losing either ad item recomputes the removed ad types from what is still owned.
				if (item.ItemId == "AdRemover" || item.ItemId == "Premium") {
                    HandleRestoreAds();
                }
            }
		}
	}

	/// <summary>
	/// Initializing the purchase service applies ad removal again for items that are already owned.
	/// </summary>
	void PurchaseService_InitializeSucceeded (IPurchaseService service)
    {
        HandleRemoveAds();   
	}

    void EconomyService_PurchaseSucceeded (CatalogItem item, string currency)
	{		
        if (item.ItemId == "AdRemover" || item.ItemId == "Premium") {
            HandleRemoveAds();
        }
	}
		
	IEnumerator HandlePurchasedItems() {
		while (PurchaseService.Current == null) {
			yield return null;
		}
		// The callback runs once per purchased item; HandleRemoveAds reads ownership itself, so
		// each matching item applies the same result.
		EconomyService.GetPurchasedItems((item)=> {
            if (item.ItemId == "AdRemover" || item.ItemId == "Premium") {
                HandleRemoveAds();
            }
        });
	}

	/// <summary>
	/// "Premium" is checked last, so it overrides "AdRemover": owning both removes All. Owning
	/// neither leaves the mediator and the promo icons untouched.
	/// </summary>
	static void HandleRemoveAds() {
		AdMediator.AdType adType = AdMediator.AdType.None;
		
		if (EconomyService.IsItemOwned ("AdRemover")) {
			adType = AdMediator.AdType.Banner | AdMediator.AdType.Interstitial | AdMediator.AdType.Native;
		}

        if (EconomyService.IsItemOwned("Premium")) {
            adType = AdMediator.AdType.All;			
		}

        if (adType != AdMediator.AdType.None)
        {
            AdMediator.Mediator.RemoveAdType(adType);
            PromoIcons.IsEnabled = false;
        }
	}

    /// <summary>
    /// Unlike HandleRemoveAds, the computed set is passed on even when it is None, and the promo
    /// icons are left as they are.
    /// </summary>
    static void HandleRestoreAds()
    {
        AdMediator.AdType adType = AdMediator.AdType.None;

        if (EconomyService.IsItemOwned("AdRemover")) {
            adType = AdMediator.AdType.Banner | AdMediator.AdType.Interstitial | AdMediator.AdType.Native;
        }

        if (EconomyService.IsItemOwned("Premium")) {
            adType = AdMediator.AdType.All;
        }

        AdMediator.Mediator.RemoveAdType(adType);
    }

    public static void UpdateAdState()
    { 
        // Ad removal is applied again only if the mediator already has some ads removed.
        if (AdMediator.Mediator.AdsRemoved != AdMediator.AdType.None)
        {
            HandleRemoveAds();
        }
    }
        
	public static void ShowMoreGames(){						
		AdMediator.Mediator.OpenDeveloperPage("Sample+Game+Studio");
	}

    public static void ShowRewardedVideo(Action<bool> callback)
    {

        AdMediator.Mediator.Show("main_reward");

    }

	/// <summary>
	/// Button 0 of the premium box starts an "RM" purchase. The optional action gets true on
	/// success and false on error, and nothing runs for the other buttons.
	/// </summary>
	public static void PremiumUser(Action<bool> action = null){
		CatalogItem item = EconomyService.GetCatalogItem ("Premium");
		if (item != null) {
			PremiumUserBox.Show (item.GetPrice("RM"), (index) => {
				if (index == 0) {
					EconomyService.PurchaseItem ("Premium", "RM", (result) => {
                        if (action != null) {
                            action.Invoke(true);
                        }
					}, (error) => {
                        if (action != null)
                        {
                            action.Invoke(false);
                        }
					});
				}
			});
		} else {
			ZalveTia.MessageBox.Show("Purhcase Error", "Can't find catalog product.", new string[]{"OK"});
		}
	}

	public static void RateMe(){
		GameRateLibrary.GameRateBox.OpenRateLink ();
	}

	public static void ShowGameExit() {

		// The buttons are More Games, Rate, Yes and Cancel. Index 2 and index -1 both quit; index
		// 3 matches no case and just closes the box.
		ZalveTia.MessageBox.Show (I2.Loc.ScriptLocalization.Get("Exit Game"), null, new string[]{I2.Loc.ScriptLocalization.Get("More Games").ToUpper(), I2.Loc.ScriptLocalization.Get("RATE NOW"), I2.Loc.ScriptLocalization.YES, I2.Loc.ScriptLocalization.CANCEL}, (index)=>{
			switch(index){
			case 0: ShowMoreGames();
				break;
			case 1: RateMe();
				break;
			case -1:
			case 2: Application.Quit();
				break;
			}
		});
	}

	/// <summary>
	/// All digits are joined in order and parsed, then 1 is added: "a1b2" gives 12 + 1 = 13. The
	/// value needs at least one digit, or int.Parse throws.
	/// </summary>
	public static int GetIntFromString(string value) {
		string str = string.Empty;
		foreach (char c in value) {
			if (Char.IsDigit (c)) {
				str += c;
			}
		}
		return int.Parse(str) + 1;
	}

	/// <summary>
	/// Picks a random unowned item from "Card Back Themes" and turns its id into a theme group: an
	/// id whose digits are "3" gives 3 + 1 - 2 = 2. It returns -1 and a null item when every item
	/// is owned.
	/// </summary>
	public static int FindNotPurchasedCardBacks(out CatalogItem selItem)
	{		
		List<CatalogItem> items = new List<CatalogItem>();
		CatalogGroup group = EconomyService.GetCatalogGroup ("Card Back Themes");
		// Check not owned cards
		foreach (var item in group.items) {
			if (!EconomyService.IsItemOwned (item.ItemId)) {				
				items.Add (item);
			} 
		}
		if (items.Count > 0) {
			CatalogItem item = items [UnityEngine.Random.Range (0, items.Count)];
			selItem = item;
			return GetIntFromString(item.ItemId) - 2;
		} 
		selItem = null;
		return -1;
	}

	public static DateTime TodaysGiftDate {
		// The date is stored as a tick-count string. The "0" default reads as DateTime.MinValue,
		// so the first check counts as a new day.
		get { return new DateTime(long.Parse(PlayerPrefs.GetString("TodaysGiftDate", "0"))); }
		set { PlayerPrefs.SetString("TodaysGiftDate", value.Ticks.ToString()); }
	}

	public static bool IsTodayGiftDate() {
		var now = DateTime.Now;
		var last = TodaysGiftDate;
		// Returns true only when the clock has passed the stored time and the day of the year
		// differs; a clock set back returns false.
		if (now > last) {
			return (last.DayOfYear != now.DayOfYear);
		}
		return false;
	}

	/// <summary>
	/// force skips all three gates: the daily check, the Premium check and the check for a loaded
	/// rewarded ad.
	/// </summary>
	public static void ShowGiftDialog(bool force = false) {
		if (IsTodayGiftDate () || force) {
			if (!EconomyService.IsItemOwned ("Premium") || force) {
				if (AdMediator.Mediator.IsLoaded ("main_reward") || force) {
					CatalogItem m_item;
					int m_theme = FindNotPurchasedCardBacks (out m_item);
					if (m_theme > -1) {
						// The integer Range excludes 4, so the variant is 0 to 3. The chosen back
						// is m_theme * 4 + m_index; group 2 with variant 3 gives 11, which
						// CheckCardBackTheme maps back to group 2.
						int m_index = UnityEngine.Random.Range (0, 4);
						Sprite[] m_card = ThemeManager.Instance.GetEconomyBackTheme (m_theme);
						GiftDialog.Show (I2.Loc.ScriptLocalization.Get ("Today's Gift"), new Sprite[]{ m_card [m_index] }, new string[]{ I2.Loc.ScriptLocalization.OK, I2.Loc.ScriptLocalization.CANCEL }, (response) => {
							if (response == 0) { // OK
								// One "VC" is added before the item is granted with "VC" as its
								// currency for one minute.
								EconomyService.AddCurrency ("VC", 1);
								ThemeManager.Instance.CardBackTheme = m_theme * 4 + m_index;
								EconomyService.GrantItem (m_item.ItemId, "VC", TimeSpan.FromMinutes (1), null, null);
							}
						});
					}
				}
			}
		}
	}

}
