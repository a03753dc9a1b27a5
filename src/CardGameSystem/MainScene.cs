/*
 * Runs the main menu. Awake marks the scene active, collects the games of type "Solitaire", asks
 * the purchase service to restore items, and starts a two-second poll that hides the premium and
 * remove-ads buttons once their purchases and ad removals are in place. Each public Select/Show
 * method is a menu handler that plays a click sound and then loads a scene or opens a modal
 * dialog, and the dialog's callback index decides what happens next. OpenStore and PremiumUser
 * chain the RemoveAdsBox and PremiumUserBox offers into economy purchases. The static Active flag
 * lets purchase callbacks that finish after this scene is destroyed leave its buttons alone.
 */
using System;
using System.Collections.Generic;
using EldeTo;
using UnityEngine;
using CardGameSystem.Theme;
using CyveTix.Game.Data;
using CyveTix.Game.UI;
using UnityEngine.Events;
using I2.Loc;
using ZalveTia;
using Economy = EldeTo.Economy;
using Purchase = EldeTo.Purchase;
using Gamer = EldeTo.Gamer;

namespace CardGameSystem
{
    public class MainScene : MonoBehaviour
    {
        /// <summary>
        /// Stays visible until "Premium" is owned and rewarded ads are removed; CheckButtonState
        /// and a successful premium purchase hide it.
        /// </summary>
        public GameObject premiumButton;
        /// <summary>
        /// Stays visible until "AdRemover" is owned and interstitial ads are removed; a remove-ads
        /// or premium purchase also hides it.
        /// </summary>
        public GameObject removeAdsButton;
        public string playScene = string.Empty;
        /// <summary>
        /// Set true in Awake and false in OnDestroy, so asynchronous purchase callbacks can check
        /// it before touching this scene's buttons.
        /// </summary>
        public static bool Active = false;

        /// <summary>
        /// Filled once in Awake; its order fixes the meaning of the dialog indexes in SelectPlay
        /// and HowToPlay.
        /// </summary>
        private List<GameData> gameList = new List<GameData>();

        private void OnDestroy()
        {
            // Purchase callbacks that complete after this point check the flag and skip the
            // destroyed buttons.
            Active = false;
        }

        private void Awake()
        {
            MainScene.Active = true;

            gameList.AddRange(GameSystem.GetGamesWithType("Solitaire"));

            Purchase.PurchaseService.RestoreItemsAutomatically();

            // The first check runs at once (delay 0) and then every 2 seconds, so the buttons
            // catch up with restores and purchases that finish later. The method is looked up by
            // its name string, so renaming CheckButtonState silently stops the polling.
            InvokeRepeating("CheckButtonState", 0, 2.0f);
        }

        void CheckButtonState()
        {
            bool isPremium = Economy.EconomyService.IsItemOwned("Premium");
            bool removedRewardAd = AdMediator.Mediator.IsAdTypeRemoved(AdMediator.AdType.Rewarded);
            bool isAdRemover = Economy.EconomyService.IsItemOwned("AdRemover");
            bool removedInterstitialAd = AdMediator.Mediator.IsAdTypeRemoved(AdMediator.AdType.Interstitial);

            // A button hides only when both of its conditions hold; owning "Premium" while
            // rewarded ads are not yet removed keeps the premium button visible.
            premiumButton.SetActive((isPremium && removedRewardAd) == false);
            removeAdsButton.SetActive((isAdRemover && removedInterstitialAd) == false);
        }

        public void MenuSelected(string menu)
        {
            // The menu argument is ignored and each call advances the theme index;
            // LineSparcleEffect watches this index and clamps it to its own range.
            ThemeManager.Instance.ThemeIndex++;
        }

        public void ShowLoad()
        {
        }

        /// <summary>
        /// Maps the economy store to the SolitaireGames store; any other value, Windows included,
        /// falls back to AppleStore.
        /// </summary>
        public SolitaireGames.Store ConvertEconomyStore(DravodoreStore store)
        {
            switch (store)
            {
                case DravodoreStore.AppleStore: return SolitaireGames.Store.AppleStore;
                case DravodoreStore.GooglePlay: return SolitaireGames.Store.GooglePlay;
                case DravodoreStore.Amazon: return SolitaireGames.Store.Amazon;
            }

            return SolitaireGames.Store.AppleStore;
        }


        public void ShowGameExit()
        {
            GameSettings.ShowGameExit();
        }

        public void SelectPlay()
        {
            SoundPlayer.PlaySound(0);

            List<string> gameNameList = new List<string>();

            foreach (var g in gameList)
            {
                gameNameList.Add(g.Name);
            }

            // With no Solitaire games loaded the button only plays the click sound and no dialog
            // opens.
            if (gameNameList.Count > 0)
            {

                var SGStore = ConvertEconomyStore(EconomySettings.Settings.Store);
                // These icon names come from the SolitaireGames list for the current store, not
                // from gameList.
                string[] gIconList = SolitaireGames.Games.GetNames(SGStore);

                // Index 0 up to gameList.Count - 1 picks one of this app's games, indexes at or
                // above Count pick SolitaireGames entries offset by Count, -2 shows more games and
                // -3 asks for a rating; any other negative index does nothing.
                ChooseDialog.Show("CHOOSE GAME", gameNameList.ToArray(), gIconList, new string[] { "CANCEL", "MORE GAMES", "RATE" },
                  delegate (int index)
                  {
                      SoundPlayer.PlaySound("menu");
                      if (index >= 0 && index < gameList.Count)
                      {
                          GameManager.AutoPlay = false;
                          GameManager.IsChallengeMode = false;
                          // Uses the game's own "Scene" value when it has that key, otherwise the
                          // scene of its first mode. AutoPlay and challenge mode are cleared first
                          // so the scene starts a normal game.
                          UIScene.LoadScene(gameList[index].HasKey("Scene") ? gameList[index]["Scene"] : gameList[index].Modes[0]["Scene"]);
                      }

                      if (index >= gameList.Count)
                      {
                          // With 3 games in gameList, index 5 selects SolitaireGames.Games[2].
                          int gsIndex = index - gameList.Count;
                          var gameInfo = SolitaireGames.Games[gsIndex];
                          if (gameInfo != null)
                          {
                              string storeId = gameInfo.GetStoreId(SGStore);
                              // An entry with no id for this store opens nothing.
                              if (!string.IsNullOrEmpty(storeId))
                              {
                                  ServiceUtility.OpenStore(EconomySettings.Settings.Store, storeId);
                              }
                          }
                      }

                      if (index == -2)
                      {
                          GameSettings.ShowMoreGames();
                      }

                      if (index == -3)
                      {
                          GameSettings.RateMe();
                      }
                  });
            }
        }

        public void SelectStatistics()
        {
            SoundPlayer.PlaySound(0);
            UIScene.LoadScene("CGS_GameStatistics");
        }

        public void SelectDailyChallenge()
        {
            SoundPlayer.PlaySound(0);

            // A saved, unfinished challenge must be aborted or resumed before a new one starts.
            if (GameStateManager.Instance.HasSavedChallengeGame())
            {
                ChooseBox.Show(ScriptLocalization.DAILY_CHALLENGE_NOT_FINISHED,
                  new string[] { ScriptLocalization.ABORT_CHALLENGE, ScriptLocalization.RESUME_CHALLENGE, ScriptLocalization.CANCEL },
                  delegate (int index)
                  {
                      // 0 aborts and reopens the daily challenge scene, 1 resumes, and any other
                      // index, such as CANCEL, does nothing.
                      switch (index)
                      {
                          case 0:
                              GameStateManager.Instance.DeleteSavedChallengeGame(true);
                              UIScene.LoadScene("CGS_DailyChallenge");
                              break;

                          case 1:

                              // The saved challenge's mode id must still resolve to a GameMode;
                              // otherwise the save is deleted and the challenge scene opens
                              // afresh.
                              GameMode gMode = GameSystem.GetModeWithId(GameStateManager.Instance.GetSavedChallengeGameId());
                              if (gMode != null)
                              {
                                  // Set before loading so the game scene starts in challenge mode.
                                  GameManager.IsChallengeMode = true;
                                  UIScene.LoadScene(gMode["Scene"]);
                              }
                              else
                              {
                                  // Show Cant Load Challenge Game due to error
                                  MessageBox.Show("LOAD ERROR", "Invalid save game data. Need to abort challenge.", new string[] { "OK" }, delegate (int choice)
                                  {
                                      GameStateManager.Instance.DeleteSavedChallengeGame(false);
                                      UIScene.LoadScene("CGS_DailyChallenge");
                                  });

                              }
                              break;
                      }
                  });
            }
            else
            {
                UIScene.LoadScene("CGS_DailyChallenge");
            }
        }

        public void SelectTheme()
        {
            SoundPlayer.PlaySound(0);
            UIScene.LoadScene("CGS_ThemeSelection");
        }

        public void SelectOptions()
        {
            SoundPlayer.PlaySound(0);
            UIScene.LoadScene("CGS_SettingsScene");
        }

        /// <summary>
        /// Shows the mode's "Rules" text under its game name; WATCH DEMO (index 1) turns on
        /// AutoPlay and loads the mode's "DemoScene", while CLOSE does nothing.
        /// </summary>
        private void ShowHowToPlay(GameMode gm)
        {
            RulesDialog.Show(gm.Game.Name, gm["Rules"], new string[] { "CLOSE", "WATCH DEMO" },
              delegate (int index)
              {
                  if (index == 1)
                  {
                      GameManager.AutoPlay = true;
                      GameManager.IsChallengeMode = false;
                      UIScene.LoadScene(gm["DemoScene"]);
                  }
              });
        }

        public void HowToPlay()
        {
            SoundPlayer.PlaySound(0);
            List<string> gameNameList = new List<string>();

            foreach (var g in gameList)
            {
                gameNameList.Add(g.Name);
            }

            if (gameNameList.Count > 0)
            {
                // Picking a game shows the rules of its first mode; the MORE GAMES and RATE
                // buttons act as in the play list.
                ChooseDialog.Show("HOW TO PLAY", gameNameList.ToArray(), new string[] { "CANCEL", "MORE GAMES", "RATE" },
                  delegate (int index)
                  {
                      SoundPlayer.PlaySound("menu");

                      if (index >= 0 && index < gameList.Count)
                      {
                          // Unlike SelectPlay, indexes at or above gameList.Count are ignored
                          // here.
                          ShowHowToPlay(gameList[index].Modes[0]);
                      }

                      if (index == -2)
                      {
                          GameSettings.ShowMoreGames();
                      }

                      if (index == -3)
                      {
                          GameSettings.RateMe();
                      }
                  });
            }

        }

        public void HelpInfo()
        {
            SoundPlayer.PlaySound(0);
            // Builds a key such as "VersionInfo_GooglePlay" that RulesDialog gets as its rules
            // text; a store outside these four cases leaves "VersionInfo_" unchanged.
            string key = "VersionInfo_";
            switch (EconomySettings.Settings.Store)
            {
                case DravodoreStore.AppleStore: key += "AppleStore"; break;
                case DravodoreStore.GooglePlay: key += "GooglePlay"; break;
                case DravodoreStore.Amazon: key += "Amazon"; break;
                case DravodoreStore.Windows: key += "Windows"; break;
            }
            RulesDialog.Show("GAME INFO", key, new string[] { "CLOSE" }, null);
        }

        public void ShowLeaderboard()
        {
            // When logged in, the player picks leaderboard (0) or achievements (1), and Cancel
            // does nothing. When not logged in, a successful login goes straight to the
            // leaderboard and a failure shows the service's error message.
            if (Gamer.GamerService.IsLoggedIn)
            {
                ChooseBox.Show(new string[] { "Leaderboard", "Achievements", "Cancel" },
                  delegate (int index)
                  {
                      switch (index)
                      {
                          case 0:
                              Gamer.GamerService.OpenLeaderboardUI();
                              break;
                          case 1:
                              Gamer.GamerService.OpenAchievementUI();
                              break;
                      }
                  });
            }
            else
            {
                Gamer.GamerService.Login(
                  delegate (LoginResult result)
                  {
                      Debug.Log("MainScene.ShowLeaderboard() - Login GamerService success");
                      Gamer.GamerService.OpenLeaderboardUI();
                  },
                delegate (ServiceError error)
                {
                    Debug.Log("MainScene.ShowLeaderboard() - Login GamerService failed");
                    MessageBox.Show("Login Error", "Failed to login to " + Gamer.GamerService.ServiceName +
                    " for reason: " + error.ErrorMessage, new string[] { "OK" }, null);
                });
            }
        }

        public void OpenStore()
        {
            // Without the "AdRemover" catalog item no offer is shown, only an error box.
            CatalogItem removeAd = Economy.EconomyService.GetCatalogItem("AdRemover");

            if (removeAd != null)
            {
                SoundPlayer.PlaySound(0);
                // Index 0 buys the item, 1 switches to the premium offer, and -1 from Close does
                // nothing.
                RemoveAdsBox.Show(removeAd.GetPrice("RM"),
                  delegate (int index)
                  {
                      switch (index)
                      {
                          case 0:
                              Economy.EconomyService.PurchaseItem("AdRemover", "RM",
                                  delegate (PurchaseResult result)
                                  {
                                      Debug.Log("Purchase succeeded!");
                                      foreach (PurchasedItem purchasedItem in result.PurchaseData)
                                      {
                                          if (purchasedItem.ItemId == "AdRemover")
                                          {
                                              // The purchase can finish after the menu is gone, so
                                              // the button is touched only while the scene is
                                              // active and the reference is still set.
                                              if (Active && removeAdsButton != null)
                                              {
                                                  removeAdsButton.SetActive(false);
                                              }
                                          }
                                      }
                                      // Runs after any successful purchase result, whether or not
                                      // an "AdRemover" entry was found in it.
                                      GameSettings.UpdateAdState();
                                  },
                                  delegate (ServiceError error)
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
                MessageBox.Show("Purhcase Error", "Can't find catalog product.", new string[] { "OK" }, null);
            }
        }

        public void PremiumUser()
        {
            // Same flow as OpenStore for the "Premium" item; only index 0 starts a purchase.
            CatalogItem removeAd = Economy.EconomyService.GetCatalogItem("Premium");

            if (removeAd != null)
            {
                SoundPlayer.PlaySound(0);
                PremiumUserBox.Show(removeAd.GetPrice("RM"), delegate (int index)
                {
                    if (index == 0)
                    {
                        Economy.EconomyService.PurchaseItem("Premium", "RM",
                                delegate (PurchaseResult result)
                                {
                                    Debug.Log("Purchase succeeded!");
                                    foreach (PurchasedItem purchasedItem in result.PurchaseData)
                                    {
                                        if (purchasedItem.ItemId == "Premium")
                                        {
                                            if (Active && premiumButton != null)
                                            {
                                                premiumButton.SetActive(false);
                                                // Premium also covers ad removal, so both buttons
                                                // hide.
                                                removeAdsButton.SetActive(false);
                                            }
                                        }
                                    }
                                    GameSettings.UpdateAdState();
                                },
                                delegate (ServiceError error)
                                {
                                });
                        return;
                    }
                });
            }
            else
            {
                MessageBox.Show("Purhcase Error", "Can't find catalog product.", new string[] { "OK" }, null);
            }
        }
    }
}
