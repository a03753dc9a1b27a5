/*
 * Tests drive the start of the game through the engine loop. Each test builds the objects it needs
 * as bare GameObjects, clicks them through PointerInput or presses keys, then advances frames with
 * EngineLoop until the expected scene has loaded or the dialog has closed. A handler subscribed in
 * the constructor records every loaded scene name in a shared list. NextScene watches that list to
 * detect a new load, and later assertions read it in full. Helpers find dialogs by component type
 * and buttons by their label. Some tests write a challenge save into dataPath or set static flags
 * such as GameManager.AutoPlay and TestPaysNextPurchase, and the tests reset AutoPlay themselves.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CardGameSystem;
using CardGameSystem.Theme;
using CyveTix.Game.Asset;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    // The start: launch screen, themes, language choice, main menu and game select menu.
    public class StartTests : EngineTest
    {
        /// <summary>
        /// One frame at 60 frames per second, about 0.0167 s; a time limit of 5 s passed to
        /// RunUntil therefore means about 300 frames at most.
        /// </summary>
        const float Step = 1f / 60f;

        /// <summary>
        /// Scene names in load order, filled by OnSceneLoaded; tests compare its length or content
        /// to prove that no extra scene was loaded.
        /// </summary>
        readonly List<string> scenes = new List<string>();

        public StartTests()
        {
            // xUnit creates one instance per test, so each test records its own loads; Dispose
            // removes the handler so the static event stops feeding the list of a finished test
            // and stops holding this instance.
            SceneManager.sceneLoaded += OnSceneLoaded;
        }

        public override void Dispose()
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
            base.Dispose();
        }

        void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            scenes.Add(scene.name);
        }

        /// <summary>
        /// Checks the condition before each frame, advances by Step until it holds or the elapsed
        /// time reaches the limit, then checks once more; a condition already true returns at once
        /// without running a frame, and a false result is left to the caller to assert or ignore.
        /// </summary>
        static bool RunUntil(Func<bool> condition, float seconds)
        {
            for (float time = 0f; time < seconds && !condition(); time += Step)
            {
                EngineLoop.Frame(Step);
            }
            return condition();
        }

        // Runs frames until the next scene is loaded and its fade in has ended; gives its name.
        string NextScene()
        {
            // Only loads after this count are seen, so a scene that loaded before the call, for
            // example during the click's own frame, is not detected; the callers rely on the load
            // coming later.
            int count = scenes.Count;
            Assert.True(RunUntil(() => scenes.Count > count, 5f), "no scene was loaded");
            // With several loads in the wait, only the newest name is returned.
            EngineLoop.Run(1f);
            return scenes[scenes.Count - 1];
        }

        // A button of the scene that calls the action, clicked through the pointer input.
        static void Press(UnityAction action)
        {
            // The temporary button gets a 100 by 40 rect and an Image, the graphic that a UI
            // raycast hits, so PointerInput can click it like a real button.
            var go = new GameObject("Button", typeof(RectTransform), typeof(Image), typeof(Button));
            ((RectTransform)go.transform).sizeDelta = new Vector2(100f, 40f);
            go.GetComponent<Button>().onClick.AddListener(action);
            PointerInput.Click(go);
            // Destroy is deferred to the end of the frame; the frame after it removes the button
            // and lets the action's first effects run.
            Object.Destroy(go);
            EngineLoop.Frame(Step);
        }

        // The label of a button: its text, else its name.
        static string Label(Button button)
        {
            // GetComponentInChildren also looks at the button's own object and skips inactive
            // components, so a hidden text falls back to the object's name.
            TMP_Text text = button.GetComponentInChildren<TMP_Text>();
            return text != null ? text.text : button.name;
        }

        static string[] Labels<T>() where T : Component
        {
            // Lists the labels of the active buttons under the first T found, in hierarchy order;
            // without any T the call on null throws.
            return Object.FindObjectOfType<T>().GetComponentsInChildren<Button>().Select(Label).ToArray();
        }

        // Clicks the button with the label in the open dialog of type T, and lets the dialog close.
        static void Choose<T>(string label) where T : Component
        {
            T dialog = Object.FindObjectOfType<T>();
            Assert.NotNull(dialog);
            // First throws if no active button carries the label, which fails the test with the
            // dialog's actual labels unchecked.
            Button button = dialog.GetComponentsInChildren<Button>().First(b => Label(b) == label);
            PointerInput.Click(button.gameObject);
            // Unity's overloaded == makes a destroyed dialog compare equal to null; the result is
            // not asserted, so a dialog still open after 2 s is noticed only by later checks.
            RunUntil(() => dialog == null, 2f);
        }

        static void Launch()
        {
            var screen = new GameObject("LaunchScreen", typeof(RectTransform), typeof(CanvasGroup));
            // The tests expect this scene name after the launch whenever a language has already
            // been chosen.
            screen.AddComponent<launchMenu>().mainScene = "mainScene2";
        }

        [Fact]
        public void Launch_HandsOverToTheLanguageChoiceOnAFirstRun_AndToTheMainMenuOnceALanguageWasChosen()
        {
            Launch();
            Assert.Equal("SelectLanguage", NextScene());
            // Themes must be ready by the time the language scene has faded in.
            Assert.True(ThemeManager.Instance.ThemesAreReady);

            // The language scene lists the languages with the current one selected.
            var template = new GameObject("LanguageButton", typeof(RectTransform), typeof(Image), typeof(Button));
            var selection = new GameObject("Selection", typeof(RectTransform), typeof(Image));
            var title = new GameObject("Title", typeof(RectTransform), typeof(TextMeshProUGUI));
            selection.transform.SetParent(template.transform);
            title.transform.SetParent(template.transform);
            var buttonPrefab = template.AddComponent<LanguageButton>();
            buttonPrefab.selectionImage = selection.GetComponent<Image>();
            buttonPrefab.textTitle = title.GetComponent<TextMeshProUGUI>();
            var panel = new GameObject("LanguagePanel", typeof(RectTransform), typeof(VerticalLayoutGroup)).AddComponent<LanguagePanel>();
            panel.buttonPrefab = buttonPrefab;
            panel.content = panel.transform;
            // One frame lets the panel build its buttons before the list is checked.
            EngineLoop.Frame(Step);

            // One button per language, in the same order as the localization data, and exactly one
            // selected: the current language.
            Assert.Equal(LocalizationManager.GetAllLanguages(), panel.buttons.Select(b => b.Language).ToList());
            Assert.Equal(new[] { LocalizationManager.CurrentLanguage }, panel.buttons.Where(b => b.Selected).Select(b => b.Language));
            LanguageButton chosen = panel.buttons.First(b => !b.Selected);
            // The text is read before the switch, so a changed CANCEL afterwards shows that the
            // translations were swapped along with the language.
            string cancel = ScriptLocalization.CANCEL;
            // The test wires Select to the button itself, so the click reaches it through the
            // normal Button path.
            chosen.GetComponent<Button>().onClick.AddListener(chosen.Select);
            PointerInput.Click(chosen.gameObject);
            Assert.Equal(new[] { chosen }, panel.buttons.Where(b => b.Selected));
            Assert.Equal(chosen.Language, LocalizationManager.CurrentLanguage);
            Assert.Equal(chosen.Code, LocalizationManager.CurrentLanguageCode);
            Assert.NotEqual(cancel, ScriptLocalization.CANCEL);

            Press(panel.Continue);
            Assert.Equal("mainScene2", NextScene());

            // The next start goes to the main menu.
            EngineLoop.Reset();
            // The handler is subscribed again after the reset and the list emptied, so the second
            // launch is checked from a clean record; the chosen language must survive the reset.
            SceneManager.sceneLoaded += OnSceneLoaded;
            scenes.Clear();
            Launch();
            Assert.Equal("mainScene2", NextScene());
            Assert.Equal(chosen.Language, LocalizationManager.CurrentLanguage);

            // The help text is the one of the chosen language.
            Press(MainMenu().HelpInfo);
            Assert.Equal(ScriptLocalization.GAME_INFO, Object.FindObjectOfType<RulesDialog>().textTitle.text);
            // The help dialog must show the second line of the version info text for the chosen
            // language code; the resource name is built from the code, e.g. a code "de" reads
            // VersionInfo_GooglePlay_de.
            Assert.Contains(Resources.Load<TextAsset>("VersionInfo_GooglePlay_" + chosen.Code).text.Split('\n')[1],
                Object.FindObjectOfType<RulesDialog>().GetComponentsInChildren<UIText>().Select(t => t.text));
        }

        [Fact]
        public void LanguageButtonAndDropdown_SwitchOnlyToLanguagesOfTheData()
        {
            List<string> languages = LocalizationManager.GetAllLanguages();
            var button = new GameObject("Language", typeof(RectTransform)).AddComponent<SetLanguage>();
            button._Language = "Klingon";
            button.ApplyLanguage();
            // After a name that the data lacks, the current language is expected to be the first
            // one of the data.
            Assert.Equal(languages[0], LocalizationManager.CurrentLanguage);
            button._Language = languages.Last();
            button.ApplyLanguage();
            Assert.Equal(languages.Last(), LocalizationManager.CurrentLanguage);

            var dropdown = new GameObject("Languages", typeof(RectTransform), typeof(Dropdown), typeof(SetLanguageDropdown)).GetComponent<Dropdown>();
            Assert.Equal(languages, dropdown.options.Select(o => o.text).ToList());
            // The dropdown selects the current language on creation; after the button chose the
            // last language, a list of 3 languages gives value 2.
            Assert.Equal(languages.Count - 1, dropdown.value);
            // An out of range index such as -1 is expected to leave the first language current.
            dropdown.onValueChanged.Invoke(-1);
            Assert.Equal(languages[0], LocalizationManager.CurrentLanguage);
        }

        static MainScene2 MainMenu()
        {
            var menu = new GameObject("MainMenu", typeof(RectTransform)).AddComponent<MainScene2>();
            // The menu shows or hides both objects depending on purchases, so every menu built
            // here gets them.
            menu.premiumButton = new GameObject("Premium", typeof(RectTransform));
            menu.removeAdsButton = new GameObject("RemoveAds", typeof(RectTransform));
            return menu;
        }

        // The persistent objects of the launch scene that the purchases rest on.
        static void Services()
        {
            new GameObject("GameSettings", typeof(GameSettings));
            new GameObject("AdMediator", typeof(AdMediator.HouseAdMediator), typeof(GameAdListener), typeof(AdMediator.Mediator));
            new GameObject("ServiceManager", typeof(EldeTo.Services.LocalUserService), typeof(EldeTo.Services.PlayFabService),
                typeof(EldeTo.Services.UnityIAPService), typeof(EldeTo.Services.LocalGamerService), typeof(EldeTo.ServiceManager));
            // A second of frames lets the settings, ad and service objects start before a purchase
            // is tried.
            EngineLoop.Run(1f);
        }

        [Fact]
        public void MainMenu_ButtonsReachTheirScenesAndDialogs()
        {
            var buttons = new (Func<MainScene2, UnityAction>, string)[]
            {
                (m => m.SelectPlay, "SelectGame"), (m => m.SelectStatistics, "CGS_GameStatistics"),
                (m => m.SelectTheme, "CGS_ThemeSelection"), (m => m.SelectOptions, "CGS_SettingsScene")
            };
            foreach (var (button, scene) in buttons)
            {
                // Each action is pressed on a fresh menu; these four loads are the four scenes
                // counted at the end, so the dialogs opened afterwards must load nothing.
                Press(button(MainMenu()));
                Assert.Equal(scene, NextScene());
            }

            MainScene2 menu = MainMenu();
            Press(menu.HelpInfo);
            Assert.Equal(ScriptLocalization.GAME_INFO, Object.FindObjectOfType<RulesDialog>().textTitle.text);
            Choose<RulesDialog>(ScriptLocalization.CLOSE);

            Press(menu.ShowGameExit);
            // The exit box offers 4 buttons, and RATE NOW opens exactly one URL.
            Assert.Equal(4, Labels<ZalveTia.MessageBox>().Length);
            Choose<ZalveTia.MessageBox>(ScriptLocalization.Get("RATE NOW"));
            Assert.Single(Application.openedURLs);

            Press(menu.OpenStore);
            // The store's Premium button leads on to the premium box.
            Choose<RemoveAdsBox>("Premium");
            Assert.NotNull(Object.FindObjectOfType<PremiumUserBox>());
            Assert.Equal(4, scenes.Count);
        }

        [Fact]
        public void MainMenu_HidesThePremiumAndRemoveAdsButtons_OnceTheirItemsArePaid()
        {
            Services();
            MainScene2 menu = MainMenu();
            // One frame lets the menu start and read the purchase state; nothing is paid yet, so
            // both buttons show.
            EngineLoop.Frame(Step);
            Assert.True(menu.premiumButton.activeSelf && menu.removeAdsButton.activeSelf);

            // The store declines an unpaid purchase: both stay.
            Press(menu.PremiumUser);
            Choose<PremiumUserBox>("Purchase");
            // Three seconds give the store time to answer before the buttons are checked.
            EngineLoop.Run(3f);
            Assert.True(menu.premiumButton.activeSelf && menu.removeAdsButton.activeSelf);

            // Each button goes once its own item is paid (and its ads are removed), and stays away.
            UnityEngine.Purchasing.StandardPurchasingModule.TestPaysNextPurchase = true;
            Press(menu.PremiumUser);
            Choose<PremiumUserBox>("Purchase");
            EngineLoop.Run(3f);
            Assert.False(menu.premiumButton.activeSelf);
            // Buying premium hides only its own button; the remove ads button stays.
            Assert.True(menu.removeAdsButton.activeSelf);

            UnityEngine.Purchasing.StandardPurchasingModule.TestPaysNextPurchase = true;
            Press(menu.OpenStore);
            Choose<RemoveAdsBox>("Purchase");
            EngineLoop.Run(3f);
            // After remove ads is paid both are hidden, so the premium button stays away.
            Assert.False(menu.premiumButton.activeSelf || menu.removeAdsButton.activeSelf);
        }

        [Fact]
        public void FirstMainMenu_ListsTheSolitaireGames_AndResumesASavedChallenge()
        {
            // Same setup as MainMenu, but for the first menu type.
            MainScene Menu()
            {
                var menu = new GameObject("MainMenu", typeof(RectTransform)).AddComponent<MainScene>();
                menu.premiumButton = new GameObject("Premium", typeof(RectTransform));
                menu.removeAdsButton = new GameObject("RemoveAds", typeof(RectTransform));
                return menu;
            }
            Press(Menu().SelectPlay);
            var games = CyveTix.Game.Data.GameSystem.GetGamesWithType("Solitaire").Select(g => g.Name).ToList();
            // The Solitaire games in data order, followed by the three fixed buttons.
            Assert.Equal(games.Concat(new[] { "CANCEL", "MORE GAMES", "RATE" }), Labels<ChooseDialog>());
            // The back key answers as CANCEL: the dialog goes, and nothing starts or opens.
            Input.PressKey(KeyCode.Escape);
            Assert.True(RunUntil(() => Object.FindObjectOfType<ChooseDialog>() == null, 2f));
            Assert.Empty(scenes);
            Assert.Empty(Application.openedURLs);

            // A challenge save whose GameId names a game; the resumed scene name is CGS_ followed
            // by that id.
            File.WriteAllText(Path.Combine(dataPath, GameStateManager.ChallengeGameFilename), "{\"GameId\":\"Klondike_Draw3\"}\n");
            Press(Menu().SelectDailyChallenge);
            Choose<ChooseBox>(ScriptLocalization.RESUME_CHALLENGE);
            Assert.Equal("CGS_Klondike_Draw3", NextScene());
            Assert.True(GameManager.IsChallengeMode);

            // A tap on a game starts it, not a challenge; a game without a scene of its own in its first mode.
            Press(Menu().SelectPlay);
            Choose<ChooseDialog>("Klondike");
            // Klondike has no scene of its own, so its first mode, Draw 1, is loaded, and not as a
            // challenge.
            Assert.Equal("CGS_Klondike_Draw1", NextScene());
            Assert.False(GameManager.IsChallengeMode);

            // How to play: a picked game shows its rules, and its demo plays on request.
            Press(Menu().HowToPlay);
            Choose<ChooseDialog>("Spider");
            Assert.Equal("Spider", Object.FindObjectOfType<RulesDialog>().textTitle.text);
            Choose<RulesDialog>("WATCH DEMO");
            Assert.Equal("CGS_Spider_Suit1", NextScene());
            Assert.True(GameManager.AutoPlay);
            // AutoPlay is static and would make later games play themselves, so it is switched off
            // here.
            GameManager.AutoPlay = false;
        }

        static SelectGamePanel SelectMenu(params string[] games)
        {
            // Hierarchy per game: Content, then a Box with SelectBox, then a button object named
            // after the game with inactive Info, Selection and Continue images and a Name text
            // holding the game; SelectButton is added last, once its children exist.
            var root = new GameObject("SelectGame", typeof(RectTransform));
            var content = new GameObject("Content", typeof(RectTransform));
            content.transform.SetParent(root.transform);
            foreach (string game in games)
            {
                var box = new GameObject("Box", typeof(RectTransform), typeof(SelectBox));
                box.transform.SetParent(content.transform);
                var button = new GameObject(game, typeof(RectTransform));
                button.transform.SetParent(box.transform);
                foreach (string part in new[] { "Info", "Selection", "Continue" })
                {
                    var child = new GameObject(part, typeof(RectTransform), typeof(Image));
                    child.transform.SetParent(button.transform);
                    child.SetActive(false);
                }
                var label = new GameObject("Name", typeof(RectTransform), typeof(TextMeshProUGUI));
                label.transform.SetParent(button.transform);
                label.GetComponent<TextMeshProUGUI>().text = game;
                button.AddComponent<SelectButton>();
            }
            var panel = root.AddComponent<SelectGamePanel>();
            // The content rect is handed to the panel as its scroll position; one frame then lets
            // the panel set up its boxes.
            panel.scrollviewPosition = (RectTransform)content.transform;
            EngineLoop.Frame(Step);
            return panel;
        }

        static void SelectGame(SelectGamePanel menu, string game)
        {
            SelectButton button = menu.GetComponentsInChildren<SelectButton>().First(b => b.GameName == game);
            Press(button.Select);
            Assert.True(button.IsSelected);
            // The chosen name is kept in a static field, which is how a newly built menu still
            // knows the last choice.
            Assert.Equal(game, SelectGamePanel.activeGameName);
        }

        [Fact]
        public void SelectMenu_PlaysTheChosenGame_InTheChosenDifficulty()
        {
            SelectGamePanel menu = SelectMenu("Klondike", "Color Sudoku");
            SelectGame(menu, "Klondike");
            Press(menu.PlayButton);
            // Klondike offers its two draw modes before it starts.
            Assert.Equal(new[] { "DRAW 1", "DRAW 3", "CANCEL" }, Labels<ChooseBox>());
            Choose<ChooseBox>("DRAW 3");
            Assert.Equal("CGS_Klondike_Draw3", NextScene());
            Assert.False(GameManager.IsChallengeMode);

            // The choice is kept when the menu comes back; a game with a scene of its own starts at once.
            menu = SelectMenu("Klondike", "Color Sudoku");
            // The new menu restores the selection from the static name, without a click.
            Assert.True(menu.activeGame.GameName == "Klondike" && menu.activeGame.IsSelected);
            SelectGame(menu, "Color Sudoku");
            Press(menu.PlayButton);
            // Color Sudoku has its own scene, so no mode box appears.
            Assert.Equal("CGS_ColorSudoku", NextScene());
        }

        [Fact]
        public void SelectMenu_ButtonsReachTheirScenesAndDialogs()
        {
            var buttons = new (Func<SelectGamePanel, UnityAction>, string)[]
            {
                (m => m.SelectOptionsButton, "CGS_SettingsScene"), (m => m.SelectHomeButton, "mainScene2"),
                (m => m.SelectThemeButton, "CGS_ThemeSelection"), (m => m.SelectDailyChallengeButton, "CGS_DailyChallenge")
            };
            foreach (var (button, scene) in buttons)
            {
                // A fresh menu per button, so each press starts from the same state.
                Press(button(SelectMenu("Klondike")));
                Assert.Equal(scene, NextScene());
            }

            SelectGamePanel menu = SelectMenu("Klondike");
            SelectGame(menu, "Klondike");
            Press(menu.SelectStatisticsButton);
            Choose<ChooseBox>(ScriptLocalization.GAME_TOTAL);
            Assert.Equal("Klondike", Object.FindObjectOfType<GameStatisticView>().textTitle.text);
            // The statistics view must have exactly one button, and clicking it closes the view.
            Choose<GameStatisticView>(Labels<GameStatisticView>().Single());

            // How to play: the rules of the chosen mode, and its demo.
            Press(menu.HowToPlay);
            Choose<ChooseBox>("DRAW 1");
            Assert.Equal("Klondike - Draw 1", Object.FindObjectOfType<RulesDialog>().textTitle.text);
            Choose<RulesDialog>(ScriptLocalization.WATCH_DEMO);
            Assert.Equal("CGS_Klondike_Draw1", NextScene());
            Assert.True(GameManager.AutoPlay);
            GameManager.AutoPlay = false;

            // A saved daily challenge that names no game: resuming it drops the save.
            File.WriteAllText(Path.Combine(dataPath, GameStateManager.ChallengeGameFilename), "{\"GameId\":\"Unknown\"}\n");
            menu = SelectMenu("Klondike");
            Press(menu.SelectDailyChallengeButton);
            Choose<ChooseBox>(ScriptLocalization.RESUME_CHALLENGE);
            Choose<ZalveTia.MessageBox>("OK");
            Assert.Equal("CGS_DailyChallenge", NextScene());
            Assert.False(GameStateManager.Instance.HasSavedChallengeGame());
        }

        [Fact]
        public void SelectMenu_ABoughtGameIsPlayedOnceAsATrial_ThenOnlyOfferedForSale()
        {
            SelectGamePanel menu = SelectMenu("Fifteens");
            SelectGame(menu, "Fifteens");
            Press(menu.PlayButton);
            // A paid game not yet tried offers the trial first, then purchase, premium and cancel.
            Assert.Equal(new[] { ScriptLocalization.PLAY_TRIAL, ScriptLocalization.PURCHASE, ScriptLocalization.BECOME_PREMIUM, ScriptLocalization.CANCEL },
                Labels<ChooseBox>());
            Choose<ChooseBox>(ScriptLocalization.PLAY_TRIAL);
            Assert.Equal("CGS_Fifteens", NextScene());
            // The game uses up the trial when it starts.
            GameTrial.AddTrial(CyveTix.Game.Data.GameSystem.GetGameWithName("Fifteens"));

            menu = SelectMenu("Fifteens");
            Press(menu.PlayButton);
            // With the trial used, only purchase, premium and cancel remain.
            Assert.Equal(new[] { ScriptLocalization.PURCHASE, ScriptLocalization.BECOME_PREMIUM, ScriptLocalization.CANCEL }, Labels<ChooseBox>());
            Choose<ChooseBox>(ScriptLocalization.BECOME_PREMIUM);
            Assert.NotNull(Object.FindObjectOfType<PremiumUserBox>());
            Choose<PremiumUserBox>("Close");
            Press(menu.PlayButton);
            Choose<ChooseBox>(ScriptLocalization.CANCEL);
            EngineLoop.Run(1f);
            // Premium, close and cancel load nothing, so the trial scene is the only load of the
            // test.
            Assert.Equal(new[] { "CGS_Fifteens" }, scenes);
        }

        [Fact]
        public void Themes_BecomeReady_AndGiveTheSpritesOfTheChosenThemes()
        {
            // The economy setup starts the theme loading; up to three seconds are allowed before
            // the themes count as ready.
            new GameObject("EconomySetup", typeof(EconomySetup));
            ThemeManager themes = ThemeManager.Instance;
            Assert.True(RunUntil(() => themes.ThemesAreReady, 3f));
            EngineLoop.Frame(Step);

            Assert.Equal("Heart_1", themes.GetCardFrontTheme(Suit.Heart, 1).name);
            Assert.Equal("Spade_7", themes.GetCardFrontTheme(Suit.Spade, 7).name);
            Assert.Equal("Club_13", themes.GetCardFrontTheme(Suit.Club, 13).name);
            // Fronts are named after suit and rank, ranks 1 to 13; rank 14 gives null.
            Assert.Null(themes.GetCardFrontTheme(Suit.Club, 14));
            Assert.Equal("Card_0", themes.GetCardBackTheme().name);
            Assert.Equal("Main", themes.GetGameTheme("Main").name);
            Assert.Equal("Mark", themes.GetThemeDeckMark().name);
            // The expected ids are one above the index: index 1 gives BTheme2, index 3 gives
            // GameTheme4.
            Assert.Equal("BTheme2", themes.GetCardBThemeItemId(1));
            Assert.Equal("GameTheme4", themes.GetGameThemeId(3));

            // Another front and back theme: the new variants are loaded and the views are told.
            int changed = 0;
            ThemeChanged count = () => changed++;
            ThemeManager.ThemeChanged += count;
            try
            {
                themes.CardThemeFront = 2;
                themes.CardBackTheme = 6;
                // Releasing and rebuilding queues an asset bundle task; the views must be told
                // exactly once, when it has ended.
                themes.ReleaseAssets();
                themes.RebuildCardThemes();
                Assert.True(AssetBundleManager.Instance.HasTask());
                Assert.True(RunUntil(() => changed == 1, 3f));
                Assert.False(AssetBundleManager.Instance.HasTask());
                // Assert.Same checks that the sprites are the very objects in Resources under
                // these paths, not copies.
                Assert.Same(Resources.Load<Sprite>("AssetBundles/cardfront_b/theme2/Heart_1"), themes.GetCardFrontTheme(Suit.Heart, 1));
                Assert.Same(Resources.Load<Sprite>("AssetBundles/cardfront_s/theme1/Heart_2"), themes.GetCardFrontTheme(Suit.Heart, 2));
                Assert.Same(Resources.Load<Sprite>("AssetBundles/cardbacks/theme1/Card_2"), themes.GetCardBackTheme());
            }
            finally
            {
                ThemeManager.ThemeChanged -= count;
                // The finally block resets both themes to 0 and waits for the reload, so later
                // tests see the default sprites even when an assert failed.
                themes.CardThemeFront = 0;
                themes.CardBackTheme = 0;
                themes.RebuildCardThemes();
                RunUntil(() => !AssetBundleManager.Instance.HasTask(), 3f);
            }
        }

        [Fact]
        public void AssetBundles_AMissingVariantIsRefused_AndARemovedKeyHoldsNothing()
        {
            var bundles = AssetBundleManager.Instance;
            // A variant with no assets: loading must fail through Catch within a second and leave
            // the key empty.
            bundles.CreateBundle("test_missing", "deckmark", "theme99");
            bool failed = false;
            bundles.LoadObjects("test_missing", typeof(Sprite), true).Catch(e => failed = true);
            Assert.True(RunUntil(() => failed, 1f));
            Assert.Equal(0, bundles.Count("test_missing"));

            bundles.CreateBundle("test_mark", "deckmark", "theme2");
            bundles.LoadObjects("test_mark", typeof(Sprite), false);
            // The copy keeps its sprites after the source key is removed, while the removed key
            // yields null.
            bundles.CopyAssets("test_mark", "test_copy");
            bundles.RemoveBundle("test_mark");
            Assert.Null(bundles.Get<Sprite>("test_mark", "Mark"));
            Assert.Same(Resources.Load<Sprite>("AssetBundles/deckmark/theme2/Mark"), bundles.GetObjects<Sprite>("test_copy")["Mark"]);
            bundles.RemoveBundle("test_copy");
        }
    }
}
