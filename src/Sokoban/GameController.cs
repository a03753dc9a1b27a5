/*
 * Runs one Sokoban board as a mode-driven state machine in Update. PlayNextLevel picks the saved
 * level, requiring the "Premium" item past the first six. LoadLevel or ResetLevel then reads it
 * through Level, and BuildMap fills a reused grid of GameTile objects and spawns barrels, target
 * markers and the ball at scale zero. ShowMap grows the board until mode becomes Play. In Play,
 * swipe directions from SokobanTouchControl move the ball until every barrel rests on a target.
 * Solved advances the saved level, and the HideLevel and ShowResult coroutines shrink the board,
 * show time and moves, and queue the next level.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using CardGameSystem;
using CyveTix.Game.UI;
using CyveTix.Game.Data;
using TMPro;
using EldeTo.Economy;
using EldeTo.Gamer;

namespace Sokoban
{

	public class GameController : MonoBehaviour
	{

	    /// <summary>
	    /// Prefab spawned under tileArea on each solve; each copy destroys itself after a few
	    /// seconds.
	    /// </summary>
	    public TableEffect tableEffect;

		public Barrel barrel;

		public Ball ballPrefab;

		public Ball ball;

		public List<Barrel> barrels = new List<Barrel> ();

		public List<Image> targets = new List<Image> ();

		/// <summary>
		/// Current phase: Update, GoHome, PlayGame, UpdateLevelScale and the coroutines read or set
		/// it, and SokobanTouchControl only starts a touch while it is Play.
		/// </summary>
		public GameMode mode;

		public ParticleSystem ps1;

		public ParticleSystem ps2;

		public float TileSize = 0.5f;

		public TextMeshProUGUI levelText;

		public Smiley smileFace;

		private AudioSource audioS;

		public AudioClip winSound;

		public AudioClip clickSound;

	    public string GameModeId;

	    /// <summary>
	    /// File number of the current level, taken from levels; levelCounter 5 gives 9, which loads
	    /// resource "Level009".
	    /// </summary>
	    private int levelNumber;

		/// <summary>
		/// Position in the play order, used as an index into levels and shown to the player as
		/// levelCounter + 1.
		/// </summary>
		private int levelCounter;

		public Transform tileArea;

		

		public Image targetImage;

		/// <summary>
		/// Index 0 is used for floor and target tiles and index 1 for walls; tileSprites follows
		/// the same layout.
		/// </summary>
		public Color[] tileColors;

		public Sprite[] tileSprites;

		/// <summary>
		/// Pooled tiles reused by every level, addressed row-major as x + y * SizeX, so the pool
		/// must hold at least SizeX * SizeY entries for the largest level.
		/// </summary>
		public GameTile[] tileImages;

	    

		public float MoveSpeed = 2.0f;

		/// <summary>
		/// Common scale of tiles, barrels and ball, kept within 0..1 by UpdateLevelScale.
		/// </summary>
		private float levelScale;

		private Level level;

		public static GameController Instance {
			get ; private set;
		}

		void Awake ()
		{
			// Assigned in Awake so it is ready before any Update, where SokobanTouchControl reads
			// the mode.
			Instance = this;
			audioS = GetComponent<AudioSource> ();
			GameStateManager.Instance.GameId = GameModeId;
			GameStateManager.Instance.Reset ();
		}

		/// <summary>
		/// Play order: entry i is the file number of the level shown as number i + 1. It has 60
		/// entries, matching the &gt; 59 wrap in LoadLevel and the levels.Length wrap in Update.
		/// </summary>
		int[] levels = new int[] {
			1,2,3,4,5,
			9,6,7,8,10,
			11,12,13,14,15,
			16,32,17,18,22,
			24,31,41,20,19,
			25,21,23,26,27,
			30,33,38,49,45,
			55,28,29,35,44,
			52,53,34,36,37,
			42,43,40,46,47,
			48,50,54,39,51,
			56,57,58,59,60
		};

	    /// <summary>
	    /// Saved play-order index, not a file number, defaulting to 0. Update increments it on each
	    /// solve, so it already points at the next level when PlayNextLevel runs.
	    /// </summary>
	    public int CurrentLevel
	    {
	        get {
	            return PlayerPrefs.GetInt ("SokobanLevel", 0);
	        } set {
                PlayerPrefs.SetInt("SokobanLevel", value);
	        }
	    }

		// Use this for initialization
		void Start ()
		{
			levelText.text = ScriptLocalization.LEVEL + " " + (CurrentLevel + 1).ToString ();
		}

	    /// <summary>
	    /// Runs after Update has incremented CurrentLevel, so solving index 4 reports 5, or 0 after
	    /// the wrap.
	    /// </summary>
	    void ReportSolved()
	    {
	        LevelReporter.Solved = CurrentLevel;
            GameStatisticsReporter.Report();
	    }

		/// <summary>
		/// In None it leaves for the selection scene. In Play it opens the pause box: option 0 sets
		/// Hide to shrink the board and leaves, option 1 restarts because PlayNextLevel reloads the
		/// unchanged CurrentLevel, and option 2 only closes the box. Other modes ignore the call.
		/// </summary>
		public void GoHome ()
		{
			switch (mode) {
			case GameMode.None:
					SoundPlayer.PlaySound("menu", 1.0f);
				UIScene.LoadScene ("SelectGame");
				break;
			case GameMode.Play:
				ChooseBox.Show (ScriptLocalization.GAME_PAUSED, 
					new string[] { ScriptLocalization.CONTINUE_LATER, ScriptLocalization.RESTART_LEVEL, ScriptLocalization.RESUME_GAME }, (selected) => {
					if (selected == 0) {
						mode = GameMode.Hide;
						SoundPlayer.PlaySound("menu", 1.0f);
						UIScene.LoadScene ("SelectGame");
					} else if (selected == 1) {
						PlayNextLevel ();
					}
				});
				break;
			}
		}

		/// <summary>
		/// While playing it shows the same pause box as GoHome; from None it starts the saved
		/// level.
		/// </summary>
		public void PlayGame ()
		{
			switch (mode) {
			case GameMode.None:
				PlayNextLevel ();
				break;
			case GameMode.Play:
					ChooseBox.Show (ScriptLocalization.GAME_PAUSED, 
						new string[] { ScriptLocalization.CONTINUE_LATER, ScriptLocalization.RESTART_LEVEL, ScriptLocalization.RESUME_GAME }, (selected) => {
						if (selected == 0) {
							mode = GameMode.Hide;
							SoundPlayer.PlaySound("menu", 1.0f);
							UIScene.LoadScene ("SelectGame");
						} else if (selected == 1) {
							PlayNextLevel ();
						}
					});
				break;
			}
		}

		/// <summary>
		/// Tiles persist between levels, so the target markers parented to them must be destroyed
		/// here. Each tile's barrel link, sprite and colour are set back to floor values.
		/// </summary>
		private void ClearLevel ()
		{
			for (int i = 0; i < barrels.Count; i++) {
				Destroy (barrels [i].gameObject);
			}
			barrels.Clear ();
			foreach (Image t in targets) {
				Destroy (t.gameObject);
			}
			targets.Clear ();
			for (int i = 0; i < tileImages.Length; i++) {
				tileImages [i].barrel = null;
				tileImages [i].sprite = tileSprites [0];
				tileImages [i].color = tileColors [0];
			}
			if (ball != null) {
				Destroy (ball.gameObject);
				ball = null;
			}
		}

		/// <summary>
		/// Indices above 59 wrap to 0 and clear the "SokobanRecord" preference. LoadLevel(60)
		/// therefore plays levels[0] = 1, which is resource "Level001".
		/// </summary>
		public void LoadLevel (int l)
		{
			levelCounter = l;
			if (levelCounter > 59) {
				PlayerPrefs.SetInt("SokobanRecord", 0);
				levelCounter = 0;
			}
			
			levelNumber = levels [levelCounter];
			
			levelText.text = ScriptLocalization.LEVEL + " " + (levelCounter + 1).ToString ();
			Level level = new Level ();
			level.LoadLevel ("Level" + levelNumber.ToString ("000"));
			// ResetLevel builds the board from the levelCounter set above.
			ResetLevel ();
			mode = GameMode.ShowMap;
			SoundPlayer.PlaySound ("loop", 1.0f);
		}

		/// <summary>
		/// True while any barrel or the ball is still animating. IsSolved waits on this, so a
		/// barrel still sliding onto a target is not judged early.
		/// </summary>
		private bool IsBusy ()
		{
			foreach (Barrel b in barrels) {
				if (b.IsBusy) {
					return true;
				}
			}

			if (ball.IsBusy) {
				return true;
			}

			return false;
		}

		/// <summary>
		/// Every barrel must sit on a Target tile; a level with no barrels counts as solved once
		/// idle.
		/// </summary>
		private bool IsSolved ()
		{
			if (!IsBusy ()) {
				foreach (Barrel b in barrels) {
					if (b.current.type != GameTile.Type.Target) {
						return false;
					}
				}
				return true;
			}
			return false;
		}

		bool SolvedAllLevels;

		/// <summary>
		/// Also used for restarts: it zeroes moves and time, clears the board and rebuilds the
		/// level at levelCounter. levelScale is set to 0 so that ShowMap grows the board back in.
		/// </summary>
		public void ResetLevel ()
		{
			levelScale = 0.0f;
		    GameStateManager.Instance.Scores = 0;
		    GameStateManager.Instance.GameTime = System.TimeSpan.Zero;
			ClearLevel ();
			levelNumber = levels [levelCounter];
			levelText.text = ScriptLocalization.LEVEL + " " + (levelCounter + 1).ToString ();
			level = new Level ();
			level.LoadLevel ("Level" + levelNumber.ToString ("000"));
			BuildMap (level.Map, level.SizeX, level.SizeY);
			mode = GameMode.ShowMap;
		}

		private Vector3 GetTilePostion (int x, int y)
		{
			return tileImages [x + y * level.SizeX].transform.position;
		}

		/// <summary>
		/// Map codes: 0 floor, 1 wall, 2 target (floor look plus a targetImage child), 3 barrel on
		/// floor, 4 ball start on floor. Other codes leave the tile untouched. New tiles, barrels
		/// and the ball start at scale zero for ShowMap to grow.
		/// </summary>
		private void BuildMap (int[] map, int w, int h)
		{
			Debug.Log ("BuildMap()");
			Vector3 v = new Vector3 (w / 2.0f - w, -(h / 2.0f - h), 0) * TileSize;
			v.x += TileSize;
			v.y += TileSize * 1.0f;

			for (int y = 0; y < h; y++) {
				for (int x = 0; x < w; x++) {
					// Row-major index: with width 8, cell (3, 2) is 3 + 2 * 8 = 19.
					switch (map [x + y * w]) {
						case 0:
							tileImages [x + y * w].sprite = tileSprites [0];
							tileImages [x + y * w].color = tileColors [0];
							tileImages [x + y * w].type = GameTile.Type.Floor;
							tileImages [x + y * w].transform.localScale = Vector3.zero;
							break;
						case 1:
							tileImages [x + y * w].sprite = tileSprites [1];
							tileImages [x + y * w].color = tileColors [1];
							tileImages [x + y * w].type = GameTile.Type.Wall;
							tileImages [x + y * w].transform.localScale = Vector3.zero;
							break;
						case 2:
							tileImages [x + y * w].sprite = tileSprites [0];
							tileImages [x + y * w].color = tileColors [0];
							tileImages [x + y * w].type = GameTile.Type.Target;
							tileImages [x + y * w].transform.localScale = Vector3.zero;
							Image p = Instantiate<Image> (targetImage, tileImages [x + y * w].transform);
							targets.Add (p);
							break;
						case 3:
							tileImages [x + y * w].sprite = tileSprites [0];
							tileImages [x + y * w].color = tileColors [0];
							tileImages [x + y * w].type = GameTile.Type.Floor;
							tileImages [x + y * w].transform.localScale = Vector3.zero;
							// Barrel and tile are linked both ways, through tile.barrel and
							// barrel.current.
							Barrel barrelI = Instantiate<Barrel> (barrel, tileArea);
							tileImages [x + y * w].barrel = barrelI;
							barrelI.current = tileImages [x + y * w];
							barrelI.transform.position = tileImages [x + y * w].transform.position;
							barrelI.transform.localScale = Vector3.zero;
							barrels.Add (barrelI);
							break;
						case 4:
							tileImages [x + y * w].sprite = tileSprites [0];
							tileImages [x + y * w].color = tileColors [0];
							tileImages [x + y * w].type = GameTile.Type.Floor;
							tileImages [x + y * w].transform.localScale = Vector3.zero;

							ball = Instantiate<Ball> (ballPrefab, tileArea);
							ball.SetTile (tileImages [x + y * w]);
							ball.transform.position = tileImages [x + y * w].transform.position;
							ball.transform.localScale = Vector3.zero;
							break;
						default:
							break;
					}
				}
			}

			// Neighbour links use GameTile's Up, Right, Down and Left constants as indices 0..3.
			// Because y - 1 is Up, row 0 is the top row, and edge tiles get null from GetTile.
			for (int y = 0; y < h; y++) {
				for (int x = 0; x < w; x++) {
					GameTile t = tileImages [x + y * w];
					t.nodes [0] = GetTile (x, y - 1);
					t.nodes [1] = GetTile (x + 1, y);
					t.nodes [2] = GetTile (x, y + 1);
					t.nodes [3] = GetTile (x - 1, y);
				}
			}
		}

		/// <summary>
		/// Returns null outside 0..SizeX-1 and 0..SizeY-1, which marks the board edges in the
		/// neighbour links.
		/// </summary>
		private GameTile GetTile (int x, int y)
		{
			if (x < 0) {
				return null;
			}
			if (x >= level.SizeX) {
				return null;
			}
			if (y < 0) {
				return null;
			}
			if (y >= level.SizeY) {
				return null;
			}
			return tileImages [x + y * level.SizeX];
		}

		private bool TouchInside (GameObject g, Vector2 p)
		{
			return g.GetComponent<Collider2D>().OverlapPoint (p);
		}

		/// <summary>
		/// Shows only the Minutes and Seconds components: 75 s gives "01:15", and 1 h 2 min 3 s
		/// gives "02:03".
		/// </summary>
		private string TimeToString (System.TimeSpan time)
		{
		    return string.Format ("{0:D2}:{1:D2}", time.Minutes, time.Seconds);
		}

		/// <summary>
		/// The saved level loads if the "Premium" item is owned or CurrentLevel is below 6, which
		/// covers the first six play-order entries. Otherwise mode goes to None and an upgrade box
		/// is shown, where option 0 calls GameSettings.PremiumUser.
		/// </summary>
		public void PlayNextLevel ()
		{
			if (EconomyService.IsItemOwned ("Premium"))
				LoadLevel (CurrentLevel);
			else if (CurrentLevel < 6)
				LoadLevel (CurrentLevel);
			else {
				mode = GameMode.None;
				ChooseBox.Show(ScriptLocalization.PLAY_MORE, new string [] { ScriptLocalization.BECOME_PREMIUM, ScriptLocalization.CANCEL }, (selected) => {
					if (selected == 0)
						GameSettings.PremiumUser (null);
				});
			}
		}

		/// <summary>
		/// Started on solve. After 2 s it queues ShowResult and sets Done, which shrinks the board
		/// while the result waits a further 1 s.
		/// </summary>
		private IEnumerator HideLevel ()
		{
			yield return new WaitForSeconds (2);
			StartCoroutine (ShowResult ());
			mode = GameMode.Done;
		}

		private IEnumerator ShowResult ()
		{
			yield return new WaitForSeconds (1);
			SoundPlayer.PlaySound("fanfar", 1.0f);
			SudokuResultDialog.Show (ScriptLocalization.SOLVED, 
				ScriptLocalization.TIME,
				TimeToString(GameStateManager.Instance.GameTime),
				ScriptLocalization.MOVES,
				GameStateManager.Instance.Scores.ToString()
				,
				(sele) => {
					// After the last level CurrentLevel has already wrapped to 0, so the
					// congratulation box clears the board and returns to None instead of loading a
					// level.
					if (SolvedAllLevels) {
						ChooseMessageBox.Show(ScriptLocalization.Congratulation, ScriptLocalization.Great_work_levels_start, new string [] { ScriptLocalization.OK }, (selected) => {
							SolvedAllLevels = false;
							ClearLevel ();
							mode = GameMode.None;
						});
					} else {
						mode = GameMode.NextLevel;
						// Invoke finds the method by its name, so renaming PlayNextLevel breaks
						// this one-second delayed load.
						Invoke ("PlayNextLevel", 1);
					}
				});
		}

		/// <summary>
		/// s is the change per second, so at ±1.5 a full grow or shrink takes about 0.67 s.
		/// Reaching 1 switches to Play and reaching 0 switches to None.
		/// </summary>
		private void UpdateLevelScale (float s)
		{
			levelScale += Time.deltaTime * s;
			if (levelScale >= 1.0f) {
				levelScale = 1.0f;
				mode = GameMode.Play;
			}
			if (levelScale <= 0.0f) {
				levelScale = 0.0f;
				mode = GameMode.None;
			}
			foreach (GameTile gt in tileImages) {
				gt.transform.localScale = new Vector3 (levelScale, levelScale, levelScale);
			}
			foreach (Barrel b in barrels) {
				b.transform.localScale = new Vector3 (levelScale, levelScale, levelScale);
			}
			ball.transform.localScale = new Vector3 (levelScale, levelScale, levelScale);
		}

		// Update is called once per frame
		void Update ()
		{
			switch (mode) {
			case GameMode.ShowMap:
				UpdateLevelScale (+1.5f);
				break;

			case GameMode.Play:
				// The direction is read every frame, so holding a swipe keeps calling Go; None
				// stops the ball's sound.
				switch (SokobanTouchControl.Instance.Direction) {
				case TouchDirection.Left:
					ball.Go (GameTile.Left);
					break;
				case TouchDirection.Right:
					ball.Go (GameTile.Right);
					break;
				case TouchDirection.Up:
					ball.Go (GameTile.Up);
					break;
				case TouchDirection.Down:
					ball.Go (GameTile.Down);
					break;
				case TouchDirection.None:
					ball.StopSound (false);
					break;
				}
				if (IsSolved ()) {
	              ball.StopSound (true);
					mode = GameMode.Solved;
				}
				// Adds the frame time as ticks: a 0.016 s frame adds 160,000 ticks.
				GameStateManager.Instance.GameTime += System.TimeSpan.FromTicks ((long)(Time.deltaTime * System.TimeSpan.TicksPerSecond));
				break;

			case GameMode.Solved:
				// Solved lasts one frame because mode moves to Wait below. The saved index wraps
				// to 0 after the last of the 60 entries and sets SolvedAllLevels.
				CurrentLevel++;
				if (CurrentLevel >= levels.Length)
				{
					CurrentLevel = 0;
					SolvedAllLevels = true;
				}
				ReportSolved ();
				Ball.Instance.SetFaceAndTime (2, 10.0f);
				mode = GameMode.Wait;
				StartCoroutine (HideLevel ());
				SoundPlayer.PlaySound("create", 1.0f);
				var te = Instantiate<TableEffect>(tableEffect, tileArea);
				break;

			case GameMode.Done:
				UpdateLevelScale (-1.5f);
				break;

			// Hide is set by the pause box before the scene load and shrinks the board the same
			// way as Done.
			case GameMode.Hide:
				UpdateLevelScale (-1.5f);
				break;
			}
		}
	}

}
