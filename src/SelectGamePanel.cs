/*
 * Drives the game-selection screen. It tracks the highlighted SelectButton, scrolls the list to
 * it, and turns the Play, Statistics, How-to-play, Daily Challenge, leaderboard, store and
 * purchase buttons into chooser dialogs, scene loads and analytics events. The static
 * activeGameName survives scene reloads, so the first LateUpdate can reselect the same game. The
 * selectionProcessed flag is set while a chooser is pending and cleared by dialog callbacks on
 * cancel or close; most public handlers do nothing while it is set. A check repeated every two
 * seconds keeps the premium and remove-ads buttons in line with ownership and ad state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using I2.Loc;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using CardGameSystem;
using CyveTix.Game;
using CyveTix.Game.UI;
using CyveTix.Game.Data;
using EldeTo;
using EldeTo.Economy;
using ZalveTia;

public class SelectGamePanel : MonoBehaviour
{
    /// <summary>
    /// Static so the chosen name outlives this component. An empty string means nothing has been
    /// chosen yet.
    /// </summary>
    public static string activeGameName = string.Empty;

    public SelectButton activeGame;

    [Header("Audio Clips")]
    public AudioClip selectSound;
    public AudioClip menuSound;
    private AudioSource audioS;

    public StatisticsViewSettings UserStatView;

    public static bool Active;
    public static float scrollX;
    public GameObject removeAdsButton;
    public GameObject premiumButton;

    /// <summary>
    /// Assigned in Start, so SelectButton.Select relies on this panel having started before any
    /// button is clicked.
    /// </summary>
    public static SelectGamePanel Instance { get; private set; }

    public RectTransform scrollviewPosition;
    public bool calculated;
    /// <summary>
    /// Blocks the guarded handlers while a chooser or statistics dialog is pending. A successful
    /// scene load leaves it set.
    /// </summary>
    private bool selectionProcessed = false;

    void OnDestroy()
    {
    }

    void Start()
    {
        Instance = this;

        audioS = GetComponent<AudioSource>();
        // InvokeRepeating finds CheckButtonState by its name string, so renaming that method stops
        // the refresh without a compile error. The first call is immediate, then it repeats every
        // 2 seconds.
        InvokeRepeating("CheckButtonState", 0.0f, 2f);
        GameSettings.SetAdVolume();
    }

    void LateUpdate()
    {
        // Runs once, on the first LateUpdate. Setting calculated back to false would repeat the
        // selection and the scroll.
        if (!calculated)
        {
            calculated = true;

            SelectFirstGame();
        }
    }

    void CheckButtonState()
    {
        // Each button stays visible unless both the owned catalog item and the mediator's matching
        // ad-type removal are true. For example, a Premium owner whose rewarded ads are not
        // removed still sees the Premium button.
        var hasPremiumUser = EconomyService.IsItemOwned("Premium");
        var hasPremium = AdMediator.Mediator.IsAdTypeRemoved(AdMediator.AdType.Rewarded);

        var hasRemoveAds = EconomyService.IsItemOwned("AdRemover");
        var hasAd = AdMediator.Mediator.IsAdTypeRemoved(AdMediator.AdType.Interstitial);

        if (premiumButton != null)
            premiumButton.SetActive(!hasPremium || !hasPremiumUser);

        if (removeAdsButton != null)
            removeAdsButton.SetActive(!hasRemoveAds || !hasAd);
    }

    void SelectFirstGame()
    {
        // With no remembered name the first child button is chosen. Otherwise every button whose
        // label equals the name is selected in turn, so with duplicates the last one wins, and an
        // unmatched name leaves nothing selected.
        if (activeGameName == string.Empty)
        {
            var games = GetComponentsInChildren<SelectButton>();
            if (games != null && games.Length > 0)
            {
                SelectGameNoSound(games[0]);
            }
        }
        else
        {
            var games = GetComponentsInChildren<SelectButton>();
            if (games != null && games.Length > 0)
            {
                for (int i = 0; i < games.Length; i++)
                {
                    if (games[i].GameName == activeGameName)
                    {
                        SelectGameNoSound(games[i]);
                    }
                }
            }
        }
    }


    void PlaySound(AudioClip sound)
    {
        if (audioS != null)
        {
            audioS.PlayOneShot(sound);
        }
    }

    public void SelectGameNoSound(SelectButton game)
    {
        // Same state change as SelectGame but without sound or the HasInfo check, for selection
        // made from code.
        if (activeGame != game)
        {
            if (activeGame != null)
            {
                activeGame.IsSelected = false;
            }

            activeGame = game;
            activeGameName = activeGame.GameName;
            activeGame.IsSelected = true;
        }

        // The scroll runs even when the game was already active, and it requires the button's
        // parent to carry a SelectBox. The content moves so the box sits 150 units in: a box
        // position of 400 gives -250, and a position of 100 gives +50, which is clamped to 0. The
        // lower bound is minus the content width.
        SelectBox box = game.GetBox();
        var pos = new Vector3(Mathf.Clamp(-(box.Position - 150), -scrollviewPosition.sizeDelta.x, 0), 0, 0);
        scrollviewPosition.localPosition = pos;
    }

    public void SelectGame(SelectButton game)
    {
        // Clicking the active game does nothing. A button showing its Info image plays the menu
        // sound and shows the not-available message without changing the selection.
        if (activeGame != game)
        {
            if (game.HasInfo)
            {
                PlaySound(menuSound);
                NotAvailableYetMessage();
            }
            else
            {
                if (activeGame != null)
                {
                    activeGame.IsSelected = false;
                }

                PlaySound(selectSound);

                activeGame = game;
                activeGameName = activeGame.GameName;
                activeGame.IsSelected = true;
            }
        }
    }

    void SelectDifficulty(GameMode[] modes, string[] options, string[] scenes)
    {
        // Set before the chooser appears, so other guarded buttons ignore clicks while it is open.
        selectionProcessed = true;

        ChooseBox.Show(ScriptLocalization.DIFFICULTY_LEVEL,
            options,
            delegate (int selected) {
                // options holds one entry per scene plus Cancel, so Cancel's index equals
                // scenes.Length. Cancel and any negative dismissal index fall to the else branch.
                // The selected value indexes both modes and scenes.
                if (selected >= 0 && selected < scenes.Length)
                {
                    SubmitModeInfo(modes[selected]);
                    UIScene.LoadScene(scenes[selected]);
                }
                else
                {
                    selectionProcessed = false;
                }
            }
        );
    }

    void NotAvailableYetMessage()
    {
        ZalveTia.MessageBox.Show("NOT AVAILABLE", "This game is not available yet, game will be back on next update! If you'll have something to ask, then take a contact our email support@mail.example.", new string[] { "OK" }, null);
    }


    void CanPlay(GameData game, System.Action<int> callback)
    {
        if (game.HasKey("itemId"))
        {
            var itemId = game["itemId"];
            if (!EconomyService.IsItemOwned(itemId))
            {
                var trialCode = PlayerPrefs.GetInt("Trials." + itemId, 1);
                if (trialCode == 1)
                {
                    ChooseBox.Show(game.Name,
                                  new string[] { ScriptLocalization.PLAY_TRIAL, ScriptLocalization.PURCHASE, ScriptLocalization.BECOME_PREMIUM, ScriptLocalization.CANCEL },
                                  delegate (int result) {
                                      switch (result)
                                      {
                                          case 0:
                                              callback(0);
                                              break;
                                          case 1:
                                              callback(1);
                                              break;
                                          case 2:
                                              callback(2);
                                              break;
                                      }
                                  }
                    );
                }
                else
                {
                    ChooseBox.Show(game.Name, new string[] { ScriptLocalization.PURCHASE, ScriptLocalization.BECOME_PREMIUM, ScriptLocalization.CANCEL }, 
                                    delegate (int result) {
                                    switch (result)
                                    {
                                        case 0:
                                            callback(1);
                                            break;
                                        case 1:
                                            callback(2);
                                            break;
                                    }
                                }
                    );
                }
            }
            else
            {
                callback(0);
            }
        }
    }

    void SubmitPageInfo(string page)
    {
        // Sends a Unity Analytics custom event named Page, with the page under the Open key.
        Dictionary<string, object> valueSold = new Dictionary<string, object>();
        valueSold.Add("Open", page);
        UnityEngine.Analytics.Analytics.CustomEvent("Page", valueSold);
    }

    void SubmitModeInfo(GameMode mode)
    {
        if (mode != null)
        {
            Dictionary<string, object> valueSold = new Dictionary<string, object>();
            valueSold.Add("Mode", mode.Id);
            UnityEngine.Analytics.Analytics.CustomEvent("Game", valueSold);
        }
    }

    void PlayGame(GameData game)
    {

        // Scene lookup order: a Scene key on the game itself, otherwise a chooser when there are
        // several modes, otherwise the first mode's Scene. Only modes with a Scene key get a
        // chooser option.
        if (game.HasKey("Scene"))
        {
            SubmitModeInfo(game.GetModeWithIndex(0));

            PlaySound(menuSound);
            UIScene.LoadScene(game["Scene"]);
        }
        else
        {
            if (game.Modes.Count > 1)
            {
                var options = new List<string>();
                var scenes = new List<string>();
                foreach (var mode in game.Modes)
                {
                    if (mode.HasKey("Scene"))
                    {
                        options.Add(Localize(mode.Name.ToUpper()));
                        scenes.Add(mode["Scene"]);
                    }
                }

                options.Add(Localize("CANCEL"));
                SelectDifficulty(game.Modes.ToArray(), options.ToArray(), scenes.ToArray());
            }
            else
            {
                var mode = game.GetModeWithIndex(0);
                if (mode != null && mode.HasKey("Scene"))
                {
                    SubmitModeInfo(mode);

                    PlaySound(menuSound);
                    UIScene.LoadScene(mode["Scene"]);
                }
            }
        }
    }

    public void PlayButton()
    {
        // Does not set selectionProcessed itself. IsChallengeMode is cleared first, so a normal
        // launch is not treated as a challenge. GameTrial.CanPlay answers 0 to play, 1 to open the
        // store and 2 for the premium offer.
        if (activeGame != null && !selectionProcessed)
        {
            GameManager.IsChallengeMode = false;
            CyveTix.Game.Data.GameData game = CyveTix.Game.Data.GameSystem.GetGameWithName(activeGame.GameName);
            if (game != null)
            {
                GameTrial.CanPlay(game, delegate (int result) {
                    switch (result)
                    {
                        case 0:
                            PlayGame(game);
                            break;
                        case 1:
                            PlaySound(menuSound);
                            OpenStore();
                            break;
                        case 2:
                            PlaySound(menuSound);
                            GameSettings.PremiumUser();
                            break;
                    }
                }
                );
            }
        }
    }

    private string TimeToString(System.TimeSpan time)
    {
        // Only hours, minutes and seconds are formatted, so days are dropped: 1 day 2 h 3 m 4 s
        // shows as 02:03:04.
        return string.Format("{0:00}:{1:00}:{2:00}", time.Hours, time.Minutes, time.Seconds);
    }

    public void ShowStatistics(GameMode mode)
    {
        var settings = mode.StatView;
        if (settings != null)
        {
            // Entries alternate between a stat name and its formatted value. A stat with no value
            // data is left out entirely, which keeps the pairs aligned.
            var data = new List<string>();

            foreach (var stat in settings.stats)
            {
                var value = mode.GetStatisticsValueData(stat.ValueId);
                if (value != null)
                {
                    data.Add(stat.Name);
                    data.Add(value.ToValue((int)stat.StatValue));
                }
            }

            // The mode name is added to the title only when the game has more than one mode.
            if (mode.Game.Modes.Count == 1)
            {
                GameStatisticView.Show(mode.Game.Name, data.ToArray(),
                  delegate (int index) {
                      selectionProcessed = false;
                  }
                );
            }
            else
            {
                GameStatisticView.Show(mode.Game.Name + " - " + mode.Name, data.ToArray(),
                 delegate (int index) {
                     selectionProcessed = false;
                 }
                );
            }
        }
    }

    public void ShowUserStatistics()
    {
        // Not guarded by selectionProcessed, and the analytics event is sent even when
        // UserStatView is unset and nothing is shown. The money balance comes first as a COINS
        // pair, followed by the stats listed in UserStatView, read from the game system.
        SubmitPageInfo("UserStatistic");

        var settings = UserStatView;
        if (settings != null)
        {
            var data = new List<string>();

            data.Add("COINS");
            data.Add(MoneyManager.Instance.Money.ToString());

            foreach (var stat in settings.stats)
            {
                var value = GameSystem.GetStatisticsValueData(stat.ValueId);
                if (value != null)
                {
                    data.Add(stat.Name);
                    data.Add(value.ToValue((int)stat.StatValue));
                }
            }

            PlaySound(selectSound);
            GameStatisticView.Show(ScriptLocalization.USER_STATISTICS, data.ToArray(),
              delegate (int index) {
                  selectionProcessed = false;
              }
            );
        }
    }

    public void ShowStatistics(GameData game)
    {
        var settings = game.StatView;
        if (settings != null)
        {
            var data = new List<string>();

            foreach (var stat in settings.stats)
            {
                var value = game.GetStatisticsValueData(stat.ValueId);
                if (value != null)
                {
                    data.Add(stat.Name);
                    data.Add(value.ToValue((int)stat.StatValue));
                }
            }

            GameStatisticView.Show(game.Name, data.ToArray(),
              delegate (int index) {
                  selectionProcessed = false;
              }
            );
        }
    }

    private string Localize(string value)
    {
        // Falls back to the key itself when there is no translation, so untranslated mode names
        // still show in upper case.
        string translation = I2.Loc.ScriptLocalization.Get(value);
        return string.IsNullOrEmpty(translation) ? value : translation;
    }

    public void SelectStatisticGameMode(GameData game)
    {
        // A single mode opens its statistics directly, without setting selectionProcessed.
        // Otherwise the options are the modes, then GAME_TOTAL at index Modes.Count, then CANCEL.
        // For example, 3 modes give 5 options and a ChooseBox, while 4 modes give 6 and the
        // scrolling box.
        if (game.Modes.Count == 1)
        {
            ShowStatistics(game.Modes[0]);
        }
        else
        {
            var options = new List<string>();
            for (int i = 0; i < game.Modes.Count; i++)
            {
                options.Add(Localize(game.Modes[i].Name.ToUpper()));
            }
            options.Add(ScriptLocalization.GAME_TOTAL);
            options.Add(ScriptLocalization.CANCEL);
            selectionProcessed = true;
            if (options.Count > 5)
            {
                // Width and Height are static. They are set just for this Show and put back to 400
                // afterwards, so later boxes use that size.
                ChooseBoxScroll.Width = 600;
                ChooseBoxScroll.Height = 550;
                ChooseBoxScroll.Show(game.Name + " " + ScriptLocalization.Statistic, options.ToArray(),
                  delegate (int selected) {
                      // Indexes below Modes.Count pick a mode, Modes.Count picks the game total,
                      // and Cancel or a dismissal clears the flag.
                      if (selected >= 0 && selected < game.Modes.Count)
                      {
                          ShowStatistics(game.Modes[selected]);
                      }
                      else if (selected == game.Modes.Count)
                      {
                          ShowStatistics(game);
                      }
                      else
                      {
                          selectionProcessed = false;
                      }
                  }
                 );
                ChooseBoxScroll.Width = 400;
                ChooseBoxScroll.Height = 400;
            }
            else
            {
                ChooseBox.Width = 600;
                ChooseBox.Show(game.Name + " " + ScriptLocalization.Statistic, options.ToArray(),
                    delegate (int selected) {
                        if (selected >= 0 && selected < game.Modes.Count)
                        {
                            ShowStatistics(game.Modes[selected]);
                        }
                        else if (selected == game.Modes.Count)
                        {
                            ShowStatistics(game);
                        }
                        else
                        {
                            selectionProcessed = false;
                        }
                    }
                );
                ChooseBox.Width = 400;
            }
        }
    }

    public void SelectStatisticsButton()
    {
        if (!selectionProcessed)
        {
            // Assumes activeGame is set, which the first LateUpdate normally ensures.
            var game = GameSystem.GetGameWithName(activeGame.GameName);
            if (game != null)
            {
                SelectStatisticGameMode(game);
            }
        }
    }

    public void SelectDailyChallengeButton()
    {
        // The analytics event fires before the guard, so it is sent even when the click is
        // ignored.
        SubmitPageInfo("DailyChallenge");
        if (!selectionProcessed)
        {
            PlaySound(menuSound);

            if (GameStateManager.Instance.HasSavedChallengeGame())
            {
                // The choices are 0 to abort (delete the save and open the challenge scene), 1 to
                // resume in the saved mode's scene, and 2 to cancel with no action. A resume whose
                // mode is gone or has no Scene shows an error, then deletes the save and opens the
                // challenge scene.
                ChooseBox.Show(ScriptLocalization.DAILY_CHALLENGE_NOT_FINISHED, new string[] { ScriptLocalization.ABORT_CHALLENGE, ScriptLocalization.RESUME_CHALLENGE, ScriptLocalization.CANCEL },
                  (index) =>
                  {
                      switch (index)
                      {
                          case 0:
                              GameStateManager.Instance.DeleteSavedChallengeGame(true);
                              UIScene.LoadScene("CGS_DailyChallenge");
                              break;
                          case 1:
                              var mode = GameSystem.GetModeWithId(GameStateManager.Instance.GetSavedChallengeGameId());
                              if (mode != null && mode.HasKey("Scene"))
                              {
                                  GameManager.IsChallengeMode = true;
                                  UIScene.LoadScene(mode["Scene"]);
                              }
                              else
                              {
                                  ZalveTia.MessageBox.Show(ScriptLocalization.LOADING_ERROR, "Invalid save game data. Need to abort challenge.", new string[] { "OK" }, (choice) =>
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
    }

    public void SelectOptionsButton()
    {
        if (!selectionProcessed)
        {
            SoundPlayer.PlaySound(SoundPlayer.SOUND.BUTTON_CLICK);
            UIScene.LoadScene("CGS_SettingsScene");
        }
    }

    void ShowHowToPlay(GameData game)
    {
        // Rules on the game take precedence, and the second button, index 1, starts its DemoScene
        // with AutoPlay on. Without game rules, a single mode shows its own rules. Several modes
        // get a chooser whose last entry, Cancel, is excluded by selected < options.Count - 1.
        if (game.HasKey("Rules"))
        {
            if (game.HasKey("DemoScene"))
            {
                RulesDialog.Show(game.Name, game["Rules"], new string[] { ScriptLocalization.CLOSE, ScriptLocalization.WATCH_DEMO }, 
                    delegate (int index) {
                        if (index == 1)
                        {
                            GameManager.AutoPlay = true;
                            GameManager.IsChallengeMode = false;
                            var scene = game["DemoScene"];
                            UIScene.LoadScene(scene);
                        }                      
                    }
                );
            }
            else
            {
                RulesDialog.Show(game.Name, game["Rules"], new string[] { ScriptLocalization.CLOSE },
                   delegate (int index) {
                   }
                 );
            }
        }
        else
        {
            if (game.Modes.Count == 1)
            {
                ShowHowToPlay(game.Modes[0]);
            }
            else
            {
                var options = new List<string>(game.GetModeNames());
                options.Add(ScriptLocalization.CANCEL);
                for (int i = 0; i < options.Count; i++)
                {
                    options[i] = Localize(options[i].ToUpper());
                }

                ChooseBox.Show(ScriptLocalization.DIFFICULTY_LEVEL, options.ToArray(),
                 delegate (int selected) {
                     if (selected >= 0 && selected < (options.Count - 1))
                     {
                         ShowHowToPlay(game.Modes[selected]);
                     }
                 }
                );
            }

        }
    }

    void ShowHowToPlay(GameMode mode)
    {
        string title = mode.Game.Name + " - " + mode.Name;

        // The demo button appears only when DemoScene is present and non-empty. Rules is read
        // without a HasKey check in both branches.
        if (mode.HasKey("DemoScene") && !string.IsNullOrEmpty(mode["DemoScene"]))
        {
            RulesDialog.Show(title, mode["Rules"], new string[] { ScriptLocalization.CLOSE, ScriptLocalization.WATCH_DEMO },
                       delegate (int index) {
                           if (index == 1)
                           {
                               GameManager.AutoPlay = true;
                               GameManager.IsChallengeMode = false;
                               var scene = mode["DemoScene"];
                               UIScene.LoadScene(scene);
                           }
                       }
               );
        }
        else
        {
            RulesDialog.Show(title, mode["Rules"], new string[] { ScriptLocalization.CLOSE },
                delegate (int index) {
                }
              );
        }
    }

    public void HowToPlay()
    {
        if (!selectionProcessed)
        {
            var game = GameSystem.GetGameWithName(activeGame.GameName);
            if (game != null)
            {
                ShowHowToPlay(game);
            }
        }
    }

    public void SelectHomeButton()
    {
        if (!selectionProcessed)
        {
            PlaySound(menuSound);
            UIScene.LoadScene("mainScene2");
        }
    }

    public void SelectThemeButton()
    {
        SubmitPageInfo("SelectTheme");

        if (!selectionProcessed)
        {
            PlaySound(menuSound);
            UIScene.LoadScene("CGS_ThemeSelection");
        }
    }

    public void HelpInfo()
    {
        if (!selectionProcessed)
        {
            // Builds a per-store, per-language resource name that is then read as UTF-8. For
            // example, Google Play with language code en gives VersionInfo_GooglePlay_en. Any
            // other store value gives VersionInfo__en.
            var file = "VersionInfo_";
            switch (EconomySettings.Settings.Store)
            {
                case DravodoreStore.AppleStore:
                    file += "AppleStore";
                    break;
                case DravodoreStore.GooglePlay:
                    file += "GooglePlay";
                    break;
                case DravodoreStore.Amazon:
                    file += "Amazon";
                    break;
                case DravodoreStore.Windows:
                    file += "Windows";
                    break;
            }
            file += "_" + I2.Loc.LocalizationManager.CurrentLanguageCode;

            RulesDialog.Show(ScriptLocalization.GAME_INFO, file, System.Text.Encoding.UTF8, new string[] {ScriptLocalization.CLOSE }, null);
        }
    }

    public void ShowLeaderboard()
    {
        if (!selectionProcessed)
        {
            // When signed in, choice 0 opens leaderboards and choice 1 opens achievements.
            // Otherwise it logs in; on success it opens the leaderboard directly, and on failure
            // it shows the service's error message.
            if (EldeTo.Gamer.GamerService.IsLoggedIn )
            {
                ChooseBox.Show(new string[] { ScriptLocalization.LEADERBOARDS, ScriptLocalization.ACHIEVEMENTS, ScriptLocalization.CANCEL },
                  delegate (int index) {
                      switch (index)
                      {
                          case 0:
                              EldeTo.Gamer.GamerService.OpenLeaderboardUI();
                              break;
                          case 1:
                              EldeTo.Gamer.GamerService.OpenAchievementUI();
                              break;
                      }
                  }
                );
                
            }
            else
            {
                EldeTo.Gamer.GamerService.Login(
                  delegate (LoginResult result) {
                      EldeTo.Gamer.GamerService.OpenLeaderboardUI();
                  },
                  delegate (ServiceError error)
                  {
                      ZalveTia.MessageBox.Show("Login Error", "Failed to login to " + EldeTo.Gamer.GamerService.ServiceName + " for reason: " + error.ErrorMessage, new string[] { "OK" }, null);
                  }
                );
            }
        }
    }

    public void OpenStore()
    {
        // As with the daily challenge, the analytics event is sent before the guard. The panel
        // then opens for currency RM with the Games, Items and Coins categories.
        SubmitPageInfo("OpenStore");
        if (!selectionProcessed)
        {
            PlaySound(menuSound);
            EldeTo.Purchase.PurchasePanel.Show(new string[] { "RM" }, new string[] { "Games", "Items", "Coins" }, null);
        }
    }

    public void OpenRemoveAds()
    {
        if (!selectionProcessed)
        {
            var product = EldeTo.Economy.EconomyService.GetCatalogItem("AdRemover");
            if (product != null)
            {
                // Choice 0 buys the ad remover with RM, choice 1 moves to the premium offer, and
                // other indexes do nothing.
                RemoveAdsBox.Show(product.GetPrice("RM"), delegate (int index) {
                    switch (index)
                    {
                        case 0:
                            EldeTo.Economy.EconomyService.PurchaseItem("AdRemover", "RM",
                               delegate (PurchaseResult result) {
                                   // The button is hidden only when the result contains AdRemover
                                   // and the static Active flag is set. GameSettings.UpdateAdState
                                   // runs after every successful purchase. The error callback is
                                   // empty, so a failed purchase changes nothing on screen.
                                   foreach (var item in result.PurchaseData)
                                   {
                                       if (item.ItemId == "AdRemover")
                                       {
                                           if (Active)
                                           {
                                               if (removeAdsButton != null)
                                                   removeAdsButton.SetActive(false);
                                           }
                                       }
                                   }
                                   GameSettings.UpdateAdState();
                               },
                               delegate (ServiceError error) {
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
                ZalveTia.MessageBox.Show("Purhcase Error", "Can't find catalog product.", new string[] { "OK" }, null);
            }
        }
    }

    public void PremiumUser()
    {
        if (!selectionProcessed)
        {
            var product = EldeTo.Economy.EconomyService.GetCatalogItem("Premium");
            if (product != null)
            {
                PremiumUserBox.Show(product.GetPrice("RM"), delegate (int index) {
                    // Only choice 0 purchases; any other index just closes the offer.
                    if (index == 0)
                    {
                        EldeTo.Economy.EconomyService.PurchaseItem("Premium", "RM", 
                          delegate (PurchaseResult result) {
                              foreach(var item in result.PurchaseData)
                              {
                                  if( item.ItemId == "Premium")
                                  {
                                      if (Active)
                                      {
                                          // The remove-ads button is hidden only inside the
                                          // premiumButton null check, so with no premium button
                                          // assigned, neither button is hidden here.
                                          if (premiumButton != null)
                                          {
                                              premiumButton.SetActive(false);

                                              if (removeAdsButton != null)
                                                  removeAdsButton.SetActive(false);
                                          }
                                      }
                                  }
                              }

                              GameSettings.UpdateAdState();
                          },
                          delegate (ServiceError error){
                          });
                    }
                });
            }
            else
            {
                ZalveTia.MessageBox.Show("Purhcase Error", "Can't find catalog product.", new string[] { "OK" }, null);
            }
        }
    }
}
