/*
 * Builds the two Sudoku scenes by hand, with the camera, event system, score panel, 81 cells, nine
 * selection buttons and the flying-piece templates under an inactive root. It then activates the
 * root and plays a level picked in the choose box through clicks and mouse input. SudokuSolver,
 * initialised from the dealt board, supplies the answers for right and wrong moves. root and
 * templates are set by BeginScene, which has to run before Child and Flyer because a null parent
 * means root. The level files are also read in their packed form, and the solver is checked on
 * grids built from a formula.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CardGameSystem;
using CyveTix.Game.Data;
using EldeTo;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    // Colour Sudoku and number Sudoku played from the shipped level files, and the logic solver.
    public class SudokuTests : EngineTest
    {
        /// <summary>
        /// One frame at 60 frames per second; flights are given 0.4 s, or 24 frames.
        /// </summary>
        const float Step = 1f / 60f;

        /// <summary>
        /// Stays inactive until every reference is set, so the game components wake with complete
        /// references.
        /// </summary>
        GameObject root;
        /// <summary>
        /// Always inactive: the table copies its flying pieces and effects from the objects kept
        /// here.
        /// </summary>
        GameObject templates;

        public SudokuTests()
        {
            // Rewards and statistics go through the connected "player" inventory, which Dispose
            // disconnects and clears.
            Inventory.Connect("player");
        }

        public override void Dispose()
        {
            Inventory.Disconnect();
            Inventory.inventories.Clear();
            base.Dispose();
        }

        /// <summary>
        /// A null parent means the scene root; local placement is kept, since worldPositionStays is
        /// false.
        /// </summary>
        GameObject Child(string name, GameObject parent, params Type[] types)
        {
            var go = new GameObject(name, types);
            go.transform.SetParent((parent ?? root).transform, false);
            return go;
        }

        // Screen pixels and world units are the same: the camera shows 1080 x 1920 units centred on the screen.
        static Vector3 CellPosition(int index)
        {
            // Row-major: column index % 9 and row index / 9, spaced 80 units with rows going down.
            // For example cell 10 (row 1, column 1) is at (280, 1420), and the last row is at y
            // 860; the 70-unit cells leave 10-unit gaps.
            return new Vector3(200f + index % 9 * 80f, 1500f - index / 9 * 80f, 0f);
        }

        T Flyer<T>(string name) where T : Component
        {
            // A flying piece is a templates child with an Image, asleep until the table copies it.
            GameObject go = Child(name, templates, typeof(RectTransform), typeof(Image));
            return go.AddComponent<T>();
        }

        // The camera, the event system, the time and score panel and the reporter: what both Sudoku scenes hold.
        void BeginScene()
        {
            var cam = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
            // The camera sits at z = -10, in front of the cells at z = 0, and centred on the 1080
            // x 1920 screen.
            cam.transform.position = new Vector3(540f, 960f, -10f);
            cam.GetComponent<Camera>().orthographicSize = 960f;
            new GameObject("EventSystem", typeof(EventSystem));
            templates = new GameObject("Templates");
            templates.SetActive(false);
            root = new GameObject("Scene", typeof(RectTransform));
            root.SetActive(false);
            // The score object needs an AudioSource beside it, and an empty clip list; its reward
            // effect is a template.
            var score = Child("TimeScore", null, typeof(AudioSource)).AddComponent<SudokuTimeScore>();
            score.textTime = Child("Time", null).AddComponent<TextMeshProUGUI>();
            score.textScore = Child("Score", null).AddComponent<TextMeshProUGUI>();
            score.textReward = Child("Reward", null).AddComponent<TextMeshProUGUI>();
            score.textReward2 = Child("Reward2", null).AddComponent<TextMeshProUGUI>();
            score.imageReward = Child("RewardImage", null).AddComponent<Image>();
            score.rewardEffect = Child("RewardEffect", templates);
            score.sounds = new AudioClip[0];
            Child("Reporter", null).AddComponent<SudokuReporter>();
        }

        // Nine selection buttons along the bottom, each selecting its index through select.
        List<Button> SelectionButtons(GameObject parent, Action<int> select)
        {
            // The nine buttons sit at y 200, below the grid's lowest row at y 860, from x 140 to x
            // 940.
            var buttons = new List<Button>();
            for (int i = 0; i < 9; i++)
            {
                // Each listener captures its own copy of the index; capturing i itself would make
                // every button pass 9.
                int index = i;
                GameObject go = Child("Button" + i, parent, typeof(RectTransform), typeof(Image), typeof(Button));
                ((RectTransform)go.transform).sizeDelta = new Vector2(70f, 70f);
                go.transform.position = new Vector3(140f + i * 100f, 200f, 0f);
                go.GetComponent<Button>().onClick.AddListener(() => select(index));
                buttons.Add(go.GetComponent<Button>());
            }
            return buttons;
        }

        /// <summary>
        /// Picks the level in the choose box: index 0 is Easy and index 1 is Medium, as the
        /// statistics checked afterwards show.
        /// </summary>
        static void Choose(int index)
        {
            ChooseBox box = Object.FindObjectOfType<ChooseBox>();
            // One frame before the click lets the box set up its buttons.
            EngineLoop.Frame(Step);
            PointerInput.Click(box.GetComponentsInChildren<Button>()[index].gameObject);
            // Waits up to 60 frames, one second, for the box to be destroyed.
            for (int i = 0; i < 60 && box != null; i++)
                EngineLoop.Frame(Step);
            Assert.True(box == null);
        }

        static void CloseResult()
        {
            var dialog = Object.FindObjectOfType<SudokuResultDialog>();
            // The result dialog closes through its "OK" child, within one second.
            PointerInput.Click(dialog.transform.Find("OK").gameObject);
            EngineLoop.Run(1f, Step);
            Assert.True(dialog == null);
        }

        static int Solved(string modeId)
        {
            // The first value of the mode's "Mode_SudokuSolved" statistic, converted to an int, is
            // how many puzzles of that mode have been solved.
            return (int)GameSystem.GetModeWithId(modeId).GetStatisticsValueData("Mode_SudokuSolved").Values[0];
        }

        // The logic solver's answer for the board as it stands (the level puzzles are made to be solved by it).
        static int[] Solution(SudokuSolver solver)
        {
            // The solver must finish the board, since the expected moves come from its answer.
            Assert.True(solver.Solve());
            // Index i maps to cells[i / 9, i % 9], the same row-major order as the boxes.
            return Enumerable.Range(0, 81).Select(i => solver.cells[i / 9, i % 9].value).ToArray();
        }

        /// <summary>
        /// Plays an Easy colour level: a right piece, a wrong one, then the rest until the grid is
        /// full.
        /// </summary>
        [Fact]
        public void ColourSudoku_Easy_ARightPieceStays_AWrongOneIsRemovedForPoints_AndAFullGridWins()
        {
            BeginScene();
            // Cells are invisible (alpha 0) until a piece lands; a colour id is the digit minus
            // one.
            Child("Manager", null).AddComponent<SudokuGameManager>().GameId = "Color Sudoku";
            GameObject table = Child("Table", null, typeof(AudioSource));
            var buttons = Child("ColorButtons", null, typeof(AudioSource));
            var colorButtons = buttons.AddComponent<ColorButtons>();
            colorButtons.buttons = SelectionButtons(buttons, i => ColorButtons.Instance.Button(i));
            colorButtons.activeMark = Child("ActiveMark", buttons).AddComponent<Image>();
            colorButtons.activeMark.raycastTarget = false;
            var sudoku = table.AddComponent<SudokuTable>();
            for (int i = 0; i < 81; i++)
            {
                GameObject cell = Child("Cell" + i, table, typeof(RectTransform), typeof(Image), typeof(Button));
                ((RectTransform)cell.transform).sizeDelta = new Vector2(70f, 70f);
                cell.transform.position = CellPosition(i);
                cell.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
                sudoku.boxes.Add(cell.AddComponent<TableBox>());
            }
            sudoku.sprites = new List<Sprite>(new Sprite[9]);
            sudoku.buttons = colorButtons.buttons;
            sudoku.colors = Enumerable.Repeat(Color.white, 9).ToList();
            sudoku.markTable = Child("Marks", null);
            sudoku.movingBox = Flyer<ColorBoxMove>("Move");
            sudoku.movingBox.speed = 4f;
            sudoku.movingBox.moveCurve = sudoku.movingBox.scaleCurve = new AnimationCurve();
            sudoku.movingShadow = Flyer<ColorBoxShadow>("Shadow");
            sudoku.movingShadow.speed = 4f;
            sudoku.movingShadow.moveCurve = sudoku.movingShadow.scaleCurve = new AnimationCurve();
            sudoku.breakBox = Child("Break", templates, typeof(ParticleSystem)).AddComponent<BreakBox>();
            sudoku.breakBox.timeLength = 0.5f;
            root.SetActive(true);
            // One frame lets the activated scene wake before play starts.
            EngineLoop.Frame(Step);

            SudokuGameManager.Instance.PlayButton();
            Choose(0);
            Assert.Equal(SudokuGameMode.Play, SudokuGameState.Mode);
            // The Easy level deals 40 or 45 givens, shown as locked cells.
            Assert.Contains(sudoku.boxes.Count(b => b.isLocked), new[] { 40, 45 });

            var solver = new SudokuSolver();
            solver.Init(sudoku.boxes);
            int[] solution = Solution(solver);
            List<int> empty = Enumerable.Range(0, 81).Where(i => !sudoku.boxes[i].isLocked).ToList();

            Action<int, int> place = (cell, colour) =>
            {
                PointerInput.Click(colorButtons.buttons[colour].gameObject);
                PointerInput.Click(sudoku.boxes[cell].gameObject);
                EngineLoop.Run(0.4f, Step);
            };

            // Right, with another colour picked while the piece flies: the cell holds the flown colour, and the
            // round's reward is scored.
            int colour = solution[empty[0]] - 1;
            // The second colour click comes while the piece is still in flight, but the cell keeps
            // the colour that was sent.
            PointerInput.Click(colorButtons.buttons[colour].gameObject);
            PointerInput.Click(sudoku.boxes[empty[0]].gameObject);
            // Only a colour with fewer than 9 pieces placed has a visible button, so the second
            // pick is limited to those.
            PointerInput.Click(colorButtons.buttons[Enumerable.Range(0, 9).First(c => c != colour && sudoku.filledColors[c] < 9)].gameObject);
            EngineLoop.Run(0.4f, Step);
            Assert.Equal(colour, sudoku.boxes[empty[0]].colorId);
            Assert.Equal(1f, sudoku.boxes[empty[0]].GetComponent<Image>().color.a);
            // A right piece is scored, and the score becomes 99.
            Assert.Equal(99, SudokuTimeScore.Instance.Score);

            // Wrong: a colour already in the row is taken off again and costs 10 points.
            // (Only colours that are not complete: a complete colour's button is hidden.)
            Func<int, IEnumerable<int>> row = c => Enumerable.Range(c / 9 * 9, 9).Where(i => sudoku.boxes[i].colorId >= 0 && sudoku.filledColors[sudoku.boxes[i].colorId] < 9);
            // For cell c, row lists the cells from c / 9 * 9 on, for example 18 to 26 for c = 20,
            // that hold a colour whose button is still shown. Playing that colour in the same row
            // is always wrong.
            int cell2 = empty.Skip(1).First(c => row(c).Any());
            int taken = row(cell2).First();
            place(cell2, sudoku.boxes[taken].colorId);
            // The wrong piece is taken off again: no colour, alpha 0, and 10 points fewer.
            Assert.Equal(-1, sudoku.boxes[cell2].colorId);
            Assert.Equal(0f, sudoku.boxes[cell2].GetComponent<Image>().color.a);
            Assert.Equal(89, SudokuTimeScore.Instance.Score);

            int solvedBefore = Solved("ColorSudoku_Easy");
            int coins = MoneyManager.Instance.Money;
            // Skip(1) still includes the cleared cell, so every empty cell is filled with the
            // solver's colour.
            foreach (int cell in empty.Skip(1))
                place(cell, solution[cell] - 1);

            Assert.Equal(SudokuGameMode.Solved, SudokuGameState.Mode);
            Assert.Equal(solvedBefore + 1, Solved("ColorSudoku_Easy"));
            // Solving Easy adds one to its solved count and pays 10 coins.
            Assert.Equal(coins + 10, MoneyManager.Instance.Money);
            CloseResult();
            Assert.Equal(SudokuGameMode.None, SudokuGameState.Mode);
            // Closing the result ends the game and clears every cell back to invisible.
            Assert.All(sudoku.boxes, b => Assert.Equal(0f, b.GetComponent<Image>().color.a));
        }

        /// <summary>
        /// Plays a Medium number level, where a wrong digit stays on the board until it is tapped
        /// away.
        /// </summary>
        [Fact]
        public void NumberSudoku_Medium_AWrongDigitStaysUntilTappedAway_AndAFullGridWins()
        {
            BeginScene();
            Child("Manager", null).AddComponent<SudokuGameManager2>().GameId = "Sudoku";
            GameObject numbers = Child("NumberButtons", null, typeof(AudioSource));
            var numberButtons = numbers.AddComponent<NumberButtons>();
            numberButtons.buttons = SelectionButtons(numbers, i => NumberButtons.Instance.Button(i));
            numberButtons.buttons.ForEach(b => b.gameObject.AddComponent<ButtonShake>());
            numberButtons.buttonColors = Enumerable.Repeat(Color.white, 9).ToList();
            // The mark button, pen image and two-entry sprite lists belong to the notes mode,
            // which this test does not use.
            numberButtons.markButton = Child("Mark", numbers, typeof(Image), typeof(Button)).GetComponent<Button>();
            numberButtons.markPenImage = Child("Pen", numbers).AddComponent<Image>();
            numberButtons.markSpriteActive = new Sprite[2];
            numberButtons.markSpriteInActive = new Sprite[2];
            GameObject table = Child("Table", null);
            var sudoku = table.AddComponent<SudokuTable2>();
            for (int i = 0; i < 81; i++)
            {
                // Number cells are world-space TextMeshPro objects without a Button, so they are
                // hit with the mouse.
                GameObject cell = Child("Cell" + i, table, typeof(TextMeshPro));
                cell.transform.position = CellPosition(i);
                sudoku.boxList.Add(cell.AddComponent<NumberBox>());
            }
            sudoku.buttons = numberButtons.buttons;
            sudoku.markTable = Child("Marks", null);
            sudoku.numberMarksTemplate = Child("NumberMarks", templates).AddComponent<NumberMarks>();
            sudoku.moveNumberTemplate = Flyer<MoveNumber>("Move");
            sudoku.moveNumberTemplate.text = Child("Text", sudoku.moveNumberTemplate.gameObject).AddComponent<TextMeshProUGUI>();
            sudoku.moveNumberTemplate.speed = 4f;
            sudoku.moveNumberTemplate.moveCurve = sudoku.moveNumberTemplate.scaleCurve = new AnimationCurve();
            sudoku.moveNumberShadow = Flyer<ColorBoxShadow>("Shadow");
            sudoku.moveNumberShadow.speed = 4f;
            sudoku.moveNumberShadow.moveCurve = sudoku.moveNumberShadow.scaleCurve = new AnimationCurve();
            sudoku.breakBoxTemplate = Child("Break", templates).AddComponent<BreakBox>();
            root.SetActive(true);
            EngineLoop.Frame(Step);

            SudokuGameManager2.Instance.PlayButton();
            Choose(1);
            Assert.Equal(SudokuGameMode.Play, SudokuGameState.Mode);
            // The Medium level deals 30 or 35 givens.
            Assert.Contains(sudoku.boxList.Count(b => b.isLocked), new[] { 30, 35 });

            var solver = new SudokuSolver();
            solver.Init(sudoku.boxList);
            int[] solution = Solution(solver);
            List<int> empty = Enumerable.Range(0, 81).Where(i => !sudoku.boxList[i].isLocked).ToList();

            // A cell is tapped with the mouse; a digit flies there from the selected button.
            Action<int> tap = cell =>
            {
                // The mouse is pressed and released a frame apart over the cell's world position,
                // which is also its screen position.
                Input.MoveMouse(CellPosition(cell));
                Input.PressMouse(0);
                EngineLoop.Frame(Step);
                Input.ReleaseMouse(0);
                EngineLoop.Run(0.4f, Step);
            };
            Action<int, int> place = (cell, digit) =>
            {
                PointerInput.Click(numberButtons.buttons[digit - 1].gameObject);
                tap(cell);
            };

            // Wrong: on Medium the digit stays and scores, until the player taps it away.
            int cell0 = empty[0];
            // The next digit wraps 9 to 1 and is never the right one: for example, 4 becomes 5.
            int wrong = solution[cell0] % 9 + 1;
            place(cell0, wrong);
            Assert.Equal(wrong, sudoku.boxList[cell0].boxNumber);
            // On Medium a wrong digit is scored like any other when it lands.
            Assert.Equal(99, SudokuTimeScore.Instance.Score);
            // Tapping a filled cell takes its digit away and empties its text.
            tap(cell0);
            Assert.Equal(0, sudoku.boxList[cell0].boxNumber);
            Assert.Equal(string.Empty, sudoku.boxList[cell0].numberText.text);

            // Right.
            place(cell0, solution[cell0]);
            Assert.Equal(solution[cell0].ToString(), sudoku.boxList[cell0].numberText.text);

            int solvedBefore = Solved("Sudoku_Medium");
            int coins = MoneyManager.Instance.Money;
            foreach (int cell in empty.Skip(1))
                place(cell, solution[cell]);

            Assert.Equal(SudokuGameMode.Solved, SudokuGameState.Mode);
            Assert.Equal(solvedBefore + 1, Solved("Sudoku_Medium"));
            // Solving Medium pays 20 coins, ten more than Easy.
            Assert.Equal(coins + 20, MoneyManager.Instance.Money);
            CloseResult();
            Assert.Equal(SudokuGameMode.None, SudokuGameState.Mode);
            // Closing the result clears every cell's digit.
            Assert.All(sudoku.boxList, b => Assert.Equal(0, b.boxNumber));
        }

        [Theory]
        [InlineData(25)]
        [InlineData(27)]
        [InlineData(30)]
        [InlineData(35)]
        [InlineData(40)]
        [InlineData(45)]
        public void LevelFile_Holds9999PuzzlesWithItsGivens_ThatTheSolverCompletes(int givens)
        {
            // Each givens count has its own file, "SudokuLevel/Sudoku_" followed by the count.
            byte[] bytes = Resources.Load<TextAsset>("SudokuLevel/Sudoku_" + givens).bytes;
            // 9999 records of 41 bytes; 81 cells packed two to a byte need 41 bytes, with the low
            // half of the last byte unused.
            Assert.Equal(9999 * 41, bytes.Length);
            var solver = new SudokuSolver();
            for (int record = 0; record < 9999; record++)
            {
                var grid = new int[9, 9];
                for (int i = 0; i < 81; i++)
                {
                    // Cell i is in byte i / 2 of its record, the high nibble for even i and the
                    // low nibble for odd i; for example cell 5 is the low nibble of byte 2.
                    byte b = bytes[record * 41 + i / 2];
                    grid[i / 9, i % 9] = i % 2 == 0 ? b >> 4 : b & 0xF;
                }
                /// <summary>
                /// Every record has exactly the number of non-zero cells that the file is named
                /// for.
                /// </summary>
                Assert.Equal(givens, grid.Cast<int>().Count(v => v != 0));
                /// <summary>
                /// Every 97th record, 104 in all from record 0 to record 9991, is solved, with the
                /// solver initialised again for each.
                /// </summary>
                if (record % 97 == 0)
                {
                    solver.Init(grid);
                    Assert.True(solver.Solve() && solver.IsValid(), "record " + record);
                }
            }
        }

        // A full grid: each row is the one before shifted by three, and by one more at each band.
        static int[,] Full()
        {
            // For example row 3, column 0 gives (9 + 1 + 0) % 9 + 1 = 2, while rows 0 to 2 begin
            // with 1, 4 and 7.
            var grid = new int[9, 9];
            for (int r = 0; r < 9; r++)
                for (int c = 0; c < 9; c++)
                    grid[r, c] = (r * 3 + r / 3 + c) % 9 + 1;
            return grid;
        }

        [Fact]
        public void Solver_CompletesASolvedGrid_RefusesAnUnsolvedOne_AndFindsAnInvalidOne()
        {
            var solver = new SudokuSolver();
            solver.Init(Full());
            Assert.True(solver.IsValid());
            // A grid that is already full and valid counts as solved.
            Assert.True(solver.Solve());

            // Without its 1s and 2s the grid has two answers (the two digits swapped): logic cannot finish it.
            int[,] open = Full();
            // Clearing every 1 and 2 leaves 81 - 18 = 63 cells.
            for (int r = 0; r < 9; r++)
                for (int c = 0; c < 9; c++)
                    if (open[r, c] <= 2)
                        open[r, c] = 0;
            solver.Init(open);
            Assert.True(solver.IsValid());
            Assert.False(solver.Solve());
            // The solver places nothing more, so only the 63 givens count as solved.
            Assert.Equal(63, solver.SolvedCells);

            int[,] invalid = Full();
            // Row 4 holds 5 in column 0 and 9 in column 4, so this gives the row two 5s and no 9.
            invalid[4, 4] = invalid[4, 0];
            solver.Init(invalid);
            Assert.False(solver.IsValid());
        }
    }
}
