/*
 * Runs the pipe-connection puzzle. LoadLevel picks a level file through a fixed order table and
 * reads its binary grid into field, and CreateMapBlocks spawns a block plus a shadow for each
 * nonzero cell into mapList. After a move, BlockMoved counts it and calls IsSolved, which rebuilds
 * a cell lookup and requires every movable block's openings to meet a matching opening on the
 * neighbor. A solve advances the saved level, pulses the materials' _Pipe value in Update, shows a
 * result dialog and schedules the next level. Mode gates the timer and what the play and home
 * buttons do.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;
using CardGameSystem;
using UnityEngine;

public class ColorLinesGameManager : MonoBehaviour
{
    public static ColorLinesGameManager Instance { get; private set; }
    /// <summary>
    /// Stored in PlayerPrefs, so each read and write goes through player preferences. It is 0 for a
    /// new player and is an index into levels, not a file number.
    /// </summary>
    public int CurrentLevel
    {
        get
        {
            return PlayerPrefs.GetInt("ColorLinesLevel", 0);
        }
        set
        {
            PlayerPrefs.SetInt("ColorLinesLevel", value);
        }
    }

    /// <summary>
    /// Sprites indexed by tile code minus 1 for codes 1 to 11; the last entry is used for code 25
    /// and for unknown codes.
    /// </summary>
    public List<Sprite> blockList = new List<Sprite>();

    /// <summary>
    /// Every spawned block of the current level. ResetMap destroys and clears them, and CheckMove
    /// and IsSolved scan them.
    /// </summary>
    public List<ColorLineBlock> mapList = new List<ColorLineBlock>();

    public TMPro.TextMeshProUGUI textLevel;
    public Material normMaterial;
    public Material grayMaterial;
    public ColorLineBlock blockPrefab;
    public ColorLineBlockShadow blockShadow;
    public Canvas gameCanvas;
    public Canvas shadowCanvas;
    /// <summary>
    /// The level file always stores 90 entries per array whatever xsize and ysize are; cells are
    /// indexed x + y * xsize.
    /// </summary>
    int[] solution = new int[90];
    int[] mixed = new int[90];
    bool[] locked = new bool[90];
    bool[] checks = new bool[90];

    public int[] map;

    /// <summary>
    /// Spacing between neighboring cells in canvas units; CreateMapBlocks also uses it to center
    /// the grid.
    /// </summary>
    public float xmove;
    public float ymove;
    public int xsize;
    public int ysize;

    float xstart;
    float ystart;
    public int Version;

    /// <summary>
    /// Cell codes for the loaded level. The low 8 bits hold the tile code from mixed, and bit 15
    /// (32768) marks a locked cell.
    /// </summary>
    public int[] field = new int[90];
    public int Direction;
    public GameObject buttonPlay;

    /// <summary>
    /// Play order: level index n loads TRLevel plus levels[n] as three digits, e.g. index 0 loads
    /// TRLevel009. Its length bounds CurrentLevel.
    /// </summary>
    private int[] levels = {  9, 35, 52, 53, 10,  18, 49, 50, 51, 8,
                              1,  5,  6, 11, 15,  16, 20, 19, 21,  3,
                              4, 12, 13, 23, 26,  27, 33, 43, 39, 42,
                             17, 22, 29, 40, 34,  38,  2, 28, 32, 41,
                             44, 47, 48, 30, 31,  25, 54,  7, 37, 24,
                             45, 46, 36, 14 };

    public static bool IsWin;

    public string GameId;
    public GameMode Mode;

    /// <summary>
    /// Set when the last entry of levels is solved, so ShowResult shows the congratulations box
    /// instead of scheduling the next level.
    /// </summary>
    bool SolvedAllLevels;

    /// <summary>
    /// Scratch lookup from cell index to block, rebuilt on each IsSolved call.
    /// </summary>
    ColorLineBlock[] cmap = new ColorLineBlock[90];

    /// <summary>
    /// Seconds since the solve, driving the _Pipe animation; ResetGame zeroes it together with both
    /// materials.
    /// </summary>
    float pipeTime = 0;
    /// <summary>
    /// Registers the singleton and points the shared game state at this game's id, with a reset and
    /// zero moves, before any Start runs.
    /// </summary>
    void Awake()
    {
        Instance = this;
        CardGameSystem.GameStateManager.Instance.GameId = GameId;
        CardGameSystem.GameStateManager.Instance.Reset();
        CardGameSystem.GameStateManager.Instance.Scores = 0;
    }
    void Start()
    {
        // Shows the saved index one-based, e.g. stored 0 displays level 1.
        textLevel.text = I2.Loc.ScriptLocalization.LEVEL + " " + (CurrentLevel + 1).ToString();
    }
    void ReportSolved()
    {
        LevelReporter.Solved = CurrentLevel;
        CyveTix.Game.Data.GameStatisticsReporter.Report();
    }
    /// <summary>
    /// Clears the solved animation on both shared materials so blocks render at _Pipe 0 again. It
    /// also resets game state and leaves Mode at None until LoadLevel sets Play.
    /// </summary>
    void ResetGame()
    {
        pipeTime = 0;
        grayMaterial.SetFloat("_Pipe", 0);
        normMaterial.SetFloat("_Pipe", 0);
        GameStateManager.Instance.Reset();
        Mode = GameMode.None;
    }
    /// <summary>
    /// Returns true only for an in-bounds cell that no block in mapList occupies; it scans the
    /// whole list on each call.
    /// </summary>
    public bool CheckMove(int x, int y)
    {
        if (x < 0) return false;
        if (x >= xsize) return false;
        if (y < 0) return false;
        if (y >= ysize) return false;

        for (int i = 0; i < mapList.Count; i++)
        {
            if (mapList[i].mapX == x && mapList[i].mapY == y)
            {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Reads count little-endian 32-bit ints in order into map; the array must hold at least count
    /// items.
    /// </summary>
    public void LoadInts(BinaryReader br, int[] map, int count)
    {
        for (int i = 0; i < count; i++)
        {
            map[i] = br.ReadInt32();
        }
    }
    /// <summary>
    /// Reads count one-byte booleans, where any nonzero byte is true.
    /// </summary>
    public void LoadBools(BinaryReader br, bool[] map, int count)
    {
        for (int i = 0; i < count; i++)
        {
            map[i] = br.ReadBoolean();
        }
    }
    public void ResetMap()
    {
        for (int i = 0; i < mapList.Count; i++)
        {
            Destroy(mapList[i].gameObject);
        }
        mapList.Clear();
    }
    /// <summary>
    /// Order matters: old state and blocks are cleared first, then the file fills xsize, ysize and
    /// field, which CreateMapBlocks needs before Mode becomes Play and the timer starts. levelNum
    /// must be below levels.Length; BlockMoved wraps CurrentLevel back to 0 to keep it there.
    /// </summary>
    public void LoadLevel(int levelNum)
    {

        ResetGame();
        ResetMap();
        int num = levels[levelNum];
        textLevel.text = I2.Loc.ScriptLocalization.LEVEL + " " + (levelNum + 1).ToString();
        LoadLevel("TRLevel" + num.ToString("000"));
        CreateMapBlocks(field, xsize, ysize);
        Mode = GameMode.Play;
        SoundPlayer.PlaySound("create");
    }
    /// <summary>
    /// File layout: four ints (Version, xsize, ysize, Direction), then 90 ints of solution, 90 ints
    /// of mixed, 90 locked flags and 90 check flags. Only mixed and locked are combined into field
    /// here.
    /// </summary>
    public void LoadLevel(string fileName)
    {
        TextAsset sudokuMap = Resources.Load(fileName) as TextAsset;
        using (Stream stream = new MemoryStream(sudokuMap.bytes))
        using (BinaryReader br = new BinaryReader(stream))
        {
            Version = br.ReadInt32();
            xsize = br.ReadInt32();
            ysize = br.ReadInt32();
            Direction = br.ReadInt32();

            LoadInts(br, solution, 90);
            LoadInts(br, mixed, 90);
            LoadBools(br, locked, 90);
            LoadBools(br, checks, 90);

            for (int i = 0; i < 90; i++)
            {
                int num = mixed[i];
                // A locked cell keeps its tile code in the low bits and gains bit 15, e.g. code 3
                // locked becomes 32771.
                if (locked[i])
                    num |= 32768;
                field[i] = num;
            }
        }
        // The text asset is released once its bytes have been parsed into the arrays.
        Resources.UnloadAsset(sudokuMap);
    }
    /// <summary>
    /// Maps tile codes 1 to 11 to the sides a tile opens on. Codes 1 and 2 are straights, 3 to 6
    /// are tees, 7 is a cross and 8 to 11 are corners. Any other code, including 25, has no
    /// openings.
    /// </summary>
    TileDirection GetTileDirection(int v)
    {
        TileDirection d = TileDirection.None;

        switch (v)
        {
            case (1):
                d = TileDirection.North | TileDirection.South;
                break;
            case (2):
                d = TileDirection.West | TileDirection.East;
                break;
            case (3):
                d = TileDirection.North | TileDirection.West | TileDirection.South;
                break;
            case (4):
                d = TileDirection.North | TileDirection.West | TileDirection.East;
                break;
            case (5):
                d = TileDirection.North | TileDirection.South | TileDirection.East;
                break;
            case (6):
                d = TileDirection.West | TileDirection.South | TileDirection.East;
                break;
            case (7):
                d = TileDirection.North | TileDirection.West | TileDirection.South | TileDirection.East;
                break;
            case (8):
                d = TileDirection.West | TileDirection.South;
                break;
            case (9):
                d = TileDirection.North | TileDirection.West;
                break;
            case (10):
                d = TileDirection.North | TileDirection.East;
                break;
            case (11):
                d = TileDirection.South | TileDirection.East;
                break;
        }
        return d;
    }
    /// <summary>
    /// Returns the single opposite side; combined flags or None give None.
    /// </summary>
    TileDirection OppositeDirection(TileDirection direction)
    {
        switch (direction)
        {
            case TileDirection.North:
                return TileDirection.South;
            case TileDirection.South:
                return TileDirection.North;
            case TileDirection.East:
                return TileDirection.West;
            case TileDirection.West:
                return TileDirection.East;
        }
        return TileDirection.None;
    }
    /// <summary>
    /// True when (x, y) is on the grid, holds a block, and that block opens on every side in
    /// direction. It reads the lookup that IsSolved fills, and the local cmap hides the field of
    /// the same name.
    /// </summary>
    bool CheckDirection(int x, int y, TileDirection direction)
    {
        if (x < 0) return false;
        if (x >= xsize) return false;
        if (y < 0) return false;
        if (y >= ysize) return false;
        ColorLineBlock cmap = this.cmap[x + y * xsize];

        if (cmap == null) return false;

        return (cmap.Directions & direction) == direction;

    }
    /// <summary>
    /// Rebuilds the cell-to-block lookup from mapList, then checks, for each movable block, that
    /// every side it opens on faces a neighbor opening back. For example, a block at (2,1) with
    /// East needs the block at (3,1) to include West. Locked blocks are not checked themselves but
    /// still count as neighbors, and the first unmatched opening returns false.
    /// </summary>
    public bool IsSolved()
    {
        for (int i = 0; i < 90; i++)
        {
            cmap[i] = null;
        }

        for (int i = 0; i < mapList.Count; i++)
        {
            var tile = mapList[i];
            cmap[tile.mapX + tile.mapY * xsize] = tile;
        }

        for (int i = 0; i < mapList.Count; i++)
        {
            var tile = mapList[i];
            if (!tile.isStatic)
            {
                if ((tile.Directions & TileDirection.North) == TileDirection.North)
                {
                    if (!CheckDirection(tile.mapX, tile.mapY - 1, TileDirection.South))
                        return false;
                }
                if ((tile.Directions & TileDirection.South) == TileDirection.South)
                {
                    if (!CheckDirection(tile.mapX, tile.mapY + 1, TileDirection.North))
                        return false;
                }
                if ((tile.Directions & TileDirection.West) == TileDirection.West)
                {
                    if (!CheckDirection(tile.mapX - 1, tile.mapY, TileDirection.East))
                        return false;
                }
                if ((tile.Directions & TileDirection.East) == TileDirection.East)
                {
                    if (!CheckDirection(tile.mapX + 1, tile.mapY, TileDirection.West))
                        return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Centers the grid: with xmove 100 and mw 4, xstart is -200, so the columns sit at -200, -100,
    /// 0 and 100, and rows run downward from ystart. Each cell whose low byte is nonzero gets a
    /// block under gameCanvas and a shadow under shadowCanvas, linked by parentObject.
    /// </summary>
    public void CreateMapBlocks(int[] map, int mw, int mh)
    {

        xstart = -(xmove * mw * 0.5f);
        ystart = (ymove * mh * 0.5f);
        for (int j = 0; j < mh; j++)
        {
            for (int i = 0; i < mw; i++)
            {
                int mp = map[i + j * mw] & 255;
                // Bit 15 marks a locked cell; the & 255 above masks it off so it never reaches the
                // switch.
                bool fixMove = (map[i + j * mw] & 32768) == 32768;

                switch (mp)
                {
                    case (0):
                        break;
                    case (1):
                    case (2):
                    case (3):
                    case (4):
                    case (5):
                    case (6):
                    case (7):
                    case (8):
                    case (9):
                    case (10):
                    case (11):
                        Vector3 av = new Vector3(xstart + xmove * i, ystart - ymove * j, 0);
                        ColorLineBlock bl = Instantiate(blockPrefab, Vector3.zero, Quaternion.identity, gameCanvas.transform);
                        bl.GetComponent<RectTransform>().localPosition = av;
                        bl.GetComponent<UnityEngine.UI.Image>().sprite = blockList[mp - 1];
                        // Unlocked blocks use normMaterial; locked ones get grayMaterial and
                        // isStatic, which IsSolved skips when checking openings.
                        bl.isStatic = false;
                        bl.Directions = GetTileDirection(mp);
                        if (fixMove)
                        {
                            bl.GetComponent<UnityEngine.UI.Image>().material = grayMaterial;
                            bl.isStatic = true;
                        }
                        else
                        {
                            bl.GetComponent<UnityEngine.UI.Image>().material = normMaterial;
                        }
                        bl.mapX = i;
                        bl.mapY = j;

                        ColorLineBlockShadow sh = Instantiate(blockShadow, Vector3.zero, Quaternion.identity);
                        sh.transform.SetParent(shadowCanvas.transform, false);
                        sh.parentObject = bl;

                        mapList.Add(bl);
                        break;
                    // Code 25 uses the last sprite, gets no openings, and follows the lock bit
                    // like the tile codes.
                    case (25):
                        Vector3 av2 = new Vector3(xstart + xmove * i, ystart - ymove * j, 0);
                        ColorLineBlock bl2 = Instantiate(blockPrefab, Vector3.zero, Quaternion.identity, gameCanvas.transform);
                        bl2.GetComponent<RectTransform>().localPosition = av2;
                        bl2.GetComponent<UnityEngine.UI.Image>().sprite = blockList[blockList.Count - 1];
                        bl2.isStatic = false;
                        if (fixMove)
                        {
                            bl2.GetComponent<UnityEngine.UI.Image>().material = grayMaterial;
                            bl2.isStatic = true;
                        }
                        else
                        {
                            bl2.GetComponent<UnityEngine.UI.Image>().material = normMaterial;
                        }
                        bl2.mapX = i;
                        bl2.mapY = j;

                        ColorLineBlockShadow sh2 = Instantiate(blockShadow, Vector3.zero, Quaternion.identity);
                        sh2.transform.SetParent(shadowCanvas.transform, false);
                        sh2.parentObject = bl2;

                        mapList.Add(bl2);
                        break;
                    // Any other code becomes a locked block with no openings that uses the last
                    // sprite, whatever its lock bit.
                    default:
                        Vector3 av3 = new Vector3(xstart + xmove * i, ystart - ymove * j, 0);
                        ColorLineBlock bl3 = Instantiate(blockPrefab, Vector3.zero, Quaternion.identity, gameCanvas.transform);
                        bl3.GetComponent<RectTransform>().localPosition = av3;
                        bl3.GetComponent<UnityEngine.UI.Image>().sprite = blockList[blockList.Count - 1];
                        bl3.GetComponent<UnityEngine.UI.Image>().material = grayMaterial;
                        bl3.isStatic = true;
                        bl3.mapX = i;
                        bl3.mapY = j;

                        ColorLineBlockShadow sh3 = Instantiate(blockShadow);
                        sh3.transform.SetPositionAndRotation(Vector3.zero, Quaternion.identity);
                        sh3.transform.SetParent(shadowCanvas.transform, false);
                        sh3.parentObject = bl3;

                        mapList.Add(bl3);
                        break;
                }

            }
        }
    }
    /// <summary>
    /// Without the Premium item, only saved indices below 6 load. From index 6 on, Mode drops to
    /// None and a prompt offers premium, where choice 0 calls GameSettings.PremiumUser; no level is
    /// loaded after either choice.
    /// </summary>
    public void PlayNextLevel()
    {
        if (EldeTo.Economy.EconomyService.IsItemOwned("Premium"))
        {
            LoadLevel(CurrentLevel);
        }
        else
        {
            if (CurrentLevel < 6)
            {
                LoadLevel(CurrentLevel);
            }
                
            else
            {
                Mode = GameMode.None;
                ChooseBox.Show(I2.Loc.ScriptLocalization.PLAY_MORE,
                     new string[]
                     {
                         I2.Loc.ScriptLocalization.BECOME_PREMIUM,
                         I2.Loc.ScriptLocalization.CANCEL
                     },
                     (selected) =>
                     {
                         if (selected == 0)
                         {
                             GameSettings.PremiumUser();
                         }
                     });
            }
                
        }
            
    }
    /// <summary>
    /// Uses only the Minutes and Seconds components, so hours are dropped: 1h 2m 5s shows as 02:05.
    /// </summary>
    string TimeToString(TimeSpan time)
    {
        string timeText = string.Format("{0:D2}:{1:D2}", time.Minutes, time.Seconds);
        return timeText;
    }
    /// <summary>
    /// Waits two seconds, during which Update runs the solved _Pipe pulse, then shows the time and
    /// move count. On close after the final level, a congratulations box appears and Mode stays
    /// None. Otherwise Mode becomes NextLevel and PlayNextLevel runs one second later through
    /// Invoke, which finds the method by its name string.
    /// </summary>
    IEnumerator ShowResult()
    {
        yield return new WaitForSeconds(2f);
        SudokuResultDialog.Show(I2.Loc.ScriptLocalization.SOLVED,
                I2.Loc.ScriptLocalization.TIME, TimeToString(GameStateManager.Instance.GameTime),
                I2.Loc.ScriptLocalization.MOVES, GameStateManager.Instance.Scores.ToString(),
                (sele) =>
            {
                Mode = GameMode.None;
                if (SolvedAllLevels)
                {
                    ChooseMessageBox.Show(I2.Loc.ScriptLocalization.Congratulation, I2.Loc.ScriptLocalization.Great_work_levels_start, new string[] {
                         I2.Loc.ScriptLocalization.OK
                         }, (selected) =>
                    {
                        SolvedAllLevels = false;
                    });
                }
                else
                {
                    Mode = GameMode.NextLevel;
                    Invoke("PlayNextLevel", 1f);
                }
            });

    }
    /// <summary>
    /// Counts one move. On a solve it saves the next level index before reporting, wrapping to 0
    /// and setting SolvedAllLevels past the end of levels, so ReportSolved sends the already
    /// advanced index, e.g. solving index 5 reports 6.
    /// </summary>
    public void BlockMoved()
    {
        GameStateManager.Instance.Scores++;
        if (IsSolved())
        {
            CurrentLevel++;
            if (CurrentLevel >= levels.Length)
            {
                CurrentLevel = 0;
                SolvedAllLevels = true;
            }
            ReportSolved();
            SoundPlayer.PlaySound("fanfar");
            Mode = GameMode.Solved;
            StartCoroutine(ShowResult());
        }
    }

    /// <summary>
    /// In None it starts the next saved level. In Play it pauses behind a dialog where choice 0
    /// leaves for the SelectGame scene and any other choice just closes the dialog. Other modes
    /// ignore the press.
    /// </summary>
    public void PlayButton()
    {
        if (Mode == GameMode.None)
        {
            Mode = GameMode.None;
            PlayNextLevel();
        }
        else if (Mode == GameMode.Play)
        {
            ChooseBox.Show(I2.Loc.ScriptLocalization.GAME_PAUSED,
                new string[]
                {
                    I2.Loc.ScriptLocalization.CONTINUE_LATER,
                    I2.Loc.ScriptLocalization.RESUME_GAME
                },
                (selected) =>
                {
                    if (selected == 0)
                    {
                        Mode = GameMode.None;
                        SoundPlayer.PlaySound("menu");
                        CyveTix.Game.UI.UIScene.LoadScene("SelectGame");
                    }
                });
        }
    }
    /// <summary>
    /// Leaves at once when no level runs, asks first during play, and does nothing in Pause, Solved
    /// or NextLevel.
    /// </summary>
    public void HomeButton()
    {
        if (Mode == GameMode.None)
        {
            SoundPlayer.PlaySound("menu");
            CyveTix.Game.UI.UIScene.LoadScene("SelectGame");
        }
        else if (Mode == GameMode.Play)
        {
            ChooseBox.Show(I2.Loc.ScriptLocalization.GAME_PAUSED,
                new string[]
                {
                    I2.Loc.ScriptLocalization.CONTINUE_LATER,
                    I2.Loc.ScriptLocalization.RESUME_GAME
                },
                (selected) =>
                {
                    if (selected == 0)
                    {
                        Mode = GameMode.None;
                        SoundPlayer.PlaySound("menu");
                        CyveTix.Game.UI.UIScene.LoadScene("SelectGame");
                    }
                });
        }
    }

    void Update()
    {
        if (Mode == GameMode.Play)
        {
            // Advances the shared game time only during play, converting frame seconds to ticks.
            GameStateManager.Instance.GameTime = GameStateManager.Instance.GameTime.Add(
                TimeSpan.FromTicks((long)(Time.deltaTime * TimeSpan.TicksPerSecond)));
        }
        if (Mode == GameMode.Solved)
        {
            pipeTime += Time.deltaTime;
            // Pulses _Pipe between 0 and 0.8 once per second, since sin of pipeTime*360 degrees
            // maps -1..1 to 0..0.8. At 4.25 seconds the angle is 1530, where the sine peaks, and
            // from then on it holds at 0.8.
            float pipe = (((Mathf.Sin((pipeTime * 360) * Mathf.Deg2Rad)) + 1f) / 2.5f);
            if (pipeTime >= 4.25f)
                pipe = 0.8f;
            grayMaterial.SetFloat("_Pipe", pipe);
            normMaterial.SetFloat("_Pipe", pipe);
        }
    }
    /// <summary>
    /// None is idle, Play runs the timer and pause prompts, Solved runs the _Pipe pulse, and
    /// NextLevel waits for the scheduled load.
    /// </summary>
    public enum GameMode
    {
        None,
        Play,
        Pause,
        Solved,
        NextLevel
    }
}
