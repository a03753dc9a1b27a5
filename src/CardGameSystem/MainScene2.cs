/*
 * Drives the main menu. Awake raises the static Active flag, restores purchases, converts old
 * statistics and starts a two-second poll that shows or hides the premium and remove-ads buttons.
 * Button handlers play a click, load scenes, open rules, info and login dialogs, and run the
 * "AdRemover" and "Premium" purchase flows through EconomyService. Purchase callbacks can arrive
 * after this scene is gone, so they touch the buttons only while Active is still true. After any
 * successful purchase they refresh the ad state.
 */
#pragma warning disable 0618 // Disable Obsolete warning

using EldeTo;
using EldeTo.Economy;
using EldeTo.Services;
using EldeTo.Gamer;
using EldeTo.Purchase;
using ZalveTia;
using CyveTix.Game.Data;
using CyveTix.Game.UI;
using CardGameSystem.Theme;
using Store = CardGameSystem.SolitaireGames.Store;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using UnityEngine.Events;

namespace CardGameSystem
{
    public class MainScene2 : MonoBehaviour
    {
        /// <summary>
        /// This flag is true from Awake until OnDestroy. It is static so that purchase callbacks,
        /// which outlive the instance, can check whether the menu still exists.
        /// </summary>
        public static bool Active = false;

        private List<GameData> gameList = new List<GameData>();
        public GameObject premiumButton;
        public GameObject removeAdsButton;

        private void OnDestroy()
        {
            // Clearing the flag here keeps late purchase callbacks away from buttons that are
            // being destroyed.
            Active = false;
        }

        // Awake is called first, before any Start functions are called.
        void Awake()
        {
            // The flag is set before the restore and the poll start, so a callback fired during
            // this Awake already sees the scene as active.
            Active = true;

            // Do a check to restore purchased products.
            PurchaseService.RestoreItemsAutomatically();

            // Convert from old format
            OldStatistics.Convert();

            // Check every two seconds for active button state
            InvokeRepeating("CheckButtonState", 0, 2);
        }

        /// <summary>
        /// A button stays visible unless the item is owned and its ad type is also reported
        /// removed. Premium pairs with rewarded ads and AdRemover with interstitials. For example,
        /// if Premium is owned but rewarded ads are not yet removed, the premium button stays
        /// shown.
        /// </summary>
        private void CheckButtonState()
        {
            bool purchasedPremium  = EconomyService.IsItemOwned("Premium");
            bool listingPremium    = AdMediator.Mediator.IsAdTypeRemoved(AdMediator.AdType.Rewarded);

            bool purchasedRemover  = EconomyService.IsItemOwned("AdRemover");
            bool listingRemover    = AdMediator.Mediator.IsAdTypeRemoved(AdMediator.AdType.Interstitial);

            premiumButton .SetActive(!purchasedPremium  || !listingPremium);
            removeAdsButton.SetActive(!purchasedRemover || !listingRemover );
        }

        /// <summary>
        /// The menu string is not read. Every call just advances the theme index by one.
        /// </summary>
        public void MenuSelected(string menu)
        {
            ThemeManager.Instance.ThemeIndex++;
        }

        public void ShowLoad()
        {
        }

        /// <summary>
        /// Apple, Google Play and Amazon map directly. Any other value, Windows included, falls
        /// through to AppleStore.
        /// </summary>
        public Store ConvertEconomyStore(DravodoreStore store)
        {
            switch (store)
            {
                case DravodoreStore.AppleStore: return Store.AppleStore;
                case DravodoreStore.GooglePlay: return Store.GooglePlay;
                case DravodoreStore.Amazon: return Store.Amazon;
                default: break;
            }

            return Store.AppleStore;
        }

        #pragma warning disable 0168 // Disable not used warning.

        public void RateGame()
        {
            GameSettings.RateMe();
        }

        public void ShowGameExit()
        {
            GameSettings.ShowGameExit();
        }

        public void SelectPlay()
        {
            SoundPlayer.PlaySound(SfxID.BUTTON_CLICK);

            UIScene.LoadScene("SelectGame");
        }

        public void SelectStatistics()
        {
            UIScene.LoadScene("CGS_GameStatistics");
        }

        public void FacebookButton()
        {
            FacebookSimple.OpenFacebookPage("YOUR_FACEBOOK_PAGE_ID");
        }

        public void SelectTheme()
        {
            SoundPlayer.PlaySound(SfxID.BUTTON_CLICK);

            UIScene.LoadScene("CGS_ThemeSelection");
        }

        public void SelectOptions()
        {
            SoundPlayer.PlaySound(SfxID.BUTTON_CLICK);

            UIScene.LoadScene("CGS_SettingsScene");
        }

        /// <summary>
        /// The headline joins the game and mode names with " - ". The Watch Demo choice is offered
        /// only when the mode has a non-empty DemoScene entry. The callback then receives index 1
        /// for that choice and index 0 for Close.
        /// </summary>
        private void ShowHowToPlay(GameMode mode)
        {
            // Setup Dialog title and show popup
            string headline = mode.Game.Name + " - " + mode.Name;
            if (mode.HasKey("DemoScene") && !string.IsNullOrEmpty(mode["DemoScene"]))
            {
                RulesDialog.Show(headline, mode["Rules"], new string[] { I2.Loc.ScriptLocalization.CLOSE, I2.Loc.ScriptLocalization.WATCH_DEMO }, (int index) =>
                {
                    // Load Demo Scene
                    if (index == 1)
                    {
                        // These flags are set before the load so that the demo scene starts in
                        // autoplay and outside challenge mode.
                        GameManager.AutoPlay = true;
                        GameManager.IsChallengeMode = false;
                        string sceneName = mode["DemoScene"];
                        UIScene.LoadScene(sceneName);
                    }
                });
            }
            else
            {
                RulesDialog.Show(headline, mode["Rules"], new string[] { I2.Loc.ScriptLocalization.CLOSE }, (int index) =>
                {
                    return;
                });
            }
        }

        /// <summary>
        /// Builds a text key from the store and language. For example, GooglePlay with language
        /// code "en" gives "VersionInfo_GooglePlay_en". A store not listed below leaves the middle
        /// empty, giving "VersionInfo__en".
        /// </summary>
        public void HelpInfo()
        {
            string url = "VersionInfo_";

            switch (EconomySettings.Settings.Store)
            {
                case DravodoreStore.AppleStore: url += "AppleStore";  break;
                case DravodoreStore.GooglePlay: url += "GooglePlay";  break;
                case DravodoreStore.Amazon:     url += "Amazon";      break;
                case DravodoreStore.Windows:    url += "Windows";     break;
            }

            url += "_" + I2.Loc.LocalizationManager.CurrentLanguageCode;

            // The key is handed to RulesDialog together with UTF8 encoding. It is not shown as
            // literal text.
            RulesDialog.Show(I2.Loc.ScriptLocalization.GAME_INFO, url, System.Text.Encoding.UTF8, new string[] { I2.Loc.ScriptLocalization.CLOSE }, null);
        }

        /// <summary>
        /// A logged-in user gets a three-way choice: index 0 opens leaderboards, index 1 opens
        /// achievements, and Cancel does nothing. Otherwise a login is started. On success it goes
        /// straight to the leaderboard. On failure it shows the service name and error message.
        /// </summary>
        public void ShowLeaderboard()
        {
            if (GamerService.IsLoggedIn)
            {
                ChooseBox.Show(new string[] { I2.Loc.ScriptLocalization.LEADERBOARDS, I2.Loc.ScriptLocalization.ACHIEVEMENTS, I2.Loc.ScriptLocalization.CANCEL }, (int index) =>
                {
                    switch (index)
                    {
                        case 0: GamerService.OpenLeaderboardUI();  break;
                        case 1: GamerService.OpenAchievementUI();  break;
                        default: return;
                    }
                });
            }
            else
            {
                GamerService.Login(result =>
                {
                    Debug.Log("MainScene.ShowLeaderboard() - Login GamerService success");
                    GamerService.OpenLeaderboardUI();
                },
                error =>
                {
                    Debug.Log("MainScene.ShowLeaderboard() - Login GamerService failed");
                    MessageBox.Show("Login Error", "Failed to login to " + GamerService.ServiceName + " for reason: " + error.ErrorMessage, new string[] { "OK" as string }, null);
	            });
            }
        }

        public void OpenLoginPermission()
        {
            LoginController2.Instance.OpenOptions();
        }

        /// <summary>
        /// Shows the remove-ads box with the item's "RM" price. Choice 0 buys AdRemover with the
        /// "RM" currency. Choice 1 moves to the premium offer instead. If the catalog item is
        /// missing, only an error box appears.
        /// </summary>
        public void OpenStore()
        {
            var catalogItem = EconomyService.GetCatalogItem("AdRemover");
            if (catalogItem != null)
            {
                RemoveAdsBox.Show(catalogItem.GetPrice("RM"), (int index) =>
                {
                    switch (index)
                    {
                        case 0:
                            EconomyService.PurchaseItem("AdRemover", "RM", (PurchaseResult result) =>
                            {
                                Debug.Log("Purchase succeeded!");
                                // The button is hidden only when AdRemover appears among the
                                // purchased items, the menu is still active and the button
                                // reference exists.
                                foreach (PurchasedItem iap in result.PurchaseData)
                                {
                                    if (iap.ItemId == "AdRemover")
                                    {
                                        if(Active && removeAdsButton != null)
                                            removeAdsButton.SetActive(false);
                                    }
                                }

                                // Update the ad state when an item has been purchased.
                                GameSettings.UpdateAdState();
                            }, 
                            (ServiceError error) =>
                            {
                            });
                            break;

                        case 1:
                            PremiumUser();
                            break;
                    }
                });
            }
            else
            {
                MessageBox.Show("Purhcase Error", "Can't find catalog product.", new string[] { "OK" as string }, null);
            }
        }

        /// <summary>
        /// Follows the same flow as OpenStore for the "Premium" item, but offers only the buy
        /// choice. A successful purchase hides both the premium and the remove-ads buttons.
        /// </summary>
        public void PremiumUser()
        {
            var catalogItem = EconomyService.GetCatalogItem("Premium");
            if (catalogItem != null)
            {
                PremiumUserBox.Show(catalogItem.GetPrice("RM"), (int index) =>
                {
                    switch (index)
                    {
                        case 0:
                            EconomyService.PurchaseItem("Premium", "RM", (PurchaseResult result) =>
                            {
                                Debug.Log("Purchase succeeded!");
                                foreach (PurchasedItem iap in result.PurchaseData)
                                {
                                    if (iap.ItemId == "Premium")
                                    {
                                        if(Active && premiumButton != null)
                                        {
                                            premiumButton .SetActive(false);
                                            removeAdsButton.SetActive(false);
                                        }
                                    }
                                }

                                // Update the ad state when an item has been purchased.
                                GameSettings.UpdateAdState();
                            },
                            (ServiceError error) =>
                            {
                            });
                            break;
                    }
                });
            }
            else
            {
                MessageBox.Show("Purhcase Error", "Can't find catalog product.", new string[] { "OK" as string }, null);
            }
        }

#pragma warning restore 0168 // Enable not used warning.
    }
}

#pragma warning restore 0618 // Restore Obsolete Warnings
