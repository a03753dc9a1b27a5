/*
 * Builds each screen's panel in code under an inactive holder, then drives it frame by frame
 * through EngineLoop and PointerInput and checks what it shows and saves. Scene and Prefab create
 * the component, let a caller's setup fill chosen fields, and then let Wire fill every other unset
 * serialized reference by reflection through Make. Only after that is the holder activated, so the
 * components wake with complete references. The constructor and Dispose both call Forget, which
 * resets the static inventory, the selected purchase and cloud services and the pay flag. This
 * keeps one test's purchases and logins out of the next.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CardGameSystem;
using CardGameSystem.Theme;
using CyveTix.Game.Data;
using CyveTix.Game.UI;
using EldeTo;
using EldeTo.Cloud;
using EldeTo.Economy;
using EldeTo.Purchase;
using EldeTo.Services;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    // The daily challenge calendar, the statistics screen, theme selection and the settings menu.
    public class ScreensTests : EngineTest
    {
        /// <summary>
        /// One frame at 60 frames per second; Frames and Click advance the engine in steps of this
        /// size.
        /// </summary>
        const float Step = 1f / 60f;

        public ScreensTests()
        {
            // Clears whatever an earlier test left in the shared static state before this test
            // connects its own inventory.
            Forget();
            GameManager.IsChallengeMode = false;
            // Economy and theme calls below go through this connected inventory; StartServices
            // connects it again once the services exist.
            Inventory.Connect("player");
        }

        public override void Dispose()
        {
            // The shared state is reset before the engine is torn down by the base class.
            Forget();
            base.Dispose();
        }

        static void Forget()
        {
            // Disconnects before clearing the static inventories, so no connected inventory is
            // left outside the cleared collection.
            Inventory.Disconnect();
            Inventory.inventories.Clear();
            PurchaseService.SelectService(null);
            CloudService.SelectService(null);
            // With this false the store leaves a purchase unpaid; a test sets it true just before
            // the purchase it wants paid.
            StandardPurchasingModule.TestPaysNextPurchase = false;
        }

        // A scene's panel as the editor wires it: every reference left unset gets an object of its own (a UI
        // element, so with an Image beside a component that draws nothing), sprite lists get 31 sprites, other
        // lists 4 entries. The scene's other objects wake before the panel, which is returned awake.
        static T Scene<T>(Action<T> setup = null) where T : Component
        {
            var scene = new GameObject("Scene", typeof(RectTransform));
            // While the scene is inactive, adding components and filling their fields wakes
            // nothing.
            scene.SetActive(false);
            T component = Build(scene.transform, setup);
            // Made objects go under the scene, beside the panel, rather than inside it.
            Wire(component, scene.transform);
            // Moving the panel after the objects that Wire created under the same parent is what
            // lets them wake before it.
            component.transform.SetAsLastSibling();
            scene.SetActive(true);
            return component;
        }

        // A prefab asset: active itself, but under an inactive holder, so only its copies wake.
        static T Prefab<T>(Action<T> setup = null) where T : Component
        {
            // The holder is never activated, so the returned component and its wired children stay
            // asleep; only instantiated copies placed elsewhere run.
            var holder = new GameObject("Prefabs", typeof(RectTransform));
            holder.SetActive(false);
            T component = Build(holder.transform, setup);
            // Unlike Scene, references are made under the prefab itself, so a copy of it carries
            // copies of them.
            Wire(component, component.transform);
            return component;
        }

        /// <summary>
        /// Creates the object under an inactive parent; setup runs before Wire, and because Wire
        /// fills only empty fields, everything setup assigns is kept.
        /// </summary>
        static T Build<T>(Transform parent, Action<T> setup) where T : Component
        {
            var go = new GameObject(typeof(T).Name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            T component = go.AddComponent<T>();
            setup?.Invoke(component);
            return component;
        }

        /// <summary>
        /// Fills the serialized fields of the component's own classes, walking base types until it
        /// reaches a type in a UnityEngine namespace or TMPro; types with no namespace are
        /// included.
        /// </summary>
        static void Wire(Component component, Transform parent)
        {
            // The && binds before ||, so a type with a null namespace is always walked, and a
            // named one only if it is neither UnityEngine nor TMPro.
            for (Type type = component.GetType(); type.Namespace == null || !type.Namespace.StartsWith("UnityEngine") && type.Namespace != "TMPro"; type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // The fields Unity serializes: public or marked SerializeField, and neither
                    // NonSerialized nor readonly.
                    if ((field.IsPublic || field.IsDefined(typeof(SerializeField))) && !field.IsNotSerialized && !field.IsInitOnly)
                    {
                        object value = field.GetValue(component);
                        // The element type of an array or List<T> field; any other field type
                        // gives null and is handled as a single reference.
                        Type element = field.FieldType.IsArray ? field.FieldType.GetElementType()
                            : field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition() == typeof(List<>) ? field.FieldType.GetGenericArguments()[0] : null;
                        // Only a null or empty collection is filled, so a list that setup has
                        // filled stays as it is.
                        if (element != null && (value == null || ((ICollection)value).Count == 0))
                        {
                            // For example, a Sprite list gets 31 new sprites, a List<int> gets
                            // four zeros, and a List<string> gets an empty list, because string is
                            // neither a value type nor makeable.
                            int count = element == typeof(Sprite) ? 31 : element.IsValueType || Makeable(element) ? 4 : 0;
                            Array items = Array.CreateInstance(element, count);
                            // The loop does not run for value types, so their four entries keep
                            // the default value.
                            for (int i = 0; i < count && !element.IsValueType; i++)
                            {
                                items.SetValue(Make(element, parent, field.Name + i), i);
                            }
                            // A List is built with its constructor that takes a sequence, copying
                            // the filled array.
                            field.SetValue(component, field.FieldType.IsArray ? items : Activator.CreateInstance(field.FieldType, items));
                        }
                        else if (element == null && (value == null || value.Equals(null)) && Makeable(field.FieldType))
                        {
                            // The Equals(null) test also catches a UnityEngine.Object that has
                            // been destroyed, which the plain null comparison misses.
                            field.SetValue(component, Make(field.FieldType, parent, field.Name));
                        }
                    }
                }
            }
        }

        static bool Makeable(Type type)
        {
            // Abstract component types, and types such as strings or ScriptableObjects, are not
            // makeable, so those fields stay null.
            return type == typeof(Sprite) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) && !type.IsAbstract;
        }

        static object Make(Type type, Transform parent, string name)
        {
            if (type == typeof(Sprite))
            {
                // A sprite over a new 1x1 texture, named after the field and index so it can be
                // told apart.
                Sprite sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0f, 0f, 1f, 1f), Vector2.zero);
                sprite.name = name;
                return sprite;
            }
            var go = new GameObject(name, typeof(RectTransform));
            // Every made object lives under the given parent with a RectTransform, so UI
            // components can be added to it.
            go.transform.SetParent(parent, false);
            if (type == typeof(GameObject))
            {
                return go;
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                // A Transform or RectTransform field gets the new object's own transform instead
                // of a second component.
                return go.transform;
            }
            if (!typeof(Graphic).IsAssignableFrom(type))
            {
                // The Image gives a non-drawing control such as a Button something to draw and hit
                // with the pointer; a Graphic type is left alone because it draws itself.
                go.AddComponent<Image>();
            }
            // An existing component of the type is reused, for instance the Image just added when
            // the field's type is Image.
            Component component = go.GetComponent(type) ?? go.AddComponent(type);
            // The made component gets its own references in turn, built as children of its object.
            Wire(component, go.transform);
            return component;
        }

        static void Frames(float seconds)
        {
            // Runs the engine for the given time in 1/60 s frames, so one second is 60 frames.
            EngineLoop.Run(seconds, Step);
        }

        static void Click(Component control)
        {
            // One frame before the click lets newly created controls start first, and a second
            // after it gives animations and closing dialogs time to finish.
            EngineLoop.Frame(Step);
            PointerInput.Click(control.gameObject);
            Frames(1f);
        }

        static Button Labelled(Component dialog, string label)
        {
            // Matches the exact text of a button's first TMP_Text; First throws if no button
            // carries the label.
            return dialog.GetComponentsInChildren<Button>().First(b => b.GetComponentInChildren<TMP_Text>()?.text == label);
        }

        /// <summary>
        /// Plays through the calendar with days 1 to 10 of one month solved and day 11 selected.
        /// </summary>
        [Fact]
        public void DailyChallenge_MonthShowsItsSolvedDays_AndPlayStartsTheDaysGameWithItsSeed()
        {
            // As GameSettings sets it up for each user.
            ChallengeManager.Instance.Setup(2010, 40);
            // Completes the first ten days of the month, which is exactly the count the first
            // jewel needs.
            for (int day = 1; day <= 10; day++)
            {
                ChallengeManager.Instance.Complete(new DateTime(2020, 2, day));
            }
            ChallengeManager.SelectedDate = new DateTime(2020, 2, 11);

            // The day slot prefab stays asleep under its holder; the month panel fills its grid
            // with copies of it.
            MonthPanel month = Scene<MonthPanel>(m => m.daySlotPrefab = Prefab<DaySlot>());
            // Half a second lets the panel build its grid and open the jewel dialog.
            Frames(0.5f);

            // 1 February 2020 is a Saturday; the grid's weeks begin on Monday.
            DaySlot[] slots = month.slotContent.GetComponentsInChildren<DaySlot>();
            // Six weeks of seven days. With a Monday-first grid and the month starting on a
            // Saturday, slots 0 to 4 belong to the month before, so day N is slot N + 4: slot 14
            // is day 10 (solved) and slot 15 is day 11 (selected, not solved).
            Assert.Equal(42, slots.Length);
            Assert.Equal(DaySlotState.NotActiveMonth, slots[4].State);
            Assert.Equal(DaySlotState.Solved, slots[14].State);
            Assert.Equal(DaySlotState.ActiveMonth, slots[15].State);
            Assert.Equal(ScriptLocalization.UNSOLVED, month.solveText.text);

            // Ten solved days of the month earn the first jewel.
            JewelDialog jewel = Object.FindObjectOfType<JewelDialog>();
            // Jewel slots show sprites from the panel's jewel list in order; the first is earned
            // and the second is still empty.
            Assert.Same(month.jewelList[0], month.jewel1.GetComponent<Image>().sprite);
            Assert.Same(month.jewelEmptySprite, month.jewel2.GetComponent<Image>().sprite);
            // Click waits a second, long enough for the dialog's object to be destroyed, which
            // Unity's null comparison then reports.
            Click(jewel.transform.Find("Close"));
            Assert.True(jewel == null);

            // Selecting slot 14 picks day 10, which is solved, so the status text changes.
            slots[14].Selected();
            Assert.Equal(ScriptLocalization.SOLVED, month.solveText.text);
            // A month with fewer solved days has no jewel.
            month.NextMonth();
            // The month title is the localized month name followed by the year.
            Assert.Equal(ScriptLocalization.March + " 2020", month.dateText.text);
            Assert.Same(month.jewelEmptySprite, month.jewel1.GetComponent<Image>().sprite);
            // Going back to the first month and selecting day 10 makes that day the one whose seed
            // is checked.
            month.PrevMonth();
            month.SelectDay(10);

            // The shown game name is read before the scene changes, to compare with the mode that
            // gets loaded.
            string game = month.gameNameText.text;
            month.PlayChallenge();
            // Three seconds are enough for the game scene to load and become active.
            Frames(3f);
            Assert.True(GameManager.IsChallengeMode);
            Assert.Equal(GameUtil.DateTimeToSeed(new DateTime(2020, 2, 10)), GameManager.ChallengeSeed);
            // Game scenes are named "CGS_" followed by the mode id, so the mode is found from the
            // active scene's name.
            GameMode mode = GameSystem.GetModeWithId(SceneManager.GetActiveScene().name.Substring("CGS_".Length));
            Assert.Equal(game, mode.Game.Name.ToUpper());
        }

        /// <summary>
        /// One string per statistics row, its label and value joined by a space, in the order the
        /// panel shows them.
        /// </summary>
        static string[] Rows(StatisticsPanel panel)
        {
            return panel.contentPanel.GetComponentsInChildren<StatisticItemPanel>().Select(r => r.Text + " " + r.Value).ToArray();
        }

        /// <summary>
        /// Records one win and one loss in mode 0 after a local login, then checks the statistics
        /// screen, clearing and saving.
        /// </summary>
        [Fact]
        public void Statistics_ShowTheSelectedGamesModes_AndAreClearedAndSaved()
        {
            new GameObject("GameSettings", typeof(GameSettings));
            // The start's services object, its login question answered with play (a local profile).
            var login = GameHost.Program.CreateServices().GetComponent<LoginController2>();
            // Four seconds give the services time to ask the login question; button 0 answers it
            // with local play.
            Frames(4f);
            Click(Object.FindObjectOfType<EldeTo.Login.PFLoginOrPlay>().buttons[0]);
            // One win of 100 seconds and one loss in mode 0 give 2 played, 1 solved, a 50 % win
            // rate and a best time of 00:01:40.
            GameStatisticsManager.Instance.SetWin(0, TimeSpan.FromSeconds(100), 500, 80, 2);
            GameStatisticsManager.Instance.SetLost(0, TimeSpan.FromSeconds(30));

            StatisticsPanel panel = Scene<StatisticsPanel>();
            Frames(0.5f);
            Assert.Equal(login.Profile.Name, panel.textUserName.text);
            // The panel makes one game button for each entry of the view menu's data.
            Assert.Equal(GameStatisticViewMenu.ViewMenu.ViewData.Length, panel.buttonsPanel.childCount);
            Assert.Equal("Klondike", panel.textGameName.text);
            Assert.Equal(new[] { "Draw 1", "Draw 3" }, panel.contentPanel.GetComponentsInChildren<StatisticTitlePanel>().Select(t => t.Text));
            // Draw 1 shows the recorded games, while Draw 3, never played, shows zeros.
            Assert.Equal(new[] { "PLAYED 2", "SOLVED 1", "WIN RATE 50 %", "BEST TIME 00:01:40", "PLAYED 0", "SOLVED 0", "WIN RATE 0 %", "BEST TIME 00:00:00" }, Rows(panel));

            panel.ClearStats();
            // Clearing asks first; only the YES answer clears the figures.
            Click(Labelled(Object.FindObjectOfType<ChooseMessageBox>(), "YES"));
            // The rows stay, eight as before, but their values are reset.
            Assert.Equal("PLAYED 0", Rows(panel)[0]);
            Assert.Equal(8, Rows(panel).Length);
            var saved = new CardGameSystem.GameStatistics();
            // Cleared statistics are written to the user data key "GameStatsG0"; the first entry
            // of its "Statistics" array is parsed back to check the stored game count.
            saved.FromJsonString(new JSON(EconomyService.GetUserDataString("GameStatsG0")).ToArray<string>("Statistics")[0]);
            Assert.Equal(0, saved.GameCount);

            // The second game button switches the panel to that game's modes.
            panel.buttonsPanel.GetChild(1).GetComponent<StatisticGameButton>().Selected();
            Frames(0.1f);
            Assert.Equal("Double Klondike", panel.textGameName.text);

            // One game's figures, as the game selection shows them.
            GameStatisticView view = GameStatisticView.Show("Klondike", new[] { "PLAYED", "2", "SOLVED", "1" }, null);
            // Show takes label and value pairs, so only every second string appears as a value.
            Assert.Equal(new[] { "2", "1" }, view.contentPanel.GetComponentsInChildren<DataView>().Select(d => d.Value));
        }

        // The launch scene's economy set-up and services, then the store's answer: unpaid, unless the test pays.
        static void StartServices()
        {
            // EconomySetup, then one object holding the store, PlayFab and the service manager, as
            // the launch scene has them.
            new GameObject("EconomySetup", typeof(EconomySetup));
            new GameObject("Services", typeof(UnityIAPService), typeof(PlayFabService), typeof(ServiceManager));
            CloudService.SelectService(PlayFabService.Name);
            // One frame lets the new services start before the inventory is connected again on top
            // of them.
            EngineLoop.Frame(Step);
            Inventory.Connect("player");
        }

        // The theme selection scene, opening on the tab of the given view.
        static ThemeSelectionPanel ThemeScreen(ThemeSelectionPanel.ViewState view, Action<ThemeSelectionPanel> setup = null)
        {
            // Everything is assigned in setup, which runs before Wire, so Wire keeps these objects
            // and fills only what is left.
            return Scene<ThemeSelectionPanel>(p =>
            {
                var tab = (ThemeSelectionButton)Make(typeof(ThemeSelectionButton), p.transform, "Tab");
                // The one tab carries the requested view, so the panel opens on it.
                tab.viewState = (int)view;
                Make(typeof(TextMeshProUGUI), tab.transform, "Text");
                p.selectionButtons = new[] { tab };
                var scroll = (SnapScrollRect)Make(typeof(SnapScrollRect), p.transform, "Scroll");
                // The viewport and content are built by hand under the scroll rect; item panels
                // are created under the content.
                scroll.viewport = (RectTransform)Make(typeof(RectTransform), scroll.transform, "Viewport");
                scroll.content = (RectTransform)Make(typeof(RectTransform), scroll.viewport, "Content");
                p.ContentPanel = scroll.content;
                // The front item prefab gets a slot and a crown image with CrownSize; the back and
                // background prefabs are left entirely to Wire.
                p.themeFItemPanel = Prefab<ThemeFItemPanel>(f =>
                {
                    Make(typeof(ThemeFItemSlot), f.transform, "Slot");
                    f.selectionCrown = (Image)Make(typeof(Image), f.transform, "Crown");
                    f.selectionCrown.gameObject.AddComponent<CrownSize>();
                });
                p.themeBItemPanel = Prefab<ThemeBItemPanel>();
                p.themeBackgPanel = Prefab<ThemeGamePanel>();
                // The caller's setup runs last, so it can add or replace any of the fields above.
                setup?.Invoke(p);
            });
        }

        static void Buy(Action select)
        {
            // Selecting an item that is not owned opens the purchase dialog instead of applying
            // it.
            select();
            ThemePurchaseDialog dialog = Object.FindObjectOfType<ThemePurchaseDialog>();
            Click(Labelled(dialog, ScriptLocalization.Get("BUY")));
            // The dialog closes after BUY whether the store pays or not; what the purchase changed
            // is checked by the caller.
            Assert.True(dialog == null);
        }

        [Fact]
        public void Themes_AnOwnedCardFrontIsApplied_AnUnownedOneOnlyOncePaid()
        {
            // Opens the card front tab with three fronts and applies an owned front, then one that
            // is not owned, unpaid and then paid.
            StartServices();
            ThemeSelectionPanel screen = ThemeScreen(ThemeSelectionPanel.ViewState.CardFrontTheme);
            Frames(1.5f);
            ThemeFItemPanel[] fronts = screen.ContentPanel.GetComponentsInChildren<ThemeFItemPanel>();
            // Three fronts numbered 0 to 2; the name shown is one higher than the number, so front
            // 1 is "Card Front 2".
            Assert.Equal(new[] { "0", "1", "2" }, fronts.Select(f => f.numText.text));
            Assert.Equal("Card Front 2", fronts[1].nameText.text);
            // No loading task is still running once the items are built.
            Assert.Equal(0, screen.Tasks);

            // Front 1 is owned, so selecting it applies it at once and moves the selection mark to
            // it.
            fronts[1].ThemeSelected(0);
            Assert.Equal(1, ThemeManager.Instance.CardThemeFront);
            Assert.True(fronts[1].selectionMark.enabled);
            Assert.False(fronts[0].selectionMark.enabled);

            Buy(() => fronts[2].ThemeSelected(0));
            // Front index 2 is the item "FTheme3"; without payment it stays unowned and the
            // applied front stays 1.
            Assert.False(EconomyService.IsItemOwned("FTheme3"));
            Assert.Equal(1, ThemeManager.Instance.CardThemeFront);

            // Only the next purchase is paid; the same path now makes the front owned and applies
            // it.
            StandardPurchasingModule.TestPaysNextPurchase = true;
            Buy(() => fronts[2].ThemeSelected(0));
            Assert.Equal(2, ThemeManager.Instance.CardThemeFront);
            Assert.True(fronts[2].selectionMark.enabled);
        }

        [Fact]
        public void Themes_AnOwnedTableIsSwitchedTo_AndEachTableKeepsItsDeckMark()
        {
            // Builds a colour-themed table image, the mark selector and a background switcher,
            // then switches tables and changes one table's deck mark.
            StartServices();
            var main = ScriptableObject.CreateInstance<ThemeAssets>();
            main.ItemName = "Main";
            var colours = ScriptableObject.CreateInstance<ThemeColorList>();
            // The table's colour follows this list: white is entry 1, and after table 0 is chosen
            // it becomes entry 0, black.
            colours.colors = new[] { Color.black, Color.white, Color.yellow, Color.yellow };
            Image table = Scene<ThemeImageColor>(c =>
            {
                c.gameObject.AddComponent<Image>();
                c.Assets = main;
                c.ColorList = colours;
            }).GetComponent<Image>();
            Assert.Equal(Color.white, table.color);
            // The mark selector has to be in the scene, because the tables' mark images take their
            // sprites from it.
            Scene<ThemeMarkSelector>();
            ThemeSwitcher background = null;
            ThemeSelectionPanel screen = ThemeScreen(ThemeSelectionPanel.ViewState.BackgroundTheme, p =>
            {
                background = (ThemeSwitcher)Make(typeof(ThemeSwitcher), p.transform, "Background");
                // The switcher draws with this material, whose main texture is checked after the
                // switch.
                background.material = new Material((Shader)null);
                background.themeAssets = main;
                p.themeSwitchers = new[] { background };
            });
            Frames(2f);
            ThemeGamePanel[] tables = screen.ContentPanel.GetComponentsInChildren<ThemeGamePanel>();
            // Four table themes are listed, and all of them have finished loading.
            Assert.Equal(4, tables.Length);
            Assert.Equal(0, screen.Tasks);

            tables[0].SelectTheme();
            Frames(2f);
            Assert.Equal(0, ThemeManager.Instance.ThemeIndex);
            Assert.Equal(Color.black, table.color);
            // Table 0 uses the sprite "GameTheme1" of the "Main" asset bundle; its texture becomes
            // the background material's main texture.
            Assert.Same(CyveTix.Game.Asset.AssetBundleManager.Instance.Get<Sprite>("GameTheme1", "Main").texture, background.material.GetTexture("_MainTex"));

            // Table 2 is not owned and the purchase is left unpaid, so the theme index stays 0.
            Buy(() => tables[2].SelectTheme());
            Frames(1f);
            Assert.Equal(0, ThemeManager.Instance.ThemeIndex);

            // Each table keeps its own deck mark: table 2 moves on to mark 3, while table 1 keeps
            // mark 1.
            tables[2].SelectNextMark();
            Assert.Equal(3, ThemeManager.Instance.GetThemeSelectedDeckMark(2));
            Assert.Equal(1, ThemeManager.Instance.GetThemeSelectedDeckMark(1));
            Assert.Same(ThemeMarkSelector.Instance.Get(3), tables[2].markImage.sprite);
        }

        [Fact]
        public void Settings_AreSavedOnLeavingTheMenu_AndReadBackOnTheNextStart()
        {
            // The main scene is loaded first, so leaving the settings returns to it.
            UIScene.LoadScene("mainScene2");
            Frames(1.5f);
            UIScene.LoadScene("CGS_SettingsScene");
            Frames(1.5f);
            SettingsMenu menu = Scene<SettingsMenu>();
            ZalveTia.VolumeController volume = Scene<ZalveTia.VolumeController>();
            Assert.True(menu.toggleAutoPlay.isOn);
            Assert.False(menu.toggleLeftHand.isOn);
            // The stored opacity starts at 180 on a 0 to 255 scale; the slider shows it as a
            // fraction of 255.
            Assert.Equal(180, (int)Math.Round(menu.sliderOpaque.normalizedValue * 255));

            menu.toggleLeftHand.isOn = true;
            // Half of 255 is 127.5, which the settings store as 127.
            menu.sliderOpaque.normalizedValue = 0.5f;
            volume.soundVolumeSlider.normalizedValue = 0.25f;
            // SoundValueChanged is called here to take in the slider's new value.
            volume.SoundValueChanged();
            // Leaving through GoHome saves the settings and loads the main scene.
            menu.GoHome();
            Frames(1.5f);
            Assert.Equal("mainScene2", SceneManager.GetActiveScene().name);
            Assert.Equal(127, UIModalDialog.Opaque);

            // A new start of the game.
            Application.Quit();
            // Quitting and resetting the engine keeps what was saved, so newly built menus read
            // the stored values back.
            EngineLoop.Reset();
            menu = Scene<SettingsMenu>();
            volume = Scene<ZalveTia.VolumeController>();
            Assert.True(menu.toggleLeftHand.isOn);
            Assert.Equal(127, GameControlSettings.BackgroundOpaque);
            Assert.Equal(0.25f, volume.soundVolumeSlider.normalizedValue);

            List<string> languages = LocalizationManager.GetAllLanguages();
            // The dropdown lists every language the localization knows, in the same order.
            Assert.Equal(languages, menu.dropdownLanguage.options.Select(o => o.text));
            menu.dropdownLanguage.value = languages.Count - 1;
            // LanguageChanged is called with the same index as the dropdown, which switches the
            // current language.
            menu.LanguageChanged(languages.Count - 1);
            Assert.Equal(languages.Last(), LocalizationManager.CurrentLanguage);

            // SetDefault undoes the saved changes, restoring the left-hand setting and the opacity
            // of 180.
            menu.SetDefault();
            Assert.False(menu.toggleLeftHand.isOn);
            Assert.Equal(180, GameControlSettings.BackgroundOpaque);
        }
    }
}
