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
        const float Step = 1f / 60f;

        readonly List<string> scenes = new List<string>();

        public StartTests()
        {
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

        static bool RunUntil(Func<bool> condition, float seconds)
        {
            for (float time = 0f; time < seconds && !condition(); time += Step)
            {
                EngineLoop.Frame(Step);
            }
            return condition();
        }

        // Runs frames until the next scene is loaded and gives its name.
        string NextScene()
        {
            int count = scenes.Count;
            Assert.True(RunUntil(() => scenes.Count > count, 5f), "no scene was loaded");
            return scenes[scenes.Count - 1];
        }

        // A button of the scene that calls the action, clicked through the pointer input.
        static void Press(UnityAction action)
        {
            var go = new GameObject("Button", typeof(RectTransform), typeof(Image), typeof(Button));
            ((RectTransform)go.transform).sizeDelta = new Vector2(100f, 40f);
            go.GetComponent<Button>().onClick.AddListener(action);
            PointerInput.Click(go);
            Object.Destroy(go);
            EngineLoop.Frame(Step);
        }

        // Clicks the button labelled with the text in the open dialog of type T.
        static void Choose<T>(string label) where T : Component
        {
            T dialog = Object.FindObjectOfType<T>();
            Assert.NotNull(dialog);
            Button button = dialog.GetComponentsInChildren<Button>()
                .First(b => b.GetComponentInChildren<TMP_Text>() != null && b.GetComponentInChildren<TMP_Text>().text == label);
            PointerInput.Click(button.gameObject);
            RunUntil(() => dialog == null, 2f);
        }

        static string[] Labels<T>() where T : Component
        {
            return Object.FindObjectOfType<T>().GetComponentsInChildren<Button>()
                .Select(b => b.GetComponentInChildren<TMP_Text>())
                .Where(t => t != null).Select(t => t.text).ToArray();
        }

        static void Launch()
        {
            var screen = new GameObject("LaunchScreen", typeof(RectTransform), typeof(CanvasGroup));
            screen.AddComponent<launchMenu>().mainScene = "mainScene2";
        }

        [Fact]
        public void Launch_HandsOverToTheLanguageChoiceOnAFirstRun_AndToTheMainMenuOnceALanguageWasChosen()
        {
            Launch();
            Assert.Equal("SelectLanguage", NextScene());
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
            var panel = new GameObject("LanguagePanel", typeof(RectTransform)).AddComponent<LanguagePanel>();
            panel.buttonPrefab = buttonPrefab;
            panel.content = panel.transform;
            EngineLoop.Frame(Step);

            Assert.Equal(LocalizationManager.GetAllLanguages(), panel.buttons.Select(b => b.Language).ToList());
            LanguageButton chosen = panel.buttons.Last();
            Assert.Equal(new[] { LocalizationManager.CurrentLanguage }, panel.buttons.Where(b => b.Selected).Select(b => b.Language));
            chosen.GetComponent<Button>().onClick.AddListener(chosen.Select);
            PointerInput.Click(chosen.gameObject);
            Assert.Equal(new[] { chosen }, panel.buttons.Where(b => b.Selected));
            Assert.Equal(chosen.Language, LocalizationManager.CurrentLanguage);
            Assert.Equal(chosen.Code, LocalizationManager.CurrentLanguageCode);

            Press(panel.Continue);
            Assert.Equal("mainScene2", NextScene());

            // The next start goes to the main menu.
            EngineLoop.Reset();
            scenes.Clear();
            Launch();
            Assert.Equal("mainScene2", NextScene());
            Assert.Equal(chosen.Language, LocalizationManager.CurrentLanguage);
        }

        [Fact]
        public void Themes_BecomeReady_AndGiveTheSpritesOfTheChosenThemes()
        {
            new GameObject("EconomySetup", typeof(EconomySetup));
            ThemeManager themes = ThemeManager.Instance;
            Assert.True(RunUntil(() => themes.ThemesAreReady, 3f));
            EngineLoop.Frame(Step);

            Assert.Equal("Heart_1", themes.GetCardFrontTheme(Suit.Heart, 1).name);
            Assert.Equal("Spade_7", themes.GetCardFrontTheme(Suit.Spade, 7).name);
            Assert.Equal("Club_13", themes.GetCardFrontTheme(Suit.Club, 13).name);
            Assert.Null(themes.GetCardFrontTheme(Suit.Club, 14));
            Assert.Equal("Card_0", themes.GetCardBackTheme().name);
            Assert.Equal("Main", themes.GetGameTheme("Main").name);
            Assert.Equal("Mark", themes.GetThemeDeckMark().name);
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
                themes.ReleaseAssets();
                themes.RebuildCardThemes();
                Assert.True(AssetBundleManager.Instance.HasTask());
                Assert.True(RunUntil(() => changed == 1, 3f));
                Assert.False(AssetBundleManager.Instance.HasTask());
                Assert.Same(Resources.Load<Sprite>("AssetBundles/cardfront_b/theme2/Heart_1"), themes.GetCardFrontTheme(Suit.Heart, 1));
                Assert.Same(Resources.Load<Sprite>("AssetBundles/cardfront_s/theme0/Heart_2"), themes.GetCardFrontTheme(Suit.Heart, 2));
                Assert.Same(Resources.Load<Sprite>("AssetBundles/cardbacks/theme1/Card_2"), themes.GetCardBackTheme());
            }
            finally
            {
                ThemeManager.ThemeChanged -= count;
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
            bundles.CreateBundle("test_missing", "deckmark", "theme99");
            bool failed = false;
            bundles.LoadObjects("test_missing", typeof(Sprite), true).Catch(e => failed = true);
            Assert.True(RunUntil(() => failed, 1f));
            Assert.Equal(0, bundles.Count("test_missing"));

            bundles.CreateBundle("test_mark", "deckmark", "theme2");
            bundles.LoadObjects("test_mark", typeof(Sprite), false);
            bundles.CopyAssets("test_mark", "test_copy");
            bundles.RemoveBundle("test_mark");
            Assert.Null(bundles.Get<Sprite>("test_mark", "Mark"));
            Assert.Same(Resources.Load<Sprite>("AssetBundles/deckmark/theme2/Mark"), bundles.GetObjects<Sprite>("test_copy")["Mark"]);
            bundles.RemoveBundle("test_copy");
        }
    }
}
