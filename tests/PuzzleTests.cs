/*
 * Builds each puzzle game's scene in code: a camera, a canvas, an event system and an inactive
 * holder for template objects, then the game component with its fields filled in. It then plays
 * the game by feeding pointer, mouse or touch input and stepping the engine loop in fixed time
 * slices. Each Make helper creates the game object inactive, wires every reference and activates
 * it last. Tests check board state, move scores, level counters and the shared result dialog,
 * which CloseResultDialog closes before the next level is checked. The last test starts three
 * games at once past their free levels and expects each to stay idle.
 */
using System.Collections.Generic;
using System.Linq;
using CardGameSystem;
using Sokoban;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Xunit;
using Object = UnityEngine.Object;
using Shadow = UnityEngine.UI.Shadow;

namespace Game.Tests
{
    // Marble, Color Lines, Sokoban and Word Snack on their shipped levels, played through the input stand-in.
    public class PuzzleTests : EngineTest
    {
        Transform canvas;
        Transform prefabs;

        /// <summary>
        /// Camera size and position match the pixel coordinates used for every UI position, so
        /// screen points in the tests land on the intended objects; the template holder is inactive
        /// so the templates under it never run Awake or Update themselves.
        /// </summary>
        public PuzzleTests()
        {
            var cam = new GameObject("Camera", typeof(Camera)).GetComponent<Camera>();
            cam.orthographicSize = Screen.height / 2f;
            cam.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, -10f);
            canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas)).transform;
            new GameObject("EventSystem", typeof(EventSystem));
            prefabs = new GameObject("Prefabs").transform;
            prefabs.gameObject.SetActive(false);
        }

        // A UI object at a screen point (UI world positions are screen pixels); a component added while it is
        // inactive waits for its fields before Awake.
        static GameObject UI(string name, Transform parent, Vector2 at, float size = 80f, bool active = true)
        {
            // Active state is set before parenting so an object meant to start inactive is never
            // active, not even briefly under the canvas.
            var go = new GameObject(name, typeof(RectTransform));
            go.SetActive(active);
            go.transform.SetParent(parent, false);
            ((RectTransform)go.transform).sizeDelta = new Vector2(size, size);
            // Position is set after parenting and in world space, which here equals screen pixels,
            // so the parent's own placement adds no offset.
            go.transform.position = at;
            return go;
        }

        static T Text<T>(GameObject go) where T : TMP_Text
        {
            T text = go.AddComponent<T>();
            // Text never takes raycasts, so a label can't catch a press meant for a game piece
            // beneath it.
            text.raycastTarget = false;
            return text;
        }

        TextMeshProUGUI Label()
        {
            // Labels sit small in the top-right corner, away from every board, so they never lie
            // under a drag.
            return Text<TextMeshProUGUI>(UI("Label", canvas, new Vector2(1000f, 1880f), 10f));
        }

        /// <summary>
        /// A press, a stop 30% of the way, the end point and a release, then 0.6 s of 0.1 s frames
        /// so the move animation settles. For Hole(1,2) to Hole(1,4), that is (340,1060), then
        /// (340,1000), then (340,860).
        /// </summary>
        static void Drag(Vector2 from, Vector2 to)
        {
            PointerInput.Down(from);
            PointerInput.Move(Vector2.Lerp(from, to, 0.3f));
            PointerInput.Move(to);
            PointerInput.Up(to);
            EngineLoop.Run(0.6f, 0.1f);
        }

        static void CloseResultDialog()
        {
            // Asserts a result dialog is open, presses its child named OK, then runs 1.5 s so the
            // close and the next level's setup finish.
            var dialog = Object.FindObjectOfType<SudokuResultDialog>();
            Assert.NotNull(dialog);
            PointerInput.Click(dialog.transform.Find("OK").gameObject);
            EngineLoop.Run(1.5f, 0.1f);
        }

        // ----- Marble -----

        MarbleTable MakeMarble()
        {
            new GameObject("Reporter", typeof(MarbleReporter));
            var ball = UI("Ball", prefabs, Vector2.zero);
            ball.AddComponent<Image>();
            ball.AddComponent<AudioSource>();
            var marble = ball.AddComponent<MarbleBall>();
            marble.shadow = ball.AddComponent<Shadow>();
            marble.circleObj = UI("Circle", prefabs, Vector2.zero);
            marble.minSize = marble.maxSize = 1f;
            var selector = UI("Selector", canvas, new Vector2(540f, 960f), 100f, false).AddComponent<MarbleLevelSelector>();
            selector.backImage = selector.gameObject.AddComponent<Image>();
            selector.hideAnimation = selector.gameObject.AddComponent<Animator>();
            selector.completeImage = UI("Complete", selector.transform, Vector2.zero);
            var viewer = UI("Viewer", selector.transform, Vector2.zero, 10f).AddComponent<MarbleLevelViewer>();
            selector.Viewer = viewer;
            viewer.textLevelName = Label();
            viewer.ballImage = UI("Skin", selector.transform, Vector2.zero).AddComponent<Image>();
            viewer.marbleBall = marble;
            viewer.sprites = new Sprite[1];
            // Forty-nine cells give the level viewer one per hole of the 7 by 7 board that the
            // table also uses.
            for (int i = 0; i < 49; i++)
            {
                var cell = UI("Cell", viewer.transform, Vector2.zero, 10f);
                cell.AddComponent<Image>();
                cell.AddComponent<Shadow>();
            }
            // The table stays inactive until all its references and the 49 holes are set at the
            // end.
            var go = UI("Table", canvas, new Vector2(540f, 960f), 10f, false);
            var table = go.AddComponent<MarbleTable>();
            // Selector and table share one ball layer object.
            selector.ballLayer = table.ballLayer = UI("Balls", canvas, Vector2.zero);
            table.moveLayer = UI("Move", canvas, Vector2.zero);
            table.explodeLayer = UI("Explode", canvas, Vector2.zero);
            table.marbleBall = marble;
            table.marbleEffect1 = table.marbleEffect2 = UI("Effect", prefabs, Vector2.zero).AddComponent<MarbleEffect>();
            table.marbleHide = UI("Hide", prefabs, Vector2.zero).AddComponent<MarbleHide>();
            table.moveCounterText = Label();
            table.LevelSelector = selector;
            table.GameModeId = "Marble";
            table.levelAsset = Resources.Load<TextAsset>("MarbleLevels");
            // Hole i sits at column i % 7 and row i / 7; for example i = 30 is (2,4), placed at
            // (440,860).
            for (int i = 0; i < 49; i++)
                table.holeTable[i] = UI("Hole", go.transform, Hole(i % 7, i / 7), 90f).AddComponent<MarbleHole>();
            go.SetActive(true);
            return table;
        }

        /// <summary>
        /// A 100 px grid centered on (540,960): (3,3) is the center, columns grow to the right and
        /// rows grow downward, so (0,0) is at (240,1260).
        /// </summary>
        static Vector2 Hole(int x, int y)
        {
            return new Vector2(540f + (x - 3) * 100f, 960f - (y - 3) * 100f);
        }

        [Fact]
        public void MarbleJumpsRefusesAndWins()
        {
            var table = MakeMarble();
            // The shipped marble level asset holds ten levels.
            Assert.Equal(10, table.levels.Count);
            table.SelectLevel();
            EngineLoop.Frame(0.1f);
            // One frame after SelectLevel, LevelSelected starts the chosen level; 1.5 s later the
            // selector has hidden itself.
            table.LevelSelector.LevelSelected();
            EngineLoop.Run(1.5f, 0.1f);
            Assert.False(table.LevelSelector.gameObject.activeSelf);
            // The first level has three marbles, and the corner hole 0 is not part of the board.
            Assert.Equal(3, table.holeTable.Count(h => h.isActiveAndEnabled && h.isUsed == 1));
            Assert.False(table.holeTable[0].isActiveAndEnabled);
            var solved = CyveTix.Game.Data.GameSystem.GetModeWithId("Marble_01").Statistics.Single(v => v.Id == "Mode_MarbleSolved");
            // The solved count is read before play so the later check is relative to whatever was
            // already stored.
            double before = solved.GetDoubleValue();

            // (2,4) has no marble beside it: it goes back to its hole and no move is counted.
            Drag(Hole(2, 4), Hole(2, 6));
            Assert.Equal(0, table.moveCounter);
            // Holes are indexed row * 7 + column, so (2,4) is 30 and (2,6) is 44.
            Assert.NotNull(table.holeTable[4 * 7 + 2].marbleBall);
            Assert.Null(table.holeTable[6 * 7 + 2].marbleBall);

            // (1,2) jumps over (1,3) into the empty (1,4), which empties (1,3) and counts one
            // move.
            Drag(Hole(1, 2), Hole(1, 4));
            Assert.Equal(1, table.moveCounter);
            Assert.Equal(0, table.holeTable[3 * 7 + 1].isUsed);
            Assert.Null(table.holeTable[3 * 7 + 1].marbleBall);
            Assert.NotNull(table.holeTable[4 * 7 + 1].marbleBall);
            Assert.False(MarbleTable.isGameEnd);

            // (2,4) jumps over (1,4) to (0,4), leaving a single marble, which wins the level.
            Drag(Hole(2, 4), Hole(0, 4));
            Assert.True(MarbleTable.isWin);
            Assert.True(MarbleTable.isGameEnd);
            Assert.Equal(before + 1, solved.GetDoubleValue());
            // The stored value stays 0 while the result dialog is open and becomes 1 only once it
            // is closed.
            Assert.Equal(0, PlayerPrefs.GetInt("PegSolitaire", 0));
            CloseResultDialog();
            Assert.Equal(1, PlayerPrefs.GetInt("PegSolitaire", 0));
            Assert.True(table.LevelSelector.gameObject.activeSelf);
            Assert.True(table.LevelSelector.completeImage.activeSelf);
        }

        // ----- Color Lines -----

        ColorLinesGameManager MakeColorLines()
        {
            new GameObject("Sounds", typeof(AudioSource), typeof(ColorLinesSounds));
            var go = new GameObject("ColorLines");
            go.SetActive(false);
            var m = go.AddComponent<ColorLinesGameManager>();
            m.GameId = "ColorLines";
            m.textLevel = Label();
            // A step of 100 px per cell is what the slide check below measures: one cell left
            // moves the tile 100 px.
            m.xmove = m.ymove = 100f;
            m.blockList = new List<Sprite>(new Sprite[12]);
            m.normMaterial = new Material((Shader)null);
            m.grayMaterial = new Material((Shader)null);
            m.gameCanvas = canvas.GetComponent<Canvas>();
            m.shadowCanvas = new GameObject("Shadows", typeof(RectTransform), typeof(Canvas)).GetComponent<Canvas>();
            var block = UI("Block", prefabs, Vector2.zero, 100f);
            block.AddComponent<Image>();
            m.blockPrefab = block.AddComponent<ColorLineBlock>();
            // The tile template's limits are set before the manager is activated; the test drags
            // of 80 px are checked against them.
            m.blockPrefab.maxMove = 100f;
            m.blockPrefab.maxSpeed = 4f;
            m.blockPrefab.touchDistance = 20f;
            m.blockShadow = UI("Shadow", prefabs, Vector2.zero).AddComponent<ColorLineBlockShadow>();
            go.SetActive(true);
            return m;
        }

        static ColorLineBlock Tile(ColorLinesGameManager m, int x, int y)
        {
            // Single throws unless exactly one tile lies on the given cell.
            return m.mapList.Single(b => b.mapX == x && b.mapY == y);
        }

        [Fact]
        public void ColorLinesSlidesRefusesAndSolves()
        {
            var m = MakeColorLines();
            EngineLoop.Frame(0.1f);
            m.PlayButton();
            EngineLoop.Run(1f, 0.1f);
            Assert.Equal(ColorLinesGameManager.GameMode.Play, m.Mode);
            // The first level starts with four tiles and is not yet solved.
            Assert.Equal(4, m.mapList.Count);
            Assert.False(m.IsSolved());

            // The cell to the left of (1,4) holds a tile.
            var blocked = Tile(m, 1, 4);
            // An 80 px drag to the left onto an occupied cell leaves the tile at column 1 and adds
            // no score.
            Drag(blocked.transform.position, blocked.transform.position + new Vector3(-80f, 0f));
            Assert.Equal(1, blocked.mapX);
            Assert.Equal(0, GameStateManager.Instance.Scores);

            var tile = Tile(m, 2, 3);
            Vector3 from = tile.transform.position;
            // Dragging (2,3) left moves it to column 1, 100 px left to one decimal, scores one
            // move and solves level one.
            Drag(from, from + new Vector3(-80f, 0f));
            Assert.Equal(1, tile.mapX);
            Assert.Equal(from.x - 100f, tile.transform.position.x, 1);
            Assert.Equal(1, GameStateManager.Instance.Scores);
            Assert.Equal(ColorLinesGameManager.GameMode.Solved, m.Mode);
            Assert.Equal(1, m.CurrentLevel);
            Assert.Equal(1, LevelReporter.Solved);

            // Two seconds pass before the dialog is closed; afterwards the second level is in play
            // with ten tiles.
            EngineLoop.Run(2f, 0.1f);
            CloseResultDialog();
            Assert.Equal(ColorLinesGameManager.GameMode.Play, m.Mode);
            Assert.Equal(10, m.mapList.Count);
        }

        // ----- Sokoban -----

        GameController MakeSokoban()
        {
            var area = UI("Tiles", canvas, Vector2.zero);
            var go = new GameObject("Sokoban", typeof(AudioSource));
            go.SetActive(false);
            var gc = go.AddComponent<GameController>();
            gc.GameModeId = "Sokoban";
            gc.levelText = Label();
            gc.tileArea = area.transform;
            gc.tileSprites = new Sprite[2];
            gc.tileColors = new Color[2];
            // Sixty-four tiles form an 8 by 8 grid; tile i is at column i % 8 and row i / 8,
            // placed at (100 + column * 100, 1500 - row * 100), so the start tile 45 is at
            // (600,1000).
            gc.tileImages = new GameTile[64];
            for (int i = 0; i < 64; i++)
            {
                var tile = UI("Tile", area.transform, new Vector2(100f + i % 8 * 100f, 1500f - i / 8 * 100f), 100f);
                // Tiles take no raycasts, so the swipe gesture is read only from mouse movement.
                tile.AddComponent<Image>().raycastTarget = false;
                gc.tileImages[i] = tile.AddComponent<GameTile>();
            }
            gc.targetImage = UI("Target", prefabs, Vector2.zero).AddComponent<Image>();
            UI("Barrel", prefabs, Vector2.zero).AddComponent<Image>();
            gc.barrel = prefabs.Find("Barrel").gameObject.AddComponent<Barrel>();
            var ball = UI("Ball", prefabs, Vector2.zero);
            ball.AddComponent<Image>();
            ball.AddComponent<AudioSource>();
            gc.ballPrefab = ball.AddComponent<Ball>();
            gc.ballPrefab.faces = new Sprite[3];
            gc.tableEffect = UI("Effect", prefabs, Vector2.zero).AddComponent<TableEffect>();
            var touch = UI("Touch", canvas, Vector2.zero).AddComponent<SokobanTouchControl>();
            touch.images = new Image[4];
            for (int i = 0; i < 4; i++)
                touch.images[i] = UI("Arrow", touch.transform, Vector2.zero, 1f).AddComponent<Image>();
            go.SetActive(true);
            return gc;
        }

        static void Swipe(char direction)
        {
            // Swipes start at (540,300), below the lowest tile row at y 800; R, L and U pick those
            // directions and any other character means down.
            var c = new Vector3(540f, 300f);
            var d = direction == 'R' ? Vector3.right : direction == 'L' ? -Vector3.right : direction == 'U' ? Vector3.up : -Vector3.up;
            Input.MoveMouse(c);
            Input.PressMouse(0);
            // Press, move 60 px and release each take their own frame, then 0.8 s lets the move
            // finish.
            EngineLoop.Frame(0.1f);
            Input.MoveMouse(c + d * 60f);
            EngineLoop.Frame(0.1f);
            Input.ReleaseMouse(0);
            EngineLoop.Run(0.8f, 0.1f);
        }

        [Fact]
        public void SokobanPushesRefusesAndSolves()
        {
            var gc = MakeSokoban();
            EngineLoop.Frame(0.1f);
            gc.PlayGame();
            EngineLoop.Run(1f, 0.1f);
            Assert.Equal(Sokoban.GameMode.Play, gc.mode);
            Assert.Single(gc.barrels);
            GameTile start = gc.ball.current;
            // The first level places the ball at row 5, column 5.
            Assert.Same(gc.tileImages[5 * 8 + 5], start);

            // A wall to the right: the ball stays.
            Swipe('R');
            // A refused swipe leaves the ball in place and the score at zero.
            Assert.Same(start, gc.ball.current);
            Assert.Equal(0, GameStateManager.Instance.Scores);

            // Moving up pushes the barrel from row 4 to row 3 as the ball takes row 4.
            Swipe('U');
            Assert.Same(gc.tileImages[4 * 8 + 5], gc.ball.current);
            Assert.Same(gc.tileImages[3 * 8 + 5], gc.barrels[0].current);
            foreach (char c in "RUL")
                Swipe(c);
            Assert.Equal(GameTile.Type.Target, gc.barrels[0].current.type);
            // Four successful swipes give a score of four; the refused swipe added nothing, and
            // the barrel now rests on a target.
            Assert.Equal(4, GameStateManager.Instance.Scores);
            Assert.Equal(1, gc.CurrentLevel);
            Assert.Equal(1, LevelReporter.Solved);

            // 3.5 s lets the solved sequence run before the dialog is closed; the next level then
            // puts the ball on a different tile.
            EngineLoop.Run(3.5f, 0.1f);
            CloseResultDialog();
            EngineLoop.Run(0.5f, 0.1f);
            Assert.Equal(Sokoban.GameMode.Play, gc.mode);
            Assert.NotSame(start, gc.ball.current);
        }

        // ----- Word Snack -----

        WordSnackGameManager MakeWordSnack()
        {
            var writer = UI("Writer", canvas, new Vector2(1000f, 1800f), 10f);
            Text<TextMeshProUGUI>(writer);
            writer.AddComponent<WordWriter>();
            var line = UI("Line", canvas, new Vector2(540f, 960f), 1000f);
            line.AddComponent<UILineRenderer>().raycastTarget = false;
            line.AddComponent<TouchLine>();
            // Six word slots of seven letter cells each hang under the inactive manager, 60 px
            // apart downward from y 1400.
            var go = UI("WordSnack", canvas, new Vector2(540f, 1500f), 10f, false);
            var m = go.AddComponent<WordSnackGameManager>();
            m.textLevel = Label();
            m.gamePanel = canvas.gameObject;
            m.levelAsset = Resources.Load<TextAsset>("WordSnackLevels");
            var effect = UI("Effect", prefabs, Vector2.zero);
            effect.AddComponent<TextEffect>().word = Text<TextMeshProUGUI>(effect);
            m.effectText = effect.GetComponent<TextEffect>();
            var info = UI("Info", canvas, new Vector2(540f, 1700f), 10f).AddComponent<WordInfoPanel>();
            info.textInfo = Label();
            info.animate = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
            m.wordInfoPanel = info;
            m.wordWheel = UI("Wheel", canvas, new Vector2(540f, 600f), 10f).AddComponent<WordWheel>();
            var letter = UI("Letter", prefabs, Vector2.zero);
            letter.AddComponent<CanvasGroup>();
            var big = letter.AddComponent<BigLetter>();
            big.word = Text<TextMeshProUGUI>(letter);
            big.radius = 40f;
            big.scaleCurve = new AnimationCurve();
            big.downCurve = new AnimationCurve();
            m.wordWheel.letterPrefab = big;
            for (int i = 0; i < 6; i++)
            {
                var slot = UI("Slot", go.transform, new Vector2(540f, 1400f - i * 60f), 10f).AddComponent<WordSlot>();
                for (int k = 0; k < 7; k++)
                {
                    var cell = UI("Cell", slot.transform, Vector2.zero, 10f);
                    cell.AddComponent<SnackLetter>().letter = Text<TextMeshProUGUI>(cell);
                }
            }
            go.SetActive(true);
            return m;
        }

        static void Trace(WordWheel wheel, string word)
        {
            // Each letter of the word is matched to exactly one wheel letter, so Single fails on a
            // letter the wheel lacks or holds twice.
            BigLetter[] letters = wheel.GetComponentsInChildren<BigLetter>();
            Vector2 at = Vector2.zero;
            for (int i = 0; i < word.Length; i++)
            {
                at = letters.Single(b => b.Character == word[i].ToString()).transform.position;
                // Finger 3 begins on the first letter and moves onto each following one, one 0.05
                // s frame per letter.
                Input.SetTouches(new Touch { fingerId = 3, position = at, phase = i == 0 ? TouchPhase.Began : TouchPhase.Moved });
                EngineLoop.Frame(0.05f);
            }
            Input.SetTouches(new Touch { fingerId = 3, position = at, phase = TouchPhase.Ended });
            EngineLoop.Frame(0.05f);
            // After the end phase the touch list is emptied and one more frame runs, so the
            // release is read once only.
            Input.SetTouches();
            EngineLoop.Frame(0.05f);
        }

        [Fact]
        public void WordSnackFindsRefusesAndSolves()
        {
            var m = MakeWordSnack();
            EngineLoop.Run(0.6f, 0.05f);
            Assert.Equal(WordSnackGameManager.State.Play, m.GameState);
            // Level one's wheel spells star and hides four words.
            Assert.Equal(new[] { "art", "rat", "star", "tar" }, m.wordList.Select(s => s.word).OrderBy(w => w));
            Assert.Equal("star", m.wordWheel.Word);

            // sat uses the wheel's letters but is not a level word, so nothing is solved.
            Trace(m.wordWheel, "sat");
            Assert.DoesNotContain(m.wordList, s => s.Solved);

            Trace(m.wordWheel, "rat");
            WordSlot rat = m.wordList.Single(s => s.word == "rat");
            Assert.True(rat.Solved);
            // A found word fills every letter cell of its slot.
            Assert.True(rat.letterList.All(l => l.Active));
            Assert.Equal(1, m.wordList.Count(s => s.Solved));

            foreach (string w in new[] { "art", "tar", "star" })
                Trace(m.wordWheel, w);
            // The remaining three words finish level one; after 1.5 s in WaitLevel the next level,
            // cold with three words, is in play.
            Assert.Equal(1, m.CurrentLevel);
            Assert.Equal(WordSnackGameManager.State.WaitLevel, m.GameState);
            EngineLoop.Run(1.5f, 0.05f);
            Assert.Equal(WordSnackGameManager.State.Play, m.GameState);
            Assert.Equal("cold", m.wordWheel.Word);
            Assert.Equal(3, m.wordList.Count);

            // The word list finds the level's words among the wheel's letters.
            var solver = new GameObject("Solver");
            // The solver is inactive while its word list is set and is activated afterwards.
            solver.SetActive(false);
            solver.AddComponent<WordSolver>().textAsset = Resources.Load<TextAsset>("WordList");
            solver.SetActive(true);
            var found = new List<string>();
            // Three-letter words from cold's letters come back as cod, then old.
            solver.GetComponent<WordSolver>().FindWords(found, 3, "cold");
            Assert.Equal(new[] { "cod", "old" }, found);
        }

        // ----- Premium -----

        [Fact]
        public void PremiumGatesRefuseUnpaid()
        {
            // Stored levels start all three games past their free levels.
            PlayerPrefs.SetInt("SokobanLevel", 6);
            PlayerPrefs.SetInt("ColorLinesLevel", 6);
            PlayerPrefs.SetInt("WordsGuessLevel", 15);
            var gc = MakeSokoban();
            var cl = MakeColorLines();
            var ws = MakeWordSnack();
            EngineLoop.Frame(0.1f);
            gc.PlayGame();
            cl.PlayButton();
            EngineLoop.Run(1f, 0.1f);
            Assert.Null(gc.ball);
            Assert.Equal(Sokoban.GameMode.None, gc.mode);
            Assert.Empty(cl.mapList);
            Assert.Equal(ColorLinesGameManager.GameMode.None, cl.Mode);
            Assert.Empty(ws.wordList);
            Assert.Equal(WordSnackGameManager.State.None, ws.GameState);
            // Each of the three games shows its own choice box, and none of them starts a board.
            Assert.Equal(3, Object.FindObjectsOfType<ChooseBox>().Length);
        }
    }
}
