/*
 * Runs a 9×9 colour Sudoku board whose 81 cells are the boxes list in row-major order, with values
 * 1..9 shown as the colours 0..8 and -1 meaning empty. CreateSudoku loads a packed puzzle from a
 * level resource, shuffles it with validity-preserving transforms and lights the given cells as
 * locked boxes. BoxInside turns a tap into a pencil mark, a flying ColorBoxMove or the removal of
 * a placed colour. When a moving box lands, CreateBox(ColorBoxMove) places it, clears that
 * colour's marks from the row, column and block, scores the move through HandleState and plays
 * completion animations. After each change, the per-colour counts and the colour buttons are
 * recomputed.
 */
using System;
using System.Collections.Generic;
using MinigameExtentions;
using TelneVia.ORF.SaveData;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Cell index i maps to row i / 9 and column i % 9, so boxes must hold 81 entries in that order.
/// </summary>
public class SudokuTable : MonoBehaviour {
    public static SudokuTable Instance { get; private set; }

    /// <summary>
    /// Every method indexes this list by row * 9 + column up to 80, so it needs exactly 81 boxes.
    /// </summary>
    public List<TableBox> boxes = new List<TableBox>();
    public List<Sprite> sprites = new List<Sprite>();
    public List<Button> buttons = new List<Button>();
    public List<Color> colors = new List<Color>();

    public ColorMarks colorMark;
    public ColorBoxMove movingBox;
    public ColorBoxShadow movingShadow;
    public BreakBox breakBox;

    public GameObject markTable;

    /// <summary>
    /// While true, a tap on an empty cell toggles a pencil mark for the active colour instead of
    /// sending a coloured box.
    /// </summary>
    public bool isMarking = false;
    /// <summary>
    /// Holds how many cells show each colour id 0..8; it is rebuilt from the boxes by
    /// CalculateFilledColors and is not saved by Unity.
    /// </summary>
    [NonSerialized]
    public int[] filledColors = new int[9];

    private AudioSource audioS;

    /// <summary>
    /// Indexed by LoadSudokuLevel: Hard picks 0 or 1, Medium 2 or 3 and Easy 4 or 5, so the last
    /// two names are the only ones Easy uses.
    /// </summary>
    private string[] levels = { "Sudoku_25", "Sudoku_27", "Sudoku_30", "Sudoku_35", "Sudoku_40", "Sudoku_45" };

    /// <summary>
    /// Visible cells of the active colour shrink to this scale in SetupActiveSize, and all other
    /// visible cells go back to full size.
    /// </summary>
    private Vector3 activeScale = new Vector3(0.9f, 0.9f, 0.9f);
    private Vector3 inActiveScale = new Vector3(1.0f, 1.0f, 1.0f);

    void Awake() {
        Instance = this;

        audioS = GetComponent<AudioSource>();

        for (int i = 0; i < boxes.Count; i++) {
            // Each box gets its own list index, which matches the row * 9 + column position used
            // elsewhere.
            boxes[i].Setup(i);
        }
    }

    /// <summary>
    /// Seeding Unity's random generator here also fixes every later RandomValue call, including
    /// those in Regenerate, so one seed gives one exact puzzle.
    /// </summary>
    public int[,] LoadSudokuLevel(int seed, SudokuDifficulty difficulty) {
        int randomLevel = 0;

        UnityEngine.Random.InitState(seed);

        switch (difficulty) {
            case SudokuDifficulty.Easy:
                randomLevel = 4;
                // RandomValue(1000) returns 0..998, so values above 500 pick the second level of
                // the pair slightly less than half the time.
                randomLevel += RandomValue(1000) > 500 ? 1 : 0;
                break;

            case SudokuDifficulty.Medium:
                randomLevel = 2;
                randomLevel += RandomValue(1000) > 500 ? 1 : 0;
                break;

            case SudokuDifficulty.Hard:
                randomLevel = 0;
                randomLevel += RandomValue(1000) > 500 ? 1 : 0;
                break;
        }

        // A difficulty outside the three cases leaves randomLevel at 0.
        TextAsset sudokuLevel = Resources.Load<TextAsset>("SudokuLevel/" + levels[randomLevel]);

        // Each puzzle is a 41-byte record, so record n starts at byte n * 41; for example, record
        // 3 starts at byte 123. The resource must hold a record at every offset RandomValue(10000)
        // can return, which is up to 9998, or reading its bytes throws.
        int randomIndex = RandomValue(10000);
        int index = randomIndex * 41;
        int[,] sudoku = new int[9, 9];

        int row = 0;
        int column = 0;

        // Each byte packs two cells, high nibble first, and a 0 nibble marks an empty cell. 41
        // bytes give 82 nibbles for 81 cells: byte 41's high nibble lands in [8,8], and the row
        // then becomes 9.
        for (int i = 0; i < 41; i++) {
            byte b = sudokuLevel.bytes[i + index];

            int high = (b & (0xF << 4)) >> 4;
            int low = (b & 0xF);

            sudoku[row, column] = high;
            column++;
            if (column > 8) {
                column = 0;
                row++;
            }

            // This guard drops the unused low nibble of the last byte, which would otherwise write
            // to row 9 and go out of range.
            if (row < 9) {
                sudoku[row, column] = low;
            }

            column++;
            if (column > 8) {
                column = 0;
                row++;
            }
        }

        return sudoku;
    }

    /// <summary>
    /// Range with int bounds excludes 9999, so r is 0..9998 and the result is 0..max-1. For
    /// example, max 10 gives 0..9, and max 10000 still gives 0..9998.
    /// </summary>
    private int RandomValue(int max) {
        int r = UnityEngine.Random.Range(0, 9999);
        return r % max;
    }

    public SudokuDifficulty Difficulty { get; private set; }

    public void CreateSudoku(SudokuDifficulty difficulty) {
        Difficulty = difficulty;
        SoundPlayer.PlaySound(4, 1);

        // The tick count is cast to int, which keeps its low 32 bits; the result is just a
        // changing seed.
        int seed = (int)DateTime.Now.Ticks;
        int[,] sudoku2 = LoadSudokuLevel(seed, difficulty);

        // Regenerate must run before CreateSudokuPuzzle because it rewrites the array in place and
        // the boxes are lit from the result.
        Regenerate(sudoku2);
        CreateSudokuPuzzle(sudoku2);

        CalculateFilledColors();
        ColorButtons.Instance.UpdateButtonState();
    }

    /// <summary>
    /// Each step maps a valid Sudoku to another valid one, so the puzzle's solvability is kept. The
    /// steps are relabelling values, mirroring or rotating the whole grid, and swapping lines that
    /// stay inside their band of three. Empty cells (0) move with the grid but are never
    /// relabelled.
    /// </summary>
    private void Regenerate(int[,] sudoku) {
        // From 0 to 9 value swaps are applied, each between two values in 1..9; a draw of two
        // equal values is skipped.
        int iterations = RandomValue(10);
        for (int k = 0; k < iterations; k++) {
            int a = RandomValue(9) + 1;
            int b = RandomValue(9) + 1;

            if (a != b) {
                SwapNumbers(sudoku, a, b);
            }
        }

        // From 0 to 8 whole-grid symmetry steps follow, each chosen from the five cases.
        iterations = RandomValue(9);
        for (int k = 0; k < iterations; k++) {
            switch (RandomValue(5)) {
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

        // From 0 to 2 line swaps follow. Each case swaps the same pair of offsets in all three
        // bands or stacks, so every line stays in its own 3-wide block. A roll of 6 matches no
        // case and leaves the grid as it is for that iteration.
        iterations = RandomValue(3);
        for (int k = 0; k < iterations; k++) {
            switch (RandomValue(7)) {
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
    /// Exchanges every cell of rows s and t in place; the caller keeps both rows in one band so
    /// blocks stay valid.
    /// </summary>
    public void SwapRow(int[,] sudoku, int s, int t) {
        for (int i = 0; i < 9; i++) {
            int temp = sudoku[s, i];

            sudoku[s, i] = sudoku[t, i];
            sudoku[t, i] = temp;
        }
    }

    /// <summary>
    /// Same as SwapRow, but for columns a and b.
    /// </summary>
    public void SwapCol(int[,] sudoku, int a, int b) {
        for (int i = 0; i < 9; i++) {
            int temp = sudoku[i, a];
            sudoku[i, a] = sudoku[i, b];
            sudoku[i, b] = temp;
        }
    }

    /// <summary>
    /// Mirrors each row left to right. Only x &lt; 4 is visited so each pair swaps once, and column
    /// 4 stays in place.
    /// </summary>
    private void FlipHorizontal(int[,] sudoku) {
        for (int y = 0; y < 9; y++) {
            for (int x = 0; x < 4; x++) {
                int temp = sudoku[y, x];
                sudoku[y, x] = sudoku[y, 8 - x];
                sudoku[y, 8 - x] = temp;
            }
        }
    }

    /// <summary>
    /// Mirrors the grid top to bottom; row 4 is the fixed middle row.
    /// </summary>
    private void FlipVertical(int[,] sudoku) {
        for (int y = 0; y < 4; y++) {
            for (int x = 0; x < 9; x++) {
                int temp = sudoku[y, x];
                sudoku[y, x] = sudoku[8 - y, x];
                sudoku[8 - y, x] = temp;
            }
        }
    }

    /// <summary>
    /// Transposes the grid across the main diagonal. Only cells with x &gt; y swap so each pair is
    /// exchanged once; visiting both halves would swap them back.
    /// </summary>
    private void FlipDiagonal0to8(int[,] sudoku) {
        for (int y = 0; y < 9; y++) {
            for (int x = 0; x < 9; x++) {
                if (x > y) {
                    int temp = sudoku[y, x];
                    sudoku[y, x] = sudoku[x, y];
                    sudoku[x, y] = temp;
                }
            }
        }
    }

    /// <summary>
    /// Swaps [x,y] with [y,x] for x &lt; y, which also mirrors the grid across the main diagonal
    /// with one swap per pair.
    /// </summary>
    private void FlipDiagonal8to0(int[,] sudoku) {
        for (int x = 0; x < 9; x++) {
            for (int y = 0; y < 9; y++) {
                if (x < y) {
                    int temp = sudoku[x, y];
                    sudoku[x, y] = sudoku[y, x];
                    sudoku[y, x] = temp;
                }
            }
        }
    }

    /// <summary>
    /// Rotates 90° clockwise: the cell at [row r, col c] moves to [c, 8 - r], so [0,0] goes to
    /// [0,8]. The copy is needed because writing in place would overwrite cells before they are
    /// read.
    /// </summary>
    private void Rotate(int[,] sudoku) {
        int[,] old = new int[9, 9];

        for (int x = 0; x < 9; x++) {
            for (int y = 0; y < 9; y++) {
                old[x, y] = sudoku[x, y];
            }
        }

        for (int x = 0; x < 9; x++) {
            for (int y = 0; y < 9; y++) {
                sudoku[y, 8 - x] = old[x, y];
            }
        }
    }

    /// <summary>
    /// Exchanges the two values everywhere in the grid. The else-if stops a cell just changed from
    /// a to b from being turned back to a in the same pass.
    /// </summary>
    public void SwapNumbers(int[,] sudoku, int a, int b) {
        if (a != b) {
            for (int x = 0; x < 9; x++) {
                for (int y = 0; y < 9; y++) {
                    if (sudoku[x, y] == a) {
                        sudoku[x, y] = b;
                    } else if (sudoku[x, y] == b) {
                        sudoku[x, y] = a;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Skips empty boxes (-1); any colorId must be below 9 to fit the array.
    /// </summary>
    public void CalculateFilledColors() {
        for (int i = 0; i < filledColors.Length; i++) {
            filledColors[i] = 0;
        }

        for (int i = 0; i < boxes.Count; i++) {
            if (boxes[i].colorId > -1) {
                filledColors[boxes[i].colorId]++;
            }
        }
    }

    /// <summary>
    /// Only visible boxes (alpha above 0) are rescaled; hidden boxes keep whatever scale they had.
    /// </summary>
    public void SetupActiveSize() {
        for (int i = 0; i < boxes.Count; i++) {
            if (boxes[i].GetComponent<Image>().color.a > 0) {
                if (boxes[i].colorId == ColorButtons.activeColor) {
                    boxes[i].transform.localScale = activeScale;
                } else {
                    boxes[i].transform.localScale = inActiveScale;
                }
            }
        }
    }

    /// <summary>
    /// Givens 1..9 become locked boxes with colour id value - 1; for example, a 3 is shown as
    /// sprite 2. Zeros are reset to empty. CreateBox only lights boxes that are hidden (alpha 0).
    /// </summary>
    public void CreateSudokuPuzzle(int[,] table) {
        for (int row = 0; row < 9; row++) {
            for (int col = 0; col < 9; col++) {
                int count = row * 9 + col;
                int colorId = table[row, col];

                if (colorId != 0) {
                    boxes[count].isLocked = true;
                    CreateBox(count, colorId - 1, "BlimCreate");
                } else {
                    boxes[count].colorId = -1;
                }
            }
        }

        UpdateMarks();
    }

    int[,] mTable = new int[9, 9];
    int[,] mMarks = new int[9, 9];
    SudokuSolver solver = new SudokuSolver();
    /// <summary>
    /// Rebuilds the candidate bitmask for every empty cell from the current board. The table uses
    /// colorId + 1, so empty (-1) becomes the solver's 0. A fresh solver is used, so the state
    /// IsFilled leaves in the solver field for IsSolved is untouched.
    /// </summary>
    public void UpdateMarks() {
        for (int y = 0; y < 9; y++) {
            for (int x = 0; x < 9; x++) {
                mTable[y, x] = boxes[y * 9 + x].colorId + 1;
            }
        }

        SudokuSolver ss = new SudokuSolver();

        ss.Init(mTable);
        ss.Update();

        for (int y = 0; y < 9; y++) {
            for (int x = 0; x < 9; x++) {
                mMarks[x, y] = 0;

                if (mTable[x, y] == 0) {
                    int[] marks = ss.GetCellMarks(x, y);

                    for (int i = 0; i < 9; i++) {
                        // Candidate i sets bit i; for example, marks 1,0,1 for the first three
                        // values give mask 5.
                        mMarks[x, y] |= (marks[i] == 1 ? (1 << i) : 0);
                    }
                }
            }
        }
    }

    /// <summary>
    /// The colorId must be read before the caller resets it to -1. The effect sits 200 units
    /// forward in z from the cell, and the call also re-shows the cell's pencil marks that were
    /// hidden when the colour was placed.
    /// </summary>
    public void CreateParticles(int colorId, int current) {
        BreakBox box = Instantiate(breakBox);
        var main = box.GetComponent<ParticleSystem>().main;
        main.startColor = colors[colorId];
        box.transform.parent = transform;
        box.transform.SetPositionAndRotation(boxes[current].transform.position + new Vector3(0, 0, 200), Quaternion.identity);

        ShowMarks(current);
    }

    /// <summary>
    /// Animates row line (0..8); only fully opaque boxes with a clip of that name play it.
    /// </summary>
    public void AnimLine(int line, string name) {
        int start = line * 9;

        for (int i = start; i < start + 9; i++) {
            Image image = boxes[i].GetComponent<Image>();
            if (image.color.a == 1) {
                Animation anim = image.GetComponent<Animation>();
                if (anim != null) {
                    AnimationClip clip = anim.GetClip(name);
                    if (clip != null) {
                        anim.clip = clip;
                        anim.Play();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Animates column line: it starts at that index and steps by 9 down the list.
    /// </summary>
    public void AnimUpLine(int line, string name) {
        int start = line;

        for (int i = start; i < boxes.Count; i += 9) {
            Image image = boxes[i].GetComponent<Image>();
            if (image.color.a == 1) {
                Animation anim = image.GetComponent<Animation>();
                if (anim != null) {
                    AnimationClip clip = anim.GetClip(name);
                    if (clip != null) {
                        anim.clip = clip;
                        anim.Play();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Animates the 3×3 area whose top-left cell is column x, row y; x and y must be at most 6 to
    /// stay on the board.
    /// </summary>
    public void AnimBox(int x, int y, string name) {
        BoxAnimation(boxes[x + y * 9], name);
        BoxAnimation(boxes[x + 1 + y * 9], name);
        BoxAnimation(boxes[x + 2 + y * 9], name);

        BoxAnimation(boxes[x + (y + 1) * 9], name);
        BoxAnimation(boxes[x + 1 + (y + 1) * 9], name);
        BoxAnimation(boxes[x + 2 + (y + 1) * 9], name);

        BoxAnimation(boxes[x + (y + 2) * 9], name);
        BoxAnimation(boxes[x + 1 + (y + 2) * 9], name);
        BoxAnimation(boxes[x + 2 + (y + 2) * 9], name);
    }

    /// <summary>
    /// Snaps to the block origin, so r 5 and c 7 become 3 and 6. The block's cells are added only
    /// when all nine are filled, and the Contains check stops cells shared with a completed row or
    /// column from being added twice.
    /// </summary>
    public void FilledBox(List<TableBox> list, int r, int c) {
        r = (int)(r / 3) * 3;
        c = (int)(c / 3) * 3;
        List<TableBox> tList = new List<TableBox>();

        for (int x = 0; x < 3; x++) {
            for (int y = 0; y < 3; y++) {
                TableBox tb = boxes[(x + r) * 9 + (y + c)];

                if (tb.colorId != -1) {
                    tList.Add(tb);
                }
            }
        }

        if (tList.Count == 9) {
            foreach (TableBox tb in tList) {
                if (!list.Contains(tb)) {
                    list.Add(tb);
                }
            }
        }
    }

    /// <summary>
    /// Checks row r only; c is not used.
    /// </summary>
    public void FilledRow(List<TableBox> list, int r, int c) {
        List<TableBox> tList = new List<TableBox>();

        for (int x = 0; x < 9; x++) {
            TableBox tb = boxes[r * 9 + x];

            if (tb.colorId != -1) {
                tList.Add(tb);
            }
        }

        if (tList.Count == 9) {
            foreach (TableBox tb in tList) {
                if (!list.Contains(tb)) {
                    list.Add(tb);
                }
            }
        }
    }

    /// <summary>
    /// Checks column c only; r is not used.
    /// </summary>
    public void FilledCol(List<TableBox> list, int r, int c) {
        List<TableBox> tList = new List<TableBox>();

        for (int y = 0; y < 9; y++) {
            TableBox tb = boxes[y * 9 + c];

            if (tb.colorId != -1) {
                tList.Add(tb);
            }
        }

        if (tList.Count == 9) {
            foreach (TableBox tb in tList) {
                if (!list.Contains(tb)) {
                    list.Add(tb);
                }
            }
        }
    }

    /// <summary>
    /// Index 40 gives row 4, column 4. The reward sound plays once whether one or several groups
    /// are completed.
    /// </summary>
    public void CheckFillAnimation(int index) {
        int r = index / 9;
        int c = index % 9;

        List<TableBox> list = new List<TableBox>();
        FilledBox(list, r, c);
        FilledRow(list, r, c);
        FilledCol(list, r, c);

        if (list.Count > 0) {
            SoundPlayer.PlaySound("reward", 1);

            foreach (TableBox tb in list) {
                BoxAnimation(tb, "BlimReady");
            }
        }
    }

    /// <summary>
    /// Skips boxes that are not fully opaque, have no Animation or lack the named clip.
    /// </summary>
    private void BoxAnimation(TableBox tBox, string name) {
        Image image = tBox.GetComponent<Image>();
        if (image.color.a == 1) {
            Animation anim = image.GetComponent<Animation>();
            if (anim != null) {
                AnimationClip clip = anim.GetClip(name);
                if (clip != null) {
                    anim.clip = clip;
                    anim.Play();
                }
            }
        }
    }

    /// <summary>
    /// Does nothing if the box is already visible, so its colour and sprite stay as they were. The
    /// type is the 0-based colour id and indexes sprites.
    /// </summary>
    public void CreateBox(int index, int type, string name) {
        Image image = boxes[index].GetComponent<Image>();
        Color iColor = image.color;

        if (iColor.a == 0.0f) {
            iColor.a = 1.0f;
            image.color = iColor;
            image.sprite = sprites[type];
            boxes[index].colorId = type;
            Animation anim = image.GetComponent<Animation>();
            if (anim != null) {
                AnimationClip clip = anim.GetClip(name);
                if (clip != null) {
                    anim.clip = clip;
                    anim.Play();
                }
            }
        }
    }

    /// <summary>
    /// The placement steps run only if the target cell is still empty. The mark update, scoring,
    /// completion check and recount after it run in every case. Marks go first: the cell's own mark
    /// object is hidden, then this colour's mark is cleared from the row, column and block.
    /// </summary>
    public void CreateBox(ColorBoxMove boxMove) {
        Image image = boxes[boxMove.currentBox].GetComponent<Image>();
        Color iColor = image.color;

        if (iColor.a == 0.0f) {
            HideMarks(boxMove.currentBox);
            HideMarks(boxMove.currentBox, boxMove.id);

            iColor.a = 1.0f;
            image.color = iColor;
            image.sprite = sprites[boxMove.id];
            boxes[boxMove.currentBox].colorId = boxMove.id;
            Animation anim = image.GetComponent<Animation>();
            if (anim != null) {
                AnimationClip clip = anim.GetClip("BlimBlim");
                if (clip != null) {
                    anim.clip = clip;
                    anim.Play();
                }
            }

            SetupActiveSize();
        }

        UpdateMarks();
        // HandleState runs before CheckFillAnimation, so on Easy a wrong box removed by DeleteBox
        // (colorId -1) does not count toward a completed group.
        HandleState(boxMove.currentBox);
        CheckFillAnimation(boxMove.currentBox);
        CalculateFilledColors();
        ColorButtons.Instance.UpdateButtonState();
    }

    /// <summary>
    /// Reloads the shared solver from the boxes; IsSolved reads that state, so it must follow a
    /// call to this method.
    /// </summary>
    public bool IsFilled() {
        solver.Init(boxes);
        return solver.SolvedCells == 9 * 9;
    }

    public bool IsSolved() {
        return solver.IsValid();
    }

    /// <summary>
    /// Every difficulty ends the game when all 81 cells are filled: Solved if the board is valid,
    /// NotSolved if not. Only Easy checks a partial board: an invalid move costs 10 points and the
    /// placed box at index is removed, while a valid one earns the current reward. Medium and Hard
    /// reward every non-final move unchecked.
    /// </summary>
    public void HandleState(int index) {
        switch (Difficulty) {
            case SudokuDifficulty.Easy: {
                if (IsFilled()) {
                    if (IsSolved()) {
                        SudokuTimeScore.Instance.AddScore();
                        SudokuGameManager.Instance.Solved();
                    } else {
                        SudokuGameManager.Instance.NotSolved();
                    }
                } else {
                    // This reuses the solver state from the IsFilled call just above.
                    if (!solver.IsValid()) {
                        SudokuTimeScore.Instance.DelScore(10);
                        DeleteBox(index);
                    } else {
                        SudokuTimeScore.Instance.AddScore();
                    }
                }

                break;
            }

            case SudokuDifficulty.Medium: {
                if (IsFilled()) {
                    if (IsSolved()) {
                        SudokuTimeScore.Instance.AddScore();
                        SudokuGameManager.Instance.Solved();
                    } else {
                        SudokuGameManager.Instance.NotSolved();
                    }
                } else {
                    SudokuTimeScore.Instance.AddScore();
                }

                break;
            }

            case SudokuDifficulty.Hard: {
                if (IsFilled()) {
                    if (IsSolved()) {
                        SudokuTimeScore.Instance.AddScore();
                        SudokuGameManager.Instance.Solved();
                    } else {
                        SudokuGameManager.Instance.NotSolved();
                    }
                } else {
                    SudokuTimeScore.Instance.AddScore();
                }

                break;
            }
        }
    }

    /// <summary>
    /// Only deactivates the marks object; the box keeps its reference, so ShowMarks can bring it
    /// back.
    /// </summary>
    public void HideMarks(int count) {
        if (boxes[count].colorMarks != null) {
            boxes[count].colorMarks.gameObject.SetActive(false);
        }
    }

    public void ShowMarks(int count) {
        if (boxes[count].colorMarks != null) {
            boxes[count].colorMarks.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Returns true when no mark is active, including when the list is empty.
    /// </summary>
    private bool TestAllMarksDisabled(ColorMarks cm) {
        for (int i = 0; i < cm.colorBoxes.Count; i++) {
            if (cm.colorBoxes[i].isActive) {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Creates the marks object on the first active mark, parented to markTable without keeping
    /// world position and then moved onto the cell. Clearing the last active mark destroys it and
    /// nulls the reference, and clearing a cell with no marks object does nothing.
    /// </summary>
    public void SetCellMark(int cell, int mark, bool active) {
        ColorMarks cm = boxes[cell].colorMarks;

        if (active) {
            if (cm == null) {
                cm = Instantiate(colorMark);
                cm.transform.SetParent(markTable.transform, false);
                cm.transform.SetPositionAndRotation(boxes[cell].transform.position, Quaternion.identity);
                cm.transform.localScale = Vector3.one;
                boxes[cell].colorMarks = cm;
            }

            cm.colorBoxes[mark].isActive = true;
        } else {
            if (cm != null) {
                cm.colorBoxes[mark].isActive = false;
                if (TestAllMarksDisabled(cm)) {
                    Destroy(cm.gameObject);
                    boxes[cell].colorMarks = null;
                }
            }
        }
    }

    /// <summary>
    /// Resets score, timer and game state, then removes marks and hides every box before recounting
    /// colours.
    /// </summary>
    public void Delete() {
        SudokuTimeScore.Instance.ResetSystem();
        DeleteColorMarks();
        DeleteTableBoxs();
        CalculateFilledColors();
        ColorButtons.Instance.UpdateButtonState();
    }

    public void DeleteColorMarks() {
        foreach (TableBox tBx in boxes) {
            ColorMarks cm = tBx.colorMarks;
            if (cm != null) {
                Destroy(cm.gameObject);
            }
        }
    }

    /// <summary>
    /// Hides every box and unlocks it so the next puzzle's givens can be lit and locked again.
    /// </summary>
    public void DeleteTableBoxs() {
        foreach (TableBox tBx in boxes) {
            tBx.isLocked = false;
            Image iColor = tBx.GetComponent<Image>();
            if (iColor != null) {
                Color c = iColor.color;
                c.a = 0;
                iColor.color = c;
            }
        }
    }

    /// <summary>
    /// Ignored outside Play mode. A locked given only selects its colour button. An unlocked cell
    /// is ignored while any ColorBoxMove is still in flight, which stops a second box being sent
    /// before the first lands.
    /// </summary>
    public void BoxInside(int count) {
        if (SudokuGameState.Mode != SudokuGameMode.Play) {
            return;
        }

        if (boxes[count].isLocked) {
            int activeButton = boxes[count].colorId;
            ColorButtons.Instance.Button(activeButton);
        } else {
            if (ColorBoxMove.counter > 0)
                return;
            Image image = boxes[count].GetComponent<Image>();
            Color iColor = image.color;

            if (iColor.a == 0.0f) {
                if (isMarking) {
                    ColorMarks cm = boxes[count].colorMarks;
                    if (cm == null) {
                        cm = Instantiate(colorMark);
                        cm.transform.SetParent(markTable.transform, false);
                        cm.transform.SetPositionAndRotation(boxes[count].transform.position, Quaternion.identity);
                        cm.transform.localScale = Vector3.one;
                        boxes[count].colorMarks = cm;
                    }

                    // Tapping toggles the active colour's mark, and removing the last mark
                    // destroys the object as SetCellMark does.
                    if (cm.colorBoxes[ColorButtons.activeColor].isActive) {
                        cm.colorBoxes[ColorButtons.activeColor].isActive = false;
                        if (TestAllMarksDisabled(cm)) {
                            boxes[count].colorMarks = null;
                            Destroy(cm.gameObject);
                        }

                        audioS.Play();
                    } else {
                        cm.colorBoxes[ColorButtons.activeColor].isActive = true;
                        audioS.Play();
                    }
                } else {
                    // The shadow and the moving box both fly from the active colour's button to
                    // the cell. The box carries the cell index and colour id that
                    // CreateBox(ColorBoxMove) later reads.
                    ColorBoxShadow shadow = Instantiate(movingShadow);
                    shadow.startPosition = buttons[ColorButtons.activeColor].transform.position;
                    shadow.endPosition = boxes[count].transform.position;
                    shadow.transform.SetParent(transform);
                    shadow.transform.SetPositionAndRotation(buttons[ColorButtons.activeColor].transform.position, Quaternion.identity);

                    ColorBoxMove newBox = Instantiate(movingBox);
                    newBox.startPosition = buttons[ColorButtons.activeColor].transform.position;
                    newBox.endPosition = boxes[count].transform.position;
                    newBox.currentBox = count;
                    newBox.id = ColorButtons.activeColor;
                    newBox.GetComponent<Image>().sprite = sprites[ColorButtons.activeColor];
                    newBox.transform.SetParent(transform);
                    newBox.transform.SetPositionAndRotation(buttons[ColorButtons.activeColor].transform.position, Quaternion.identity);
                }

            } else {
                // Tapping a filled, unlocked cell clears it. The particles need the old colorId,
                // so the reset to -1 comes after.
                iColor.a = 0.0f;
                boxes[count].GetComponent<Image>().color = iColor;
                CreateParticles(boxes[count].colorId, count);
                boxes[count].colorId = -1;

                UpdateMarks();
                CalculateFilledColors();
                ColorButtons.Instance.UpdateButtonState();
            }
        }
    }

    /// <summary>
    /// Index 23 gives column 5, row 2; this colour's mark is cleared from that row, column and 3×3
    /// block.
    /// </summary>
    public void HideMarks(int index, int color) {
        int x = index % 9;
        int y = index / 9;

        HideMarkRow(y, color);
        HideMarkCol(x, color);
        HideMarkCell(x, y, color);
    }

    public void HideMarkRow(int row, int color) {
        for (int x = 0; x < 9; x++) {
            ColorMarkState(x, row, color, false);
        }
    }

    public void HideMarkCol(int col, int color) {
        for (int y = 0; y < 9; y++) {
            ColorMarkState(col, y, color, false);
        }
    }

    /// <summary>
    /// Snaps to the block's top-left cell, so column 7 and row 4 give 6 and 3.
    /// </summary>
    public void HideMarkCell(int col, int row, int color) {
        int y = (row / 3) * 3;
        int x = (col / 3) * 3;

        for (int yy = 0; yy < 3; yy++) {
            for (int xx = 0; xx < 3; xx++) {
                ColorMarkState(x + xx, y + yy, color, false);
            }
        }
    }

    /// <summary>
    /// When visible is true, it sets the mark of ColorButtons.activeColor, not the color argument,
    /// creating the marks object if needed. When hiding, it clears the color mark, destroys the
    /// object once none remain, and does nothing if the cell has no marks object.
    /// </summary>
    public void ColorMarkState(int col, int row, int color, bool visible) {
        int index = row * 9 + col;
        ColorMarks cm = boxes[index].colorMarks;

        if (cm == null) {
            if (visible) {
                cm = Instantiate(colorMark);
                cm.transform.SetParent(markTable.transform, false);
                cm.transform.SetPositionAndRotation(boxes[index].transform.position, Quaternion.identity);
                cm.transform.localScale = Vector3.one;
                boxes[index].colorMarks = cm;
            }
        }

        if (cm != null) {
            if (visible) {
                cm.colorBoxes[ColorButtons.activeColor].isActive = true;
            } else {
                cm.colorBoxes[color].isActive = false;
                if (TestAllMarksDisabled(cm)) {
                    boxes[index].colorMarks = null;
                    Destroy(cm.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Hides the box, plays its break effect and marks the cell empty. Mark and count updates are
    /// left to the caller.
    /// </summary>
    public void DeleteBox(int index) {
        Color c = boxes[index].GetComponent<Image>().color;
        c.a = 0;

        boxes[index].GetComponent<Image>().color = c;

        CreateParticles(boxes[index].colorId, index);
        boxes[index].colorId = -1;
    }
}
