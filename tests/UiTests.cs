/*
 * These tests step the engine frame by frame through EngineLoop and check the shell's UI. They
 * cover message, choose, notify and wait dialogs, scene loading with history and the back key,
 * statistics values saved across an engine reset, and grid, auto-size and motion helpers.
 * RunUntil, Buttons and Label read dialogs the way a player would. Rect and Near build and compare
 * layout objects. Each test creates the objects it needs, but the modal-open flag and the scene
 * history are static and carry over between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CardGameSystem;
using CyveTix.Game.Data;
using CyveTix.Game.UI;
using EldeTo;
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
    // The shell's dialogs and scene navigation, and the UI helpers: statistics values, motion and layout.
    public class UiTests : EngineTest
    {
        /// <summary>
        /// One 60 fps frame. RunUntil and the single-frame calls advance time by this amount.
        /// </summary>
        const float Step = 1f / 60f;
        /// <summary>
        /// Reaches the non-public instance fields m_BackButton and m_PersistentCalls that NewsScene
        /// wires by hand.
        /// </summary>
        const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

        /// <summary>
        /// Advances frames until the condition holds or the given seconds of game time pass, then
        /// checks the condition once more. The result is true only if it was met within the limit,
        /// so 2 seconds allows about 120 frames.
        /// </summary>
        static bool RunUntil(Func<bool> condition, float seconds)
        {
            for (float time = 0f; time < seconds && !condition(); time += Step)
            {
                EngineLoop.Frame(Step);
            }
            return condition();
        }

        /// <summary>
        /// Takes the first TMP_Text under the button, so a button is expected to carry one label.
        /// </summary>
        static string Label(Component button)
        {
            return button.GetComponentInChildren<TMP_Text>().text;
        }

        // The open dialog's buttons that a player sees, in screen order (top to bottom, left to right).
        static Button[] Buttons(Component dialog)
        {
            // Rounding y keeps buttons on one row together despite float noise, so they sort by x.
            // y is sorted descending because it grows upward in world space.
            return dialog.GetComponentsInChildren<Button>()
                .OrderByDescending(b => Math.Round(b.transform.position.y)).ThenBy(b => b.transform.position.x).ToArray();
        }

        [Fact]
        public void MessageBox_ShowsItsButtonsInARow_AnswersThePressedIndexOnce_AndIsGone()
        {
            var answers = new List<int>();
            // Kept so the end of the test can check that the modal flag returns to its earlier
            // state, whatever that was.
            bool wasOpen = UIModalDialog.IsOpen;
            MessageDialog.Show(null, "Restore Items", "Restore your purchases?", new[] { "YES", "NO", "LATER" }, answers.Add);
            // One frame lets the dialog be built before FindObjectOfType looks it up.
            EngineLoop.Frame(Step);
            ZalveTia.MessageBox box = Object.FindObjectOfType<ZalveTia.MessageBox>();
            Assert.True(UIModalDialog.IsOpen);
            Assert.Equal("Restore Items", box.title.text);
            Assert.Equal("Restore your purchases?", box.message.text);
            Assert.Equal(400f, box.boxPanel_RT.sizeDelta.y);
            Button[] buttons = Buttons(box);
            Assert.Equal(new[] { "YES", "NO", "LATER" }, buttons.Select(Label));

            // The second click, on YES, must not produce a second answer: only the index 1 of the
            // first press is recorded.
            PointerInput.Click(buttons[1].gameObject);
            PointerInput.Click(buttons[0].gameObject);
            // Unity's overloaded equality makes box compare equal to null once the object is
            // destroyed.
            Assert.True(RunUntil(() => box == null, 2f));
            Assert.Equal(new[] { 1 }, answers);
            Assert.Equal(wasOpen, UIModalDialog.IsOpen);

            // With five buttons no MessageBox appears at all.
            ZalveTia.MessageBox.Show("Title", "Too many", new[] { "1", "2", "3", "4", "5" });
            EngineLoop.Frame(Step);
            Assert.Null(Object.FindObjectOfType<ZalveTia.MessageBox>());
        }

        [Fact]
        public void ChooseBox_ListsItsButtonsUnderTheTitle_AnswersThePressedIndex_AndIsGone()
        {
            // -2 is no button index, so the assert below fails if the callback never runs.
            int answer = -2;
            ChooseBox box = ChooseBox.Show("Choose a game", new[] { "DRAW 1", "DRAW 3", "CANCEL" }, i => answer = i);
            EngineLoop.Frame(Step);
            // The height is 32, plus 50 per button, plus 100 for the title: 32 + 150 + 100 = 282.
            Assert.Equal(new Vector2(ChooseBox.Width, 32 + 3 * 50 + 100), box.BoxTransform.sizeDelta);
            Assert.Equal("Choose a game", box.titleText.text);
            Button[] buttons = Buttons(box);
            Assert.Equal(new[] { "DRAW 1", "DRAW 3", "CANCEL" }, buttons.Select(Label));

            PointerInput.Click(buttons[1].gameObject);
            Assert.True(RunUntil(() => box == null, 2f));
            Assert.Equal(1, answer);

            // Without a title the title box is hidden and the box is that much lower.
            box = ChooseBox.Show(new[] { "OK" }, i => answer = i);
            EngineLoop.Frame(Step);
            Assert.False(box.TitleBox.gameObject.activeSelf);
            // One button and no title: 32 + 50 = 82.
            Assert.Equal(32 + 50, box.BoxTransform.sizeDelta.y);
            PointerInput.Click(Buttons(box)[0].gameObject);
            Assert.True(RunUntil(() => box == null, 2f));
            Assert.Equal(0, answer);
        }

        [Fact]
        public void NotifyPanel_ShowsOneMessageAtATime_QueuesTheNext_AndGoesAfterTheLast()
        {
            var done = new List<string>();
            // The first Show returns the panel. While it is up, a second Show returns null and
            // queues its message instead.
            ZalveTia.NotifyPanel panel = ZalveTia.NotifyPanel.Show("Saved", UINotification.NotifyPosition.Top, 1f, () => done.Add("Saved"));
            Assert.Null(ZalveTia.NotifyPanel.Show("Loaded", UINotification.NotifyPosition.Bottom, 1f, () => done.Add("Loaded")));
            Assert.Equal("Saved", panel.textNotify.text);
            // The animator's Position is 1 for Top here and 3 for Bottom below.
            Assert.Equal(1, panel.GetComponent<Animator>().GetInteger("Position"));

            // The callback for a 1-second message has not run after 1.4 s but has run by 1.9 s.
            EngineLoop.Run(1.4f);
            Assert.Empty(done);
            EngineLoop.Run(0.5f);
            Assert.Equal(new[] { "Saved" }, done);
            // The queued message reuses the same panel object and moves it to the bottom.
            Assert.Equal("Loaded", panel.textNotify.text);
            Assert.Equal(3, panel.GetComponent<Animator>().GetInteger("Position"));

            Assert.True(RunUntil(() => panel == null, 3f));
            Assert.Equal(new[] { "Saved", "Loaded" }, done);
        }

        [Fact]
        public void WaitPanel_GoesWhenClosed_OrWhenItsTimeIsUp()
        {
            int closed = 0;
            // A 15-second timeout is closed by hand after 1 s, and the callback runs exactly once.
            WaitPanel wait = WaitPanel.Show(UINotification.NotifyPosition.Center, 15f, () => closed++);
            EngineLoop.Run(1f);
            Assert.NotNull(wait);
            wait.Close();
            Assert.True(RunUntil(() => wait == null, 0.5f));
            Assert.Equal(1, closed);

            // With a 2-second timeout the panel still exists at 2.4 s and is gone within the next
            // 0.5 s, when the callback runs a second time.
            wait = WaitPanel.Show(UINotification.NotifyPosition.Center, 2f, () => closed++);
            EngineLoop.Run(2.4f);
            Assert.True(wait != null);
            Assert.True(RunUntil(() => wait == null, 0.5f));
            Assert.Equal(2, closed);
        }

        // The objects of the news scene: its page, and its UIScene whose back key closes the page (as the editor wires it).
        static NewsPage NewsScene()
        {
            GameHost.Program.CreateServices();
            var root = new GameObject("NewsScene", typeof(RectTransform), typeof(Canvas), typeof(CanvasGroup));
            // Components added to an inactive object do not get Awake or OnEnable until it is
            // activated. The page content and back-key call are therefore in place before either
            // runs.
            root.SetActive(false);
            NewsPage page = root.AddComponent<NewsPage>();
            page.content = root.transform;
            UIScene scene = root.AddComponent<UIScene>();
            // Adds a persistent call to page.Close on the UIScene's back-button UnityEvent through
            // reflection, as serialized data from the editor would.
            object back = typeof(UIScene).GetField("m_BackButton", Private).GetValue(scene);
            var calls = (List<PersistentCall>)typeof(UnityEventBase).GetField("m_PersistentCalls", Private).GetValue(back);
            calls.Add(new PersistentCall { m_Target = page, m_MethodName = "Close" });
            root.SetActive(true);
            return page;
        }

        [Fact]
        public void Scenes_AreLoadedUnderAFade_KeptInTheHistory_AndTheBackKeyGoesBack()
        {
            // After 0.4 s the fade is still running and the active scene has not switched yet.
            UIScene.LoadScene("SelectGame");
            EngineLoop.Run(0.4f);
            Assert.NotEqual("SelectGame", SceneManager.GetActiveScene().name);
            UIScene.LoadScene("NewsScene");                     // dropped: a switch is running
            EngineLoop.Run(0.2f);
            Assert.Equal("SelectGame", SceneManager.GetActiveScene().name);
            // By 1.1 s in total the switch has finished and the history names SelectGame.
            EngineLoop.Run(0.5f);
            Assert.Equal("SelectGame", UIScene.CurrentScene);
            // Gives the loaded SelectGame scene a UIScene component, as the real scene would have.
            new GameObject("SelectGame", typeof(RectTransform), typeof(CanvasGroup)).AddComponent<UIScene>();

            // Pressing the news button loads NewsScene and records SelectGame as the previous
            // scene.
            var news = new GameObject("NewsButton", typeof(RectTransform), typeof(Image)).AddComponent<NewsButton>();
            news.Show();
            EngineLoop.Run(0.6f);
            Assert.Equal("NewsScene", SceneManager.GetActiveScene().name);
            Assert.Equal("SelectGame", UIScene.PreviousScene);
            NewsPage page = NewsScene();
            EngineLoop.Run(0.5f);

            // An open dialog takes the back key first.
            ZalveTia.MessageBox.Show("News", "Nothing new.", new[] { "OK" });
            EngineLoop.Frame(Step);
            // With the dialog open, Escape leaves the current scene unchanged.
            Input.PressKey(KeyCode.Escape);
            EngineLoop.Run(1.1f);
            Assert.Equal("NewsScene", UIScene.CurrentScene);
            PointerInput.Click(Buttons(Object.FindObjectOfType<ZalveTia.MessageBox>())[0].gameObject);
            EngineLoop.Run(0.5f);

            // Once the dialog is closed, Escape runs the wired page.Close. The history returns to
            // SelectGame, now with NewsScene as the previous scene, and the page object is
            // destroyed.
            Input.PressKey(KeyCode.Escape);
            EngineLoop.Run(1.1f);
            Assert.Equal("SelectGame", SceneManager.GetActiveScene().name);
            Assert.Equal("SelectGame", UIScene.CurrentScene);
            Assert.Equal("NewsScene", UIScene.PreviousScene);
            Assert.True(page == null);

            // Loading a scene already in the history goes back to it; going back from the first scene does nothing.
            UIScene.LoadScene("NewsScene");
            EngineLoop.Run(1.1f);
            UIScene.LoadScene("SelectGame");
            EngineLoop.Run(1.1f);
            Assert.Equal("SelectGame", UIScene.CurrentScene);
            UIScene.GoBack();
            EngineLoop.Run(1.1f);
            // The history's current name becomes empty while the Unity scene that is loaded stays
            // SelectGame.
            Assert.Equal(string.Empty, UIScene.CurrentScene);
            Assert.Equal("SelectGame", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void StatisticsValues_KeepLastBestAndWorstPerSort_AddUpTotals_AndAreReadBackOnTheNextStart()
        {
            GameMode draw1 = GameSystem.GetModeWithId("Klondike_Draw1");
            StatisticsValue score = draw1.GetStatisticsValueData("Mode_Score");
            StatisticsValue time = draw1.GetStatisticsValueData("Mode_Time");
            StatisticsValue played = draw1.GetStatisticsValueData("Mode_DealsPlayed");
            // Each pass is one deal: scores of 200, 100 and 1000, times of 2, 1 and 10 minutes,
            // and one deal played.
            foreach (int minutes in new[] { 2, 1, 10 })
            {
                score.Report(minutes * 100L);
                time.Report(TimeSpan.FromMinutes(minutes));
                played.Report(1L);
                draw1.GetStatisticsValueData("Mode_TotalTime").Report(TimeSpan.FromMinutes(minutes));
            }
            GameSystem.GetModeWithId("Klondike_Draw3").GetStatisticsValueData("Mode_TotalTime").Report(TimeSpan.FromMinutes(50));

            // Higher scores are better, shorter times are better; the last time shown is the one before the latest.
            Assert.Equal(new[] { "1000", "1000", "1000", "100" }, new[] { score.ToValue(), score.ToLastValue(), score.ToBestValue(), score.ToWorstValue() });
            // For the score, the last value equals the latest report, 1000. For time, the last
            // value is the report before the latest, 1:00. Best is the shortest time and worst the
            // longest.
            Assert.Equal(new[] { "0:10:00", "0:01:00", "0:01:00", "0:10:00" }, new[] { time.ToValue(), time.ToLastValue(), time.ToBestValue(), time.ToWorstValue() });
            // Deals played add up to 3. The last value is the single deal of 1.
            Assert.Equal(new[] { "3", "1" }, new[] { played.ToValue(), played.ToLastValue() });
            // The system total adds every mode's total time: 2 + 1 + 10 minutes in Draw1 plus 50
            // in Draw3 give 63 minutes, shown as 1:03:00.
            Assert.Equal("1:03:00", GameSystem.System.GetStatisticsValueData("System_TotalTime").ToValue());

            // Saving and then resetting the engine checks that the values are read back on the
            // next start, not kept in memory.
            draw1.Game.SaveStatistics();
            EngineLoop.Reset();
            draw1 = GameSystem.GetModeWithId("Klondike_Draw1");
            Assert.Equal("1000", draw1.GetStatisticsValueData("Mode_Score").ToBestValue());
            Assert.Equal("0:10:00", draw1.GetStatisticsValueData("Mode_Time").ToWorstValue());
            Assert.Equal("1:03:00", GameSystem.System.GetStatisticsValueData("System_TotalTime").ToValue());
        }

        static void Near(Vector3 expected, Vector3 actual)
        {
            // Positions count as equal within 0.01 units, which absorbs float error from layout
            // and motion.
            Assert.True(Vector3.Distance(expected, actual) < 0.01f, "expected " + expected + ", got " + actual);
        }

        static RectTransform Rect(string name, Transform parent, Vector2 size)
        {
            var rect = (RectTransform)new GameObject(name, typeof(RectTransform)).transform;
            // With worldPositionStays false the new object keeps its local values under the
            // parent.
            rect.SetParent(parent, false);
            rect.sizeDelta = size;
            return rect;
        }

        [Fact]
        public void UIElementMoveRT_HoldsAtTheStartDuringTheDelay_ThenReachesItsTarget()
        {
            Transform canvas = new GameObject("Menu", typeof(RectTransform), typeof(Canvas)).transform;
            RectTransform from = Rect("Off", canvas, new Vector2(300f, 100f));
            from.anchoredPosition = new Vector2(-1000f, 0f);
            from.localScale = new Vector3(0.5f, 0.5f, 1f);
            from.eulerAngles = new Vector3(0f, 0f, 90f);
            RectTransform to = Rect("On", canvas, new Vector2(300f, 100f));
            to.anchoredPosition = new Vector2(0f, 200f);
            var move = Rect("Panel", canvas, new Vector2(300f, 100f)).gameObject.AddComponent<ZalveTia.UIElementMoveRT>();
            move.StartRT = from;
            move.EndRT = to;
            move.Delay = 0.5f;
            var ease = Rect("Hint", canvas, new Vector2(300f, 100f)).gameObject.AddComponent<ZalveTia.UIElementMoveRT>();
            ease.StartRT = from;
            ease.EndRT = to;
            ease.MoveTime = 0.5f;
            ease.System = ZalveTia.TimeSystem.Multiplier;
            // The world distance from start to end is the yardstick for the fractional range
            // checks below.
            float distance = Vector3.Distance(from.position, to.position);

            // move has a 0.5 s delay, so at 0.4 s it still sits at the start with the start's 0.5
            // scale.
            EngineLoop.Run(0.4f);
            Near(from.position, move.transform.position);
            Assert.Equal(0.5f, move.transform.localScale.x, 3);
            EngineLoop.Run(0.6f);
            // At 1.0 s move is between 30% and 70% of the way. ease, with a 0.5 s move time on the
            // Multiplier system, is close to its target but not yet on it.
            Assert.InRange(Vector3.Distance(move.transform.position, from.position), 0.3f * distance, 0.7f * distance);
            Assert.InRange(Vector3.Distance(ease.transform.position, to.position), 0.01f * distance, 0.2f * distance);
            EngineLoop.Run(0.6f);
            // At 1.6 s move has reached the end's position, scale and rotation.
            Near(to.position, move.transform.position);
            Assert.Equal(Vector3.one, move.transform.localScale);
            Assert.Equal(0f, move.transform.eulerAngles.z, 3);
            EngineLoop.Run(4f);
            Near(to.position, ease.transform.position);
        }

        [Fact]
        public void AutoGridLayout_SizesTheCellsSoTheColumnsOrRowsFillTheRect()
        {
            Transform canvas = new GameObject("Levels", typeof(RectTransform), typeof(Canvas)).transform;
            var grids = new List<RectTransform>();
            foreach (string data in new[] { "{\"m_IsColumn\":true,\"m_Column\":3", "{\"m_Row\":2" })
            {
                RectTransform grid = Rect("Grid", canvas, new Vector2(600f, 400f));
                // FromJsonOverwrite writes the serialized private fields. The loop's fragment
                // picks column or row mode, and both grids get spacing of 10.
                JsonUtility.FromJsonOverwrite(data + ",\"m_Spacing\":{\"x\":10,\"y\":10}}", grid.gameObject.AddComponent<AutoGridLayout>());
                for (int i = 0; i < 7; i++)
                {
                    Rect("Level" + i, grid, Vector2.zero);
                }
                grids.Add(grid);
            }
            EngineLoop.Frame(Step);

            // Three columns give three rows: the fifth cell is in the middle.
            RectTransform cell = (RectTransform)grids[0].GetChild(4);
            // Seven cells in three columns make three rows. Width is (600 − 2·10)/3 = 193.33 and
            // height is (400 − 2·10)/3 = 126.67. Cell 6 starts row 2: x = −300 + 96.67 = −203.33
            // and y = 200 − 2·136.67 − 63.33 = −136.67.
            Assert.Equal(193.33f, cell.rect.width, 2);
            Assert.Equal(126.67f, cell.rect.height, 2);
            Near(Vector3.zero, cell.localPosition);
            Near(new Vector3(-203.33f, -136.67f, 0f), grids[0].GetChild(6).localPosition);
            // Two rows give four columns.
            cell = (RectTransform)grids[1].GetChild(5);
            // Width is (600 − 3·10)/4 = 142.5 and height is (400 − 10)/2 = 195. Cell 5 is at row
            // 1, column 1: x = −300 + 152.5 + 71.25 = −76.25 and y = 200 − 205 − 97.5 = −102.5.
            Near(new Vector2(142.5f, 195f), cell.rect.size);
            Near(new Vector3(-76.25f, -102.5f, 0f), cell.localPosition);
        }

        [Fact]
        public void UIRectTransformAutoSize_TakesTheWidthOfItsChildren_AndKeepsAnAxisThatIsNotAutoSized()
        {
            RectTransform bar = Rect("Bar", new GameObject("Menu", typeof(RectTransform), typeof(Canvas)).transform, new Vector2(10f, 60f));
            // The bar stays inactive while children are added, so the auto-size component first
            // runs on activation with all three present.
            bar.gameObject.SetActive(false);
            foreach (int width in new[] { 120, 80, 100 })
            {
                var element = Rect("Button", bar, Vector2.zero).gameObject.AddComponent<LayoutElement>();
                JsonUtility.FromJsonOverwrite("{\"m_PreferredWidth\":" + width + ",\"m_PreferredHeight\":40}", element);
            }
            bar.gameObject.AddComponent<UIRectTransformAutoSize>().autoSizeHeight = false;
            bar.gameObject.SetActive(true);
            // The width becomes 120 + 80 + 100 = 300. The height stays at the starting 60 and
            // ignores the children's 40 because height is not auto-sized.
            Assert.Equal(new Vector2(300f, 60f), bar.sizeDelta);
        }
    }
}
