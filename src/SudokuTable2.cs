/*
 * Builds and runs the Sudoku board. It loads a packed puzzle from a resource chosen by difficulty
 * and shuffles it with transforms that keep a valid grid valid. It then writes the puzzle into the
 * 81 NumberBox cells of boxList, row-major with index = row*9 + column. Per-digit counts in
 * filledNumbers drive NumberButtons' enabled state, and SetupBoxes recolours cells from the static
 * NumberButtons.activeNumber. Update turns a mouse release into placing, removing or marking a
 * digit. Placing spawns a MoveNumber and holds isMoving until NumberPlaced, which scores the move
 * through HandleState and plays row, column and box completion effects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SudokuTable2 : MonoBehaviour
{
    /// <summary>
    /// Parent for the per-cell NumberMarks created in Start.
    /// </summary>
    public GameObject markTable;
    public NumberMarks numberMarksTemplate;
    public MoveNumber moveNumberTemplate;
    public ColorBoxShadow moveNumberShadow;

    /// <summary>
    /// While true, taps toggle pencil marks instead of placing digits. NumberButtons flips it and
    /// keeps every digit button enabled while it is set.
    /// </summary>
    public bool isMarking;

    public BreakBox breakBoxTemplate;
    public ShowLetter showLetterTemplate;

    public static SudokuTable2 Instance { get; private set; }

    public SudokuDifficulty Difficulty { get; private set; }

    private void Awake()
    {
        Instance = this;
    }

    public List<NumberBox> boxList = new List<NumberBox>();
    public List<Button> buttons = new List<Button>();
    public Color lockActiveColor;
    public Color lockColor;
    public Color activeColor;
    public Color inActiveColor;

    /// <summary>
    /// LoadSudokuLevel picks from this array by index: Hard uses 0 or 1, Medium 2 or 3, Easy 4 or
    /// 5.
    /// </summary>
    private string[] levels = new string[] { "Sudoku_25", "Sudoku_27", "Sudoku_30", "Sudoku_35", "Sudoku_40", "Sudoku_45" };
    /// <summary>
    /// filledNumbers[d-1] counts the cells currently holding digit d. A count of 9 means the digit
    /// is complete.
    /// </summary>
    public int[] filledNumbers = new int[9];

    /// <summary>
    /// Set when a placement animation starts and cleared in NumberPlaced, so another empty cell
    /// cannot be filled while a digit is in flight.
    /// </summary>
    private bool isMoving;

    private SudokuSolver solver = new SudokuSolver();

    public int[,] LoadSudokuLevel(int seed, SudokuDifficulty difficulty)
    {
        int index = 0;

        // Seeding here also fixes every later RandomValue result, including those in Regenerate,
        // which CreateSudoku runs right after this.
        UnityEngine.Random.InitState(seed);

        switch (difficulty)
        {
            case SudokuDifficulty.Easy:
                index = 4;
                // RandomValue(1000) yields 0–999, so values 501–999 pick the second file of the
                // pair, just under half the time.
                index += RandomValue(1000) > 500 ? 1 : 0;
                break;
            case SudokuDifficulty.Medium:
                index = 2;
                index += RandomValue(1000) > 500 ? 1 : 0;
                break;
            case SudokuDifficulty.Hard:
                index = 0;
                index += RandomValue(1000) > 500 ? 1 : 0;
                break;
        }

        TextAsset txt = Resources.Load<TextAsset>("SudokuLevel/" + levels[index]);
        // Each puzzle occupies 41 bytes, so puzzle k starts at byte k*41; for example, k = 3
        // starts at byte 123. The resource must be long enough for the largest index
        // RandomValue(10000) can return, 9998.
        int puzzleIndex = RandomValue(10000);
        int puzzlePosition = puzzleIndex * 41;

        int[,] task = new int[9, 9];

        int lineIndex = 0;
        int colIndex = 0;

        // Each byte packs two cells, high nibble first, filling each row left to right. 41 bytes
        // give 82 nibbles for 81 cells, so the low nibble of the last byte is never stored. A 0
        // nibble is an empty cell.
        for (int count = 0; count < 41; count++)
        {
            byte b = txt.bytes[(count + puzzlePosition)];

            int t1 = (b & 0xF0) >> 4;
            int t2 = (b & 0x0F);

            task[lineIndex, colIndex] = t1;
            colIndex++;
            if (colIndex > 8)
            {
                colIndex = 0;
                lineIndex++;
            }

            // After the 81st cell lineIndex becomes 9, and this guard stops a write past the grid.
            if (lineIndex < 9)
            {
                task[lineIndex, colIndex] = t2;
            }

            colIndex++;
            if (colIndex > 8)
            {
                colIndex = 0;
                lineIndex++;
            }
        }

        return task;
    }

    /// <summary>
    /// Random.Range with int arguments excludes the upper bound, so the raw value is 0–9998 and the
    /// result runs from 0 to max-1. For example, max 10 gives 0–9.
    /// </summary>
    private int RandomValue(int max)
    {
        return UnityEngine.Random.Range(0, 9999) % max;
    }

    public void CreateSudoku(SudokuDifficulty difficulty)
    {
        Difficulty = difficulty;

        SoundPlayer.PlaySound(4, 1.0f);
        // The tick count, truncated to int, is the seed, so a new game normally gets a different
        // puzzle and shuffle.
        long difWikipedia = System.DateTime.Now.Ticks;

        int[,] task = LoadSudokuLevel((int)difWikipedia, difficulty);

        // The shuffle runs before the cells are written, so the displayed grid and the locked
        // givens come from the same transformed array.
        Regenerate(task);

        CreateSudokuPuzzle(task);
        CalculateFilledNumbers();

        // Straightens the buttons and returns the selection to digit 1 (index 0).
        NumberButtons.Instance.SetupAngle();
        NumberButtons.activeNumber = 0;
        NumberButtons.Instance.UpdateButtonState();
        // SetupBoxes calls UpdateButtonState again, now with marking off, so the buttons end in
        // their play-mode state.
        isMarking = false;
        SetupBoxes();
    }

    /// <summary>
    /// Non-zero entries become shown, locked givens and zeros become empty, editable cells.
    /// table[a, b] is row a, column b and maps to boxList[a*9 + b], with SetGridInfo receiving the
    /// column first. Every cell gets size 0.2 and speed 2.
    /// </summary>
    public void CreateSudokuPuzzle(int[,] table)
    {
        for (int a = 0; a < 9; a++)
        {
            for (int b = 0; b < 9; b++)
            {
                int index = a * 9 + b;

                int n = table[a, b];

                if (n != 0)
                {
                    boxList[index].SetShow();
                    boxList[index].SetNumber(n, true);
                    boxList[index].SetLock(true);
                    boxList[index].SetGridInfo(b, a);
                    boxList[index].size = 0.2f;
                    boxList[index].speed = 2;
                }
                else
                {
                    boxList[index].SetGridInfo(b, a);
                    boxList[index].SetNumber(0, false);
                    boxList[index].SetLock(false);
                    boxList[index].size = 0.2f;
                    boxList[index].speed = 2;
                }
            }
        }

        CalculateFilledNumbers();
    }

    /// <summary>
    /// Each step keeps a valid grid valid: relabelling two digits, mirroring, transposing, a
    /// quarter turn, or swapping the same pair of columns or rows inside all three bands. The
    /// counts are 0–9 digit swaps (equal picks skipped), 0–8 symmetry steps and 0–2 band-internal
    /// swaps.
    /// </summary>
    private void Regenerate(int[,] sudoku)
    {
        int iterations = RandomValue(10);
        for (int i = 0; i < iterations; i++)
        {
            int x = RandomValue(9) + 1;
            int y = RandomValue(9) + 1;

            if (x != y)
            {
                SwapNumbers(sudoku, x, y);
            }
        }

        iterations = RandomValue(9);
        for (int i = 0; i < iterations; i++)
        {
            switch (RandomValue(5))
            {
                case 0:
                    FlipHorizontal(sudoku);
                    break;
                case 1:
                    FlipVertical(sudoku);
                    break;
                case 2:
                    FlipDiagonal0to8(sudoku);
                    break;
                case 3:
                    FlipDiagonal8to0(sudoku);
                    break;
                case 4:
                    Rotate(sudoku);
                    break;
            }
        }

        iterations = RandomValue(3);
        for (int i = 0; i < iterations; i++)
        {
            switch (RandomValue(7))
            {
                // Each case swaps the same positions within every band, for example columns 0↔2,
                // 3↔5 and 6↔8, so no column or row leaves its 3×3 band.
                case 0:
                    SwapCol(sudoku, 0, 2);
                    SwapCol(sudoku, 3, 5);
                    SwapCol(sudoku, 6, 8);
                    break;
                case 1:
                    SwapRow(sudoku, 0, 2);
                    SwapRow(sudoku, 3, 5);
                    SwapRow(sudoku, 6, 8);
                    break;
                case 2:
                    SwapCol(sudoku, 0, 1);
                    SwapCol(sudoku, 3, 4);
                    SwapCol(sudoku, 6, 7);
                    break;
                case 3:
                    SwapRow(sudoku, 0, 1);
                    SwapRow(sudoku, 3, 4);
                    SwapRow(sudoku, 6, 7);
                    break;
                case 4:
                    SwapCol(sudoku, 1, 2);
                    SwapCol(sudoku, 4, 5);
                    SwapCol(sudoku, 7, 8);
                    break;
                case 5:
                    SwapRow(sudoku, 1, 2);
                    SwapRow(sudoku, 4, 5);
                    SwapRow(sudoku, 7, 8);
                    break;
            }
        }
    }

    /// <summary>
    /// Swaps rows s and t in place across all 9 columns.
    /// </summary>
    public void SwapRow(int[,] sudoku, int s, int t)
    {
        for (int i = 0; i < 9; i++)
        {
            int tmp = sudoku[s, i];
            sudoku[s, i] = sudoku[t, i];
            sudoku[t, i] = tmp;
        }
    }

    /// <summary>
    /// Swaps columns a and b in place across all 9 rows.
    /// </summary>
    public void SwapCol(int[,] sudoku, int a, int b)
    {
        for (int i = 0; i < 9; i++)
        {
            int tmp = sudoku[i, a];
            sudoku[i, a] = sudoku[i, b];
            sudoku[i, b] = tmp;
        }
    }

    /// <summary>
    /// Mirrors left to right. b runs 0–3 and pairs with 8–b, so column 4 stays put.
    /// </summary>
    private void FlipHorizontal(int[,] sudoku)
    {
        for (int a = 0; a < 9; a++)
        {
            for (int b = 0; b < 4; b++)
            {
                int tmp = sudoku[a, b];
                sudoku[a, b] = sudoku[a, 8 - b];
                sudoku[a, 8 - b] = tmp;
            }
        }
    }

    /// <summary>
    /// Mirrors top to bottom. a runs 0–3 and pairs with 8–a, so row 4 stays put.
    /// </summary>
    private void FlipVertical(int[,] sudoku)
    {
        for (int a = 0; a < 4; a++)
        {
            for (int b = 0; b < 9; b++)
            {
                int tmp = sudoku[a, b];
                sudoku[a, b] = sudoku[8 - a, b];
                sudoku[8 - a, b] = tmp;
            }
        }
    }

    /// <summary>
    /// Transposes the grid. Visiting only b &gt; a swaps each off-diagonal pair exactly once;
    /// visiting both halves would swap each pair back.
    /// </summary>
    private void FlipDiagonal0to8(int[,] sudoku)
    {
        for (int a = 0; a < 9; a++)
        {
            for (int b = 0; b < 9; b++)
            {
                if (b > a)
                {
                    int tmp = sudoku[a, b];
                    sudoku[a, b] = sudoku[b, a];
                    sudoku[b, a] = tmp;
                }
            }
        }
    }

    /// <summary>
    /// Swaps each cell above the main diagonal with its mirror below, one swap per pair, leaving
    /// the diagonal unchanged.
    /// </summary>
    private void FlipDiagonal8to0(int[,] sudoku)
    {
        for (int a = 0; a < 9; a++)
        {
            for (int b = 0; b < 9; b++)
            {
                if (a < b)
                {
                    int tmp = sudoku[a, b];
                    sudoku[a, b] = sudoku[b, a];
                    sudoku[b, a] = tmp;
                }
            }
        }
    }

    /// <summary>
    /// Copies first because the writes land on cells that still have to be read.
    /// </summary>
    private void Rotate(int[,] sudoku)
    {
        int[,] copy = new int[9, 9];

        for (int a = 0; a < 9; a++)
        {
            for (int b = 0; b < 9; b++)
            {
                copy[a, b] = sudoku[a, b];
            }
        }

        for (int x = 0; x < 9; x++)
        {
            for (int y = 0; y < 9; y++)
            {
                // Maps [x, y] to [y, 8-x], a quarter turn. For example, [0, 0] goes to [0, 8] and
                // [8, 0] goes to [0, 0].
                sudoku[y, 8 - x] = copy[x, y];
            }
        }
    }

    /// <summary>
    /// Exchanges every a with every b. The else keeps a cell just changed to b from being turned
    /// back into a in the same pass, and cells holding neither value are untouched.
    /// </summary>
    public void SwapNumbers(int[,] sudoku, int a, int b)
    {
        if (a != b)
        {
            for (int x = 0; x < 9; x++)
            {
                for (int y = 0; y < 9; y++)
                {
                    if (sudoku[x, y] == a)
                    {
                        sudoku[x, y] = b;
                    }
                    else
                    {
                        if (sudoku[x, y] == b)
                        {
                            sudoku[x, y] = a;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Needs box.boxNumber still set, so it must run before the cell is cleared, as DeleteBox and
    /// Update do.
    /// </summary>
    public void DecFilledNumber(NumberBox box)
    {
        int index = box.boxNumber - 1;
        filledNumbers[index]--;
    }

    /// <summary>
    /// When a digit's count reaches exactly 9, every cell holding it gets angle 720 and its
    /// button's ButtonShake plays. Counts above 9 do not trigger this again.
    /// </summary>
    public void AddFilledNumber(NumberBox box)
    {
        int index = box.boxNumber - 1;
        filledNumbers[index]++;

        if(filledNumbers[index] == 9)
        {
            AnimateSameNumbers(index + 1);

            ButtonShake buttonShake = NumberButtons.Instance.buttons[index].GetComponent<ButtonShake>();
            buttonShake.isPlay = true;
        }
    }

    /// <summary>
    /// Rebuilds the counts from scratch from boxList; empty cells (0) are skipped.
    /// </summary>
    public void CalculateFilledNumbers()
    {
        for (int a = 0; a < filledNumbers.Length; a++)
        {
            filledNumbers[a] = 0;
        }
        
        for (int a = 0; a < boxList.Count; a++)
        {
            int number = boxList[a].boxNumber;
            if(number > 0)
            {
                filledNumbers[number-1]++;
            }
        }
    }

    /// <summary>
    /// Reinitialises the solver from the current cells. IsSolved and the IsValid check in
    /// HandleState read that state, so IsFilled must run before them.
    /// </summary>
    public bool IsFilled()
    {
        solver.Init(boxList);
        return solver.SolvedCells == 81;
    }

    public bool IsSolved()
    {
        return solver.IsValid();
    }

    /// <summary>
    /// Decrements the count before clearing the cell, then spawns a break effect at the cell,
    /// parented to the table.
    /// </summary>
    public void DeleteBox(NumberBox box)
    {
        DecFilledNumber(box);
        box.SetNumber(0, false);

        BreakBox breakBox = Instantiate<BreakBox>(breakBoxTemplate);
        breakBox.transform.SetParent(transform);
        breakBox.transform.SetPositionAndRotation(box.transform.position, Quaternion.identity);
    }

    /// <summary>
    /// Scores a placement. On Easy, an invalid placement on a board that is not yet full costs 10
    /// points and is removed. Medium and Hard award the score regardless and judge only the full
    /// board. A full board ends in Solved (with score) or NotSolved.
    /// </summary>
    public void HandleState(NumberBox box)
    {
        switch (Difficulty)
        {
            case SudokuDifficulty.Easy:
                {
                    if (IsFilled())
                    {
                        if (IsSolved())
                        {
                            SudokuTimeScore.Instance.AddScore();
                            SudokuGameManager2.Instance.Solved();
                        }
                        else
                        {
                            SudokuGameManager2.Instance.NotSolved();
                        }
                    }
                    else
                    {
                        // solver still holds the state loaded by IsFilled just above.
                        if(!solver.IsValid())
                        {
                            SudokuTimeScore.Instance.DelScore(10);
                            DeleteBox(box);
                        }
                        else
                        {
                            SudokuTimeScore.Instance.AddScore();
                        }
                    }
                }
                break;
            case SudokuDifficulty.Medium:
                {
                    if (IsFilled())
                    {
                        if (IsSolved())
                        {
                            SudokuTimeScore.Instance.AddScore();
                            SudokuGameManager2.Instance.Solved();
                        }
                        else
                        {
                            SudokuGameManager2.Instance.NotSolved();
                        }
                    }
                    else
                    {
                        SudokuTimeScore.Instance.AddScore();
                    }
                }
                break;
            case SudokuDifficulty.Hard:
                {
                    if (IsFilled())
                    {
                        if (IsSolved())
                        {
                            SudokuTimeScore.Instance.AddScore();
                            SudokuGameManager2.Instance.Solved();
                        }
                        else
                        {
                            SudokuGameManager2.Instance.NotSolved();
                        }
                    }
                    else
                    {
                        SudokuTimeScore.Instance.AddScore();
                    }
                }
                break;
        }
    }

    /// <summary>
    /// index is a digit from 1 to 9, since AddFilledNumber passes index + 1.
    /// </summary>
    public void AnimateSameNumbers(int index)
    {
        for(int a = 0; a < boxList.Count; a++)
        {
            if(boxList[a].boxNumber == index)
            {
                boxList[a].angle = 720.0f;
            }
        }
    }

    /// <summary>
    /// Clears marks and every cell, givens included. The recount then gives all zeros, so every
    /// digit button becomes available again.
    /// </summary>
    public void Delete()
    {
        SudokuTimeScore.Instance.ResetSystem();

        DeleteColorMarks();
        DeleteTableBoxs();
        CalculateFilledNumbers();
        NumberButtons.Instance.UpdateButtonState();
    }

    public void DeleteColorMarks()
    {
        for (int a = 0; a < boxList.Count; a++)
        {
            boxList[a].numberMarks.Clear();
        }
    }

    public void DeleteTableBoxs()
    {
        for (int a = 0; a < boxList.Count; a++)
        {
            boxList[a].SetNumber(0, false);
        }
    }

    /// <summary>
    /// Counting comes before scoring, and HandleState may clear the cell on Easy. The completion
    /// checks therefore run only if the cell still holds a digit, and the reward sound plays once
    /// even when a row, column and box complete together. isMoving is released last and the cells
    /// are recoloured.
    /// </summary>
    public void NumberPlaced(NumberBox nb)
    {
        AddFilledNumber(nb);
        HandleState(nb);

        if (nb.boxNumber > 0)
        {
            int anim = 0;

            if (AnimHorizontalLine(nb))
            {
                anim++;
            }
            if (AnimVerticalLine(nb))
            {
                anim++;
            }
            if (AnimBox(nb))
            {
                anim++;
            }
            if (anim > 0)
            {
                SoundPlayer.PlaySound("reward", 1.0f);
            }
        }

        isMoving = false;
        SetupBoxes();
    }

    /// <summary>
    /// Creates one NumberMarks per cell, positions it over the cell under markTable and hides it
    /// with Clear before handing it to the cell.
    /// </summary>
    private void Start()
    {
        for (int a = 0; a < boxList.Count; a++)
        {
            NumberMarks numberMark = Instantiate<NumberMarks>(numberMarksTemplate);
            numberMark.Clear();
            numberMark.transform.SetParent(markTable.transform, true);
            numberMark.transform.SetPositionAndRotation(boxList[a].transform.position, Quaternion.identity);
            boxList[a].SetNumberMarks(numberMark, false);
        }
    }

    /// <summary>
    /// Later assignments win. Every cell starts inactive, cells holding the selected digit turn
    /// active (activeNumber is 0-based, hence + 1), and locked cells are then overridden with lock
    /// colours. The method ends by refreshing the buttons.
    /// </summary>
    public void SetupBoxes()
    {
        for (int a = 0; a < boxList.Count; a++)
        {
            boxList[a].SetTextColor(inActiveColor);

            if (boxList[a].boxNumber == NumberButtons.activeNumber + 1)
            {
                boxList[a].SetTextColor(activeColor);
            }

            if (boxList[a].isLocked)
            {
                if (boxList[a].boxNumber == NumberButtons.activeNumber + 1)
                {
                    boxList[a].SetTextColor(lockActiveColor);
                }
                else
                {
                    boxList[a].SetTextColor(lockColor);
                }
            }
        }

        NumberButtons.Instance.UpdateButtonState();
    }

    /// <summary>
    /// Returns the cell whose centre is nearest the pointer in world space, but only within 29
    /// units; otherwise it returns null.
    /// </summary>
    private NumberBox FindBoxTouch()
    {
        float minDistance = 29;
        float distance = 10000000;
        int activeId = -1;

        Vector2 mPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

        for (int count = 0; count < boxList.Count; count++)
        {
            Vector2 sPos = boxList[count].transform.position;
            float d = Vector2.Distance(mPos, sPos);

            if (d < distance)
            {
                if (d < minDistance)
                {
                    activeId = count;
                    distance = d;
                }
            }
        }
        if (activeId >= 0)
        {
            return boxList[activeId];
        }
        return null;
    }

    /// <summary>
    /// number is a 1-based digit here, unlike activeNumber. Locked cells keep their colours.
    /// </summary>
    public void SetupActiveColor(int number)
    {
        for (int a = 0; a < boxList.Count; a++)
        {
            if (boxList[a].boxNumber == number)
            {
                if (!boxList[a].isLocked)
                {
                    boxList[a].SetTextColor(activeColor);
                }
            }
            else
            {
                if (!boxList[a].isLocked)
                {
                    boxList[a].SetTextColor(inActiveColor);
                }
            }
        }
    }


    /// <summary>
    /// Counts non-empty cells sharing nb.y; at 9 it sets angle 720 on all of them and returns true.
    /// Whether the digits are correct is not checked.
    /// </summary>
    private bool AnimHorizontalLine(NumberBox nb)
    {
        int pos = nb.y;
        int filled = 0;
        for (int a = 0; a < boxList.Count; a++)
        {
            if (boxList[a].y == pos)
            {
                if (boxList[a].boxNumber > 0)
                {
                    filled++;
                }
            }
        }

        if (filled == 9)
        {
            for (int a = 0; a < boxList.Count; a++)
            {
                if (boxList[a].y == pos)
                {
                    boxList[a].angle = 720;
                }
            }
            return true;
        }
        return false;
    }
    /// <summary>
    /// Same as AnimHorizontalLine, grouping cells by x instead of y.
    /// </summary>
    private bool AnimVerticalLine(NumberBox nb)
    {
        int pos = nb.x;
        int filled = 0;
        for (int a = 0; a < boxList.Count; a++)
        {
            if (boxList[a].x == pos)
            {
                if (boxList[a].boxNumber > 0)
                {
                    filled++;
                }
            }
        }

        if (filled == 9)
        {
            for (int a = 0; a < boxList.Count; a++)
            {
                if (boxList[a].x == pos)
                {
                    boxList[a].angle = 720;
                }
            }
            return true;
        }
        return false;
    }
    /// <summary>
    /// Same check again, grouping cells by t.
    /// </summary>
    private bool AnimBox(NumberBox nb)
    {
        int pos = nb.t;
        int filled = 0;
        for (int a = 0; a < boxList.Count; a++)
        {
            if (boxList[a].t == pos)
            {
                if (boxList[a].boxNumber > 0)
                {
                    filled++;
                }
            }
        }

        if (filled == 9)
        {
            for (int a = 0; a < boxList.Count; a++)
            {
                if (boxList[a].t == pos)
                {
                    boxList[a].angle = 720;
                }
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Acts only on a left mouse button release and only while the game mode is Play.
    /// </summary>
    void Update()
    {
        if (SudokuGameState.Mode == SudokuGameMode.Play)
        {
            if (Input.GetMouseButtonUp(0))
            {
                NumberBox nb = FindBoxTouch();
                if (nb != null)
                {
                    if (isMarking)
                    {
                        // Marks can only be toggled on empty cells; a tap on a filled cell does
                        // nothing in marking mode.
                        if(nb.numberText.text == string.Empty)
                        {
                            nb.SetNumberMarksValue(NumberButtons.activeNumber);
                        }
                    }
                    else
                    {
                        if (!nb.isLocked && !isMoving)
                        {
                            // Tapping a filled, unlocked cell removes its digit with a break
                            // effect, using the same steps as DeleteBox plus a button refresh.
                            if (nb.numberText.text != string.Empty)
                            {
                                DecFilledNumber(nb);
                                nb.SetNumber(0, false);

                                BreakBox bb = Instantiate<BreakBox>(breakBoxTemplate);
                                bb.transform.SetParent(transform);
                                bb.transform.SetPositionAndRotation(nb.transform.position, Quaternion.identity);

                                NumberButtons.Instance.UpdateButtonState();
                            }
                            else
                            {
                                // Tapping an empty cell flies the selected digit from its button
                                // to the cell. isMoving blocks further placements until
                                // NumberPlaced clears it.
                                isMoving = true;
                                Vector3 sPos = NumberButtons.Instance.buttons[NumberButtons.activeNumber].transform.position;

                                ColorBoxShadow boxShadow = Instantiate<ColorBoxShadow>(moveNumberShadow);
                                boxShadow.startPosition = sPos;
                                boxShadow.endPosition = nb.transform.position;
                                boxShadow.transform.SetParent(transform);
                                boxShadow.transform.SetPositionAndRotation(sPos, Quaternion.identity);

                                MoveNumber mn = Instantiate<MoveNumber>(moveNumberTemplate);
                                mn.SetId(NumberButtons.activeNumber);
                                mn.startPosition = sPos;
                                mn.endPosition = nb.transform.position;
                                mn.numberBox = nb;
                                // The flying digit takes its colour from this class's own buttons
                                // list at activeNumber.
                                mn.GetComponent<Image>().color = buttons[NumberButtons.activeNumber].GetComponent<Image>().color;
                                mn.transform.SetParent(transform);
                                mn.transform.SetPositionAndRotation(sPos, Quaternion.identity);
                            }
                        }

                        // Tapping a locked given whose digit is not yet complete selects that
                        // digit, as pressing its button would.
                        if (nb.isLocked && filledNumbers[nb.boxNumber - 1] < 9)
                        {
                            NumberButtons.activeNumber = nb.boxNumber - 1;
                            SetupBoxes();

                            NumberButtons.Instance.Button(nb.boxNumber - 1);
                        }
                    }
                }

            }
        }
    }
}
