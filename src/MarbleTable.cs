/*
 * Runs a 7x7 board of holes and balls where a ball jumps over a neighbouring ball into an empty
 * hole two steps away, removing the ball it jumped. Levels are parsed from a text asset into
 * 49-cell layouts. CreateTable turns a layout into active holes and ball instances and links each
 * hole to its neighbours one and two steps away. FindPossibleHole and FindNearestHole settle a
 * ball into a hole from its position. CheckIsGameEnd counts balls and legal jumps to decide a win
 * or a loss. Static flags share game state with MarbleReporter, and PlayerPrefs keeps the selected
 * level index.
 */
using I2.Loc;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System.IO;
using CyveTix.Game.UI;
using CardGameSystem;
using UnityEngine.EventSystems;

/// <summary>
/// One parsed level: cells holds seven rows of seven digits in row-major order, read by
/// CreateTable.
/// </summary>
public class MarbleLevel
{
    public string name;
    public string id;
    public int[] cells = new int[49];

}
public class MarbleTable : MonoBehaviour
{
    [Header("Layers")]
    public GameObject ballLayer;
    public GameObject moveLayer;
    public GameObject explodeLayer;
    public MarbleInfoTable infoLayer;

    public static MarbleTable Instance { get; private set; }
    [Header("Ball & Effects")]
    public MarbleBall marbleBall;
    public MarbleEffect marbleEffect1;
    public MarbleEffect marbleEffect2;
    public MarbleHide marbleHide;

    [Header("Game Properties")]
    public string GameModeId;

    [Header("Tables")]
    public List<MarbleLevel> levels = new List<MarbleLevel>();
    /// <summary>
    /// Row-major grid where index = y*7 + x. CreateTable and FindNearestHole dereference all 49
    /// entries without null checks, so every slot must be assigned.
    /// </summary>
    public MarbleHole[] holeTable = new MarbleHole[7 * 7];

    public TextAsset levelAsset;

    public int moveCounter;
    public TMP_Text moveCounterText;
    public MarbleLevelSelector LevelSelector;

    /// <summary>
    /// Static so that MarbleReporter can read it; in this class only CheckIsGameEnd sets it.
    /// </summary>
    public static bool isWin = false;
    public static bool isGameEnd = true;

    public static bool isGameStart = false;
    public static bool isMovingEnd = false;

    public int indexOf(MarbleLevel level)
    {
        return levels.IndexOf(level);
    }

    /// <summary>
    /// Stored in PlayerPrefs, so the choice survives restarts. The setter clamps to the level
    /// range, so a level that IndexOf cannot find (-1) is stored as 0.
    /// </summary>
    public int Selected
    {
        get { return PlayerPrefs.GetInt("MarbleSelectedLevel", 0); }
        set { PlayerPrefs.SetInt("MarbleSelectedLevel", Mathf.Clamp(value, 0, levels.Count-1)); }
    }


    public MarbleLevel GetNextLevel(MarbleLevel level)
    {
        // Wraps forward: with 5 levels, index 4 gives (4+1)%5 = 0. A level not in the list has
        // index -1, so the first level is returned.
        int next = (levels.IndexOf(level) + 1) % levels.Count;
        return levels[next];
    }
    public MarbleLevel GetPrevLevel(MarbleLevel level)
    {
        // Wraps backward: index 0 gives -1 + Count, the last level.
        int next = levels.IndexOf(level) - 1;
        if (next < 0)
            next += levels.Count;
        return levels[next];
    }
    private void Awake()
    {
        MarbleTable.Instance = this;
        // Levels load here, before any selection, so the clamp in Selected and the lookups in
        // SelectLevel work on a filled list.
        LoadLevels();

        MarbleTable.isGameEnd = false;
        MarbleTable.isGameStart = false;
    }

    // Use this for initialization
    void Start()
    {
    }

    /// <summary>
    /// Reads the asset line by line. A "[name]" line starts a new level and resets the row count,
    /// and an "[id]" line sets that level's id. Each line that starts with a quote supplies one row
    /// of seven digits, and the level is added to levels once its seventh row is read. A "[name]"
    /// line must come first, since lvl is null until one appears. Calling this again appends to
    /// levels without clearing them.
    /// </summary>
    public void LoadLevels()
    {
        if (levelAsset != null)
        {
            MarbleLevel lvl = null;
            int nCells = 0;
            using (MemoryStream memoryStream = new MemoryStream(levelAsset.bytes))
            using (StreamReader reader = new StreamReader(memoryStream))
            {
                while (!reader.EndOfStream)
                {
                    string fileLine = reader.ReadLine();
                    if (fileLine.StartsWith("[name]"))
                    {
                        lvl = new MarbleLevel();
                        // Substring(6) skips the six characters of "[name]"; likewise Substring(4)
                        // below skips "[id]".
                        lvl.name = fileLine.Substring(6);
                        nCells = 0;
                    }
                    if (fileLine.StartsWith("[id]"))
                    {
                        lvl.id = fileLine.Substring(4);
                    }
                    if (fileLine.StartsWith("\""))
                    {
                        // Takes the seven characters after the opening quote, so a shorter line
                        // throws. Subtracting '0' turns each character into its digit: a quoted
                        // row 0011100 fills the cells 0,0,1,1,1,0,0.
                        string line = fileLine.Substring(1, 7);
                        for (int i = 0; i < line.Length; i++)
                        {
                            lvl.cells[nCells * 7 + i] = line[i] - '0';
                        }
                        nCells++;
                        // nCells is reset only by a "[name]" line, so an eighth quoted row in one
                        // level would write past cell 48 and throw.
                        if (nCells == 7)
                        {
                            levels.Add(lvl);
                        }
                    }
                }
            }
        }
    }
    public void GoHome()
    {
        SoundPlayer.PlaySound(0, 1f);
        CardGameSystem.CardGameSetup.CallOnExitGame(GameModeId, false);
        UIScene.LoadScene("SelectGame");
    }

    /// <summary>
    /// Opens the selector on the saved level. The callback saves the pick, passes its id to the
    /// reporter, rebuilds the board and zeroes the move counter. The same steps run after a win in
    /// CheckIsGameEnd.
    /// </summary>
    public void SelectLevel()
    {
        LevelSelector.Show(levels[Selected], (level) =>
        {
            Selected = levels.IndexOf(level);
            MarbleReporter.Instance.SetMode(level.id);
            CreateTable(level);
            moveCounter = 0;
        });
    }

    // Update is called once per frame
    void Update()
    {
        // deltaTime seconds are converted to ticks: 0.02 s × 10,000,000 = 200,000 ticks added to
        // the game time.
        if (isGameStart)
            CardGameSystem.GameStateManager.Instance.GameTime += System.TimeSpan.FromTicks((long)(Time.deltaTime * System.TimeSpan.TicksPerSecond));
        // Refreshed every frame and padded to four digits, so 7 shows as 0007.
        moveCounterText.text = moveCounter.ToString("0000");
    }
    private string TimeToString(System.TimeSpan time)
    {
        // Uses only the Minutes and Seconds components, so whole hours are dropped: 1 h 2 min 5 s
        // shows as 02:05.
        return time.Minutes.ToString("00") + ":" + time.Seconds.ToString("00");
    }

    /// <summary>
    /// Returns true at once if isGameEnd is already set. Otherwise it scans the active holes that
    /// hold a ball, counting the balls and the legal jumps in four directions from each. Any
    /// available jump keeps the game going and returns false.
    /// </summary>
    public bool CheckIsGameEnd()
    {
        if (isGameEnd)
            return true;

        int nBalls = 0;
        int nMoves = 0;
        for (int i = 0; i < holeTable.Length; i++)
        {
            if (holeTable[i] != null && holeTable[i].isActiveAndEnabled)
            {
                if (holeTable[i].isUsed == 1)
                {
                    nBalls++;

                    if (CheckUpMove(i)) nMoves++;
                    if (CheckDownMove(i)) nMoves++;
                    if (CheckLeftMove(i)) nMoves++;
                    if (CheckRightMove(i)) nMoves++;
                }
            }
        }
        // One ball with no jumps is a win. A lone ball can never jump, since it has no neighbour
        // to jump over. More than one ball with no jumps is a loss. With zero balls neither branch
        // runs, and false is returned.
        if (nBalls == 1 && nMoves == 0)
        {
            MarbleTable.isWin = true;

            CyveTix.Game.Data.GameStatisticsReporter.Report();

            string timeString = TimeToString(GameStateManager.Instance.GameTime);
            string itemString = moveCounter.ToString("0000");
            SoundPlayer.PlaySound("fanfar");
            SudokuResultDialog.Show(
                ScriptLocalization.SOLVED, ScriptLocalization.TIME, timeString, ScriptLocalization.MOVES, itemString,
                (selected) =>
                {
                    // After the result dialog closes, the win selector opens on the current level,
                    // and its pick rebuilds the board the same way SelectLevel does.
                    CardGameSystem.CardGameSetup.CallOnGameResultDialogClosed(GameModeId, false);
                    LevelSelector.ShowWin(levels[Selected], (level) =>
                    {
                        Selected = levels.IndexOf(level);
                        MarbleReporter.Instance.SetMode(level.id);
                        CreateTable(level);
                        moveCounter = 0;
                    });
                }
                );


            return true;
        }
        else if (nBalls > 0 && nMoves == 0)
        {
            MarbleTable.isWin = false;
            CyveTix.Game.Data.GameStatisticsReporter.Report();

            // A loss shows the info layer instead of a result dialog.
            infoLayer.gameObject.SetActive(true);
            infoLayer.SetInfo(0f, 3f);

            return true;
        }
        return false;
    }

    /// <summary>
    /// A left jump needs a ball one step left and an empty hole two steps left, and both holes must
    /// be active. Links that are null at the board edge mean no move. The right, up and down checks
    /// below differ only in which links they read.
    /// </summary>
    bool CheckLeftMove(int index)
    {
        if (holeTable[index].left_1 == null || holeTable[index].left_1.isUsed == 0) return false;
        if (holeTable[index].left_2 == null || holeTable[index].left_2.isUsed == 1) return false;
        if (!holeTable[index].left_1.isActiveAndEnabled) return false;
        if (!holeTable[index].left_2.isActiveAndEnabled) return false;
        return true;
    }
    bool CheckRightMove(int index)
    {
        if (holeTable[index].right_1 == null || holeTable[index].right_1.isUsed == 0) return false;
        if (holeTable[index].right_2 == null || holeTable[index].right_2.isUsed == 1) return false;
        if (!holeTable[index].right_1.isActiveAndEnabled) return false;
        if (!holeTable[index].right_2.isActiveAndEnabled) return false;
        return true;
    }
    bool CheckUpMove(int index)
    {
        if (holeTable[index].up_1 == null || holeTable[index].up_1.isUsed == 0) return false;
        if (holeTable[index].up_2 == null || holeTable[index].up_2.isUsed == 1) return false;
        if (!holeTable[index].up_1.isActiveAndEnabled) return false;
        if (!holeTable[index].up_2.isActiveAndEnabled) return false;
        return true;
    }
    bool CheckDownMove(int index)
    {
        if (holeTable[index].down_1 == null || holeTable[index].down_1.isUsed == 0) return false;
        if (holeTable[index].down_2 == null || holeTable[index].down_2.isUsed == 1) return false;
        if (!holeTable[index].down_1.isActiveAndEnabled) return false;
        if (!holeTable[index].down_2.isActiveAndEnabled) return false;
        return true;
    }

    /// <summary>
    /// Sets a hole's horizontal links from its column x, leaving null any link that would leave the
    /// row. Example: x = 1 at index 8 gets left_1 = 7, no left_2, right_1 = 9 and right_2 = 10.
    /// Columns 2 to 4 get all four links.
    /// </summary>
    void SetTableX(int x, int index)
    {
        switch (x)
        {
            case 0:
                holeTable[index].left_1 = null;
                holeTable[index].left_2 = null;
                holeTable[index].right_1 = holeTable[index + 1];
                holeTable[index].right_2 = holeTable[index + 2];
                break;

            case 1:
                holeTable[index].left_1 = holeTable[index -1];
                holeTable[index].left_2 = null;
                holeTable[index].right_1 = holeTable[index + 1];
                holeTable[index].right_2 = holeTable[index + 2];
                break;

            case 2:
                holeTable[index].left_1 = holeTable[index - 1];
                holeTable[index].left_2 = holeTable[index - 2];
                holeTable[index].right_1 = holeTable[index + 1];
                holeTable[index].right_2 = holeTable[index + 2];
                break;

            case 3:
                holeTable[index].left_1 = holeTable[index - 1];
                holeTable[index].left_2 = holeTable[index - 2];
                holeTable[index].right_1 = holeTable[index + 1];
                holeTable[index].right_2 = holeTable[index + 2];
                break;

            case 4:
                holeTable[index].left_1 = holeTable[index - 1];
                holeTable[index].left_2 = holeTable[index - 2];
                holeTable[index].right_1 = holeTable[index + 1];
                holeTable[index].right_2 = holeTable[index + 2];
                break;
            case 5:
                holeTable[index].left_1 = holeTable[index - 1];
                holeTable[index].left_2 = holeTable[index - 2];
                holeTable[index].right_1 = holeTable[index + 1];
                holeTable[index].right_2 = null;
                break;

            case 6:
                holeTable[index].left_1 = holeTable[index - 1];
                holeTable[index].left_2 = holeTable[index - 2];
                holeTable[index].right_1 = null;
                holeTable[index].right_2 = null;
                break;
        }
    }
    /// <summary>
    /// Same as SetTableX for rows, with a stride of 7. Example: y = 5 at index 36 gets up_1 = 29,
    /// up_2 = 22 and down_1 = 43. It gets no down_2, since 50 is past the last hole.
    /// </summary>
    void SetTableY(int y, int index)
    {
        switch (y)
        {
            case 0:
                holeTable[index].up_1 = null;
                holeTable[index].up_2 = null;
                holeTable[index].down_1 = holeTable[index + 7];
                holeTable[index].down_2 = holeTable[index + 14];
                break;

            case 1:
                holeTable[index].up_1 = holeTable[index - 7];
                holeTable[index].up_2 = null;
                holeTable[index].down_1 = holeTable[index + 7];
                holeTable[index].down_2 = holeTable[index + 14];
                break;

            case 2:
                holeTable[index].up_1 = holeTable[index - 7];
                holeTable[index].up_2 = holeTable[index - 14];
                holeTable[index].down_1 = holeTable[index + 7];
                holeTable[index].down_2 = holeTable[index + 14];
                break;

            case 3:
                holeTable[index].up_1 = holeTable[index - 7];
                holeTable[index].up_2 = holeTable[index - 14];
                holeTable[index].down_1 = holeTable[index + 7];
                holeTable[index].down_2 = holeTable[index + 14];
                break;

            case 4:
                holeTable[index].up_1 = holeTable[index - 7];
                holeTable[index].up_2 = holeTable[index - 14];
                holeTable[index].down_1 = holeTable[index + 7];
                holeTable[index].down_2 = holeTable[index + 14];
                break;

            case 5:
                holeTable[index].up_1 = holeTable[index - 7];
                holeTable[index].up_2 = holeTable[index - 14];
                holeTable[index].down_1 = holeTable[index + 7];
                holeTable[index].down_2 = null;
                break;

            case 6:
                holeTable[index].up_1 = holeTable[index - 7];
                holeTable[index].up_2 = holeTable[index - 14];
                holeTable[index].down_1 = null;
                holeTable[index].down_2 = null;
                break;
        }
    }
    /// <summary>
    /// Resets game state, then walks the cells in row-major order, so index = y*7 + x matches the x
    /// and y passed to SetTableX and SetTableY. Balls from the previous board are destroyed before
    /// each cell is applied.
    /// </summary>
    void CreateTable(MarbleLevel level)
    {
        CardGameSystem.GameStateManager.Instance.Reset();

        int index = 0;

        isGameEnd = false;
        for (int y = 0; y < 7; y++)
            for (int x = 0; x < 7; x++)
            {
                if (holeTable[index].marbleBall != null)
                {
                    Destroy(holeTable[index].marbleBall.gameObject);
                    holeTable[index].marbleBall = null;
                    holeTable[index].isUsed = 0;
                }

                // Digit 0 hides the hole, 1 shows it empty, and 3 shows it with a new ball that is
                // parented to ballLayer and told its index. Any other digit leaves the hole's
                // active state as it was.
                switch (level.cells[index])
                {
                    case 0: holeTable[index].gameObject.SetActive(false); break;
                    case 1: holeTable[index].gameObject.SetActive(true); break;
                    case 3:
                        holeTable[index].gameObject.SetActive(true);
                        holeTable[index].isUsed = 1;
                        MarbleBall instance = Instantiate(marbleBall);
                        instance.transform.SetPositionAndRotation(holeTable[index].transform.position, Quaternion.identity);
                        instance.transform.SetParent(ballLayer.transform);
                        instance.currentIndex = index;
                        holeTable[index].marbleBall = instance;
                        break;
                }
                holeTable[index].id = index;

                // Links point at array slots, so every hole is linked even if it is hidden. The
                // move checks filter out inactive holes.
                SetTableX(x, index);
                SetTableY(y, index);

                index++;
            }
    }
    /// <summary>
    /// Chooses where a released ball settles. Among the legal jump targets and the ball's own hole,
    /// the one nearest the ball's position wins. Ties keep the earlier candidate, in the order
    /// left, right, up, down, then own hole. If a jump is chosen, the jumped ball is replaced by
    /// hide and effect objects and destroyed. The ball is then recorded in the chosen hole.
    /// </summary>
    public MarbleHole FindPossibleHole(MarbleBall mb)
    {
        Vector3 mbpos = mb.transform.position;
        // 5,000,000 is far beyond any on-screen distance, so the first legal candidate replaces
        // it.
        float distance = 5000 * 1000;
        float dist = 0;
        int possiblePos = mb.currentIndex;
        // Stays -1 when no jump is chosen, meaning no ball is removed.
        int deletePos = -1;

        if (CheckLeftMove(mb.currentIndex))
        {
            dist = Vector3.Distance(mbpos, holeTable[mb.currentIndex].left_2.transform.position);
            if (dist < distance)
            {
                distance = dist;
                possiblePos = holeTable[mb.currentIndex].left_2.id;
                deletePos = holeTable[mb.currentIndex].left_1.id;
            }
        }
        if (CheckRightMove(mb.currentIndex))
        {
            dist = Vector3.Distance(mbpos, holeTable[mb.currentIndex].right_2.transform.position);
            if (dist < distance)
            {
                distance = dist;
                possiblePos = holeTable[mb.currentIndex].right_2.id;
                deletePos = holeTable[mb.currentIndex].right_1.id;
            }
        }
        if (CheckUpMove(mb.currentIndex))
        {
            dist = Vector3.Distance(mbpos, holeTable[mb.currentIndex].up_2.transform.position);
            if (dist < distance)
            {
                distance = dist;
                possiblePos = holeTable[mb.currentIndex].up_2.id;
                deletePos = holeTable[mb.currentIndex].up_1.id;
            }
        }
        if (CheckDownMove(mb.currentIndex))
        {
            dist = Vector3.Distance(mbpos, holeTable[mb.currentIndex].down_2.transform.position);
            if (dist < distance)
            {
                distance = dist;
                possiblePos = holeTable[mb.currentIndex].down_2.id;
                deletePos = holeTable[mb.currentIndex].down_1.id;
            }
        }

        // The own hole is checked last, so releasing the ball near where it started cancels the
        // jump.
        dist = Vector3.Distance(mbpos, holeTable[mb.currentIndex].transform.position);
        if (dist < distance)
        {
            distance = dist;
            possiblePos = mb.currentIndex;
            deletePos = -1;
        }

        if (deletePos >= 0)
        {
            MarbleHide bh = Instantiate(marbleHide);
            bh.transform.SetPositionAndRotation(holeTable[deletePos].marbleBall.transform.position, Quaternion.identity);
            bh.transform.SetParent(moveLayer.transform);

            MarbleEffect be1 = Instantiate(marbleEffect1);
            MarbleEffect be2 = Instantiate(marbleEffect2);
            be1.transform.SetPositionAndRotation(holeTable[deletePos].marbleBall.transform.position, Quaternion.identity);
            be2.transform.SetPositionAndRotation(holeTable[deletePos].marbleBall.transform.position, Quaternion.identity);
            be1.transform.SetParent(explodeLayer.transform);
            be2.transform.SetParent(explodeLayer.transform);

            // The jumped hole is emptied before the moving ball is recorded in its new hole.
            holeTable[deletePos].isUsed = 0;
            Destroy(holeTable[deletePos].marbleBall.gameObject);
            holeTable[deletePos].marbleBall = null;
        }

        mb.currentIndex = possiblePos;
        holeTable[possiblePos].marbleBall = mb;
        holeTable[possiblePos].isUsed = 1;

        return holeTable[possiblePos];
    }
    /// <summary>
    /// Scans all 49 holes for the closest hole that is active and empty. If there is none,
    /// possiblePos stays 0 and hole 0 is taken whatever its state.
    /// </summary>
    public MarbleHole FindNearestHole(MarbleBall mb)
    {
        Vector3 mbpos = mb.transform.position;
        float distance = 5000 * 100;
        int possiblePos = 0;
        for (int i = 0; i < 7 * 7; i++)
        {
            if (holeTable[i].isActiveAndEnabled && holeTable[i].isUsed == 0)
            {
                var d = Vector3.Distance(mbpos, holeTable[i].transform.position);
                if (d < distance)
                {
                    distance = d;
                    possiblePos = i;
                }
            }
        }
        mb.currentIndex = possiblePos;

        holeTable[possiblePos].isUsed = 1;
        holeTable[possiblePos].marbleBall = mb;

        return holeTable[possiblePos];
    }

    public void OnDrop(PointerEventData eventData)
    {
        Debug.Log("MarbleTable.OnDrop()");
    }
}
