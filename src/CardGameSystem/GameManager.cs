/*
 * Runs one solitaire table in a Unity scene. Initialization registers the static instance, applies
 * the player's speed and drag settings, and resets the deck and game-state managers. It then polls
 * every 0.1 s until the tableau is ready, and from there resumes or starts a challenge, runs an
 * auto-play game, resumes a saved game or deals a new one. Each frame, Update sets the toolbar
 * buttons and advances a GameState machine: Deal, Play and AutoSolve step the task queue, then
 * pending deck tasks, then the win, auto-solve and no-moves checks. Pause, Home, Escape and app
 * suspension all lead to PauseGame's dialogs, which can report a loss, save, restart or change
 * scene, while GameStatePrev holds the state that a cancelled dialog returns to.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using I2.Loc;
using UnityEngine.UI;
using ZalveTia;
using CyveTix.Game.UI;
using EldeTo.Gamer;
using EldeTo.Join.Model;
using CyveTix.Game.Save;
using CyveTix.Game.Data;

namespace CardGameSystem
{
	public class GameManager : CardGameSetup
	{
		/// <summary>
		/// TouchMark is the prefab cloned at each mouse press when touch marks are on; hintMark is
		/// cloned onto every hint card by HintButton and under any parent by CreateHintMark.
		/// </summary>
		[Header("Visual Properties")]
		public TouchMark TouchMark;
		public HintMark hintMark;

		/// <summary>
		/// homeScene is the scene loaded when a non-challenge game is left; challenge games go to
		/// "CGS_DailyChallenge" instead.
		/// </summary>
		[Header("General Properties")]
		public string homeScene = "CGS_MainScene";

		/// <summary>
		/// Copied into Time.timeScale during InitializeGame, so it slows every deltaTime this class
		/// uses, including the win timer and the game clock; the inspector limits it to 0.1–1 in
		/// steps of 0.1.
		/// </summary>
		[RangeWithStep(0.1f, 1f, 0.1f)]
		public float TimeScale = 1f;

		/// <summary>
		/// Handed to GameStateManager.UndoScore on every InitializeGame; the inspector allows 0–50
		/// in steps of 5.
		/// </summary>
		[RangeWithStep(0, 50, 5)]
		public int UndoScore = 10;

        /// <summary>
        /// Filled as a side effect of IsGameHavePossibleMoves, which clears it first, so it always
        /// holds the hints from the most recent check; HintButton marks exactly these cards.
        /// </summary>
        private System.Collections.Generic.List<Card> hintCards = new System.Collections.Generic.List<Card>();

        /// <summary>
        /// Inspector switch ANDed with IsGameAutoSolvable in CheckGameState; setting it false keeps
        /// the game from ever switching to AutoSolve on its own.
        /// </summary>
        public bool GameIsAutoSolvable = true;

        /// <summary>
        /// Set in InitializeGame and cleared in ReleaseGame; InputToWorldPosition dereferences it,
        /// so it may only be called between those two.
        /// </summary>
        public static GameManager Instance { get; private set; }

        /// <summary>
        /// Static, so it survives scene loads; WaitInitializer reads it to pick the challenge path,
        /// and the challenge pause dialog clears it after an abort or a save.
        /// </summary>
        public static bool IsChallengeMode { get; set; }

        /// <summary>
        /// Seed passed to Dealer.FillDeck when a new challenge is dealt, so every player of the
        /// same challenge gets the same deal.
        /// </summary>
        public static int ChallengeSeed { get; set; }

        /// <summary>
        /// Static flag for auto-play; it picks SetupHelpGame at start, disables Undo, Hint and
        /// Save, stops OnApplicationPause from saving, and is cleared when auto-play ends or Home
        /// is pressed.
        /// </summary>
        public static bool AutoPlay { get; set; }

        /// <summary>
        /// Copy of the touch-mark setting taken at initialization; a settings change takes effect
        /// only on the next InitializeGame.
        /// </summary>
        private bool ShowMark;

        /// <summary>
        /// Seconds left before the win animation starts. ReportWin sets it to 2 and the Solved
        /// state counts it down with scaled deltaTime; with TimeScale 0.5 the wait lasts about 4
        /// real seconds.
        /// </summary>
        private float GameWinAnimationTimer;

        /// <summary>
        /// Cached in InitializeGame for ToWorldPosition, which needs the canvas camera and this
        /// object's RectTransform.
        /// </summary>
        private Canvas canvas;

        private RectTransform rt;

        /// <summary>
        /// Set whenever a frame ran a task or a deck task. CheckGameState runs its checks only
        /// while it is true and then clears it, so the win and no-moves checks happen once after
        /// activity settles rather than on every idle frame.
        /// </summary>
        private bool HasGameStateChanges;

        /// <summary>
        /// State saved just before entering Paused; the pause and save/load dialogs write it back
        /// when the player resumes or cancels.
        /// </summary>
        private GameState GameStatePrev = GameState.None;


        /// <summary>
        /// Counterpart of InitializeGame: drops the static instance and clears the static
        /// CardManager so nothing from this table outlives it.
        /// </summary>
        protected override void ReleaseGame()
		{
			Instance = null;

            CardGameSystem.CardManager.Clear();
        }

        /// <summary>
        /// Sets up this table and starts polling for the tableau; the actual deal or load happens
        /// later in WaitInitializer.
        /// </summary>
        protected override void InitializeGame ()
		{
			// Registered first so anything reached during the rest of initialization can already
			// use GameManager.Instance.
			Instance = this;

			// Gives the auto-play controller the SolitaireControl component on this object to
			// drive moves with.
			AutoPlayControl.Instance.Controller = GetComponent<SolitaireControl> ();

			ShowMark = GameControlSettings.TouchMark;
			// Mathf.Lerp clamps its factor to 0..1, so animation speed stays within 0.5–2; for
			// example, a setting of 0.5 gives 1.25.
			GameControl.timeScale = Mathf.Lerp (0.5f, 2f, GameControlSettings.AnimationSpeed);
			// Maps the drag setting to 10–80 pixels and truncates to int; a setting of 0.5 gives
			// 45 pixels of movement before a drag starts.
			EventSystem.current.pixelDragThreshold = (int)Mathf.Lerp (10, 80, GameControlSettings.CardDragThreshold);
			Time.timeScale = TimeScale;

			canvas = GetComponent<Canvas> ();
			rt = GetComponent<RectTransform> ();

			// GameControl receives the IGameControl implementation found on this same GameObject.
			CardGameSystem.GameControl.Init (GetComponent<IGameControl> ());

			// DeckManager is initialized before the state manager is reset; GameId and UndoScore
			// are assigned before Reset is called.
			DeckManager.Init ();
            GameStateManager.Instance.GameId = GameModeId;
            GameStateManager.Instance.UndoScore = UndoScore;
			GameStateManager.Instance.Reset ();
			// Both the current and the remembered state start at None, so Update does nothing
			// until WaitInitializer picks a path.
			this.GameState = GameState.None;
			GameStatePrev = GameState.None;
			// Every Lock object under this table starts hidden.
			HideLocks ();

            // Routes the static score sink through AddScore, so points awarded anywhere also land
            // in the undo history.
            GameScoreManager.AddScore = AddScore;

            // Repeats every 0.1 s, first after 0.1 s, because the tableau may not be ready yet;
            // WaitInitializer cancels the repeat once it succeeds.
            InvokeRepeating ("WaitInitializer", 0.1f, 0.1f);
		}

		void Start()
		{
		}


		/// <summary>
		/// CustomInit
		/// </summary>
		private void WaitInitializer ()
		{
			// Does nothing until Tableau reports it is initialized, then runs exactly once because
			// the repeat is cancelled in the same call.
			if (Tableau.Initialized) {

				// Deck colliders are sized before any cards are dealt or loaded.
				SetupSizeOfDecks ();

				CancelInvoke ("WaitInitializer");

				// Precedence: challenge mode wins over auto-play, auto-play wins over a saved
				// game, and a fresh deal is the fallback; for example, with IsChallengeMode and
				// AutoPlay both true, only the challenge branch runs.
				if (IsChallengeMode)
				{
					if (GameStateManager.Instance.HasSavedChallengeGame ()) {
						LoadChallengeGame ();
					} else {
						SetupNewChallenge ();
					}
				}
				else if (AutoPlay)
				{
					SetupHelpGame ();
				}
				else if (GameStateManager.Instance.HasSavedGame())
				{
					LoadSaveGame ();
				}
				else
				{
					SetupNewGame ();
				}
			}
		}

		private void HideLocks ()
		{
			// Every Lock found under this object is switched off.
			Lock[] locks = GetComponentsInChildren<Lock>();
			foreach (Lock l in locks) {
				l.gameObject.SetActive (false);
			}
		}

		/// <summary>
		/// RestartGame
		/// </summary>
		public void RestartGame()
		{
			// The seed is captured before ResetState calls GameStateManager.Reset, so the replayed
			// deal uses the current game's seed whatever Reset does to it.
			int Seed = GameStateManager.Instance.Seed;

			ResetState();
			// The old cards and pending tasks are removed before refilling, so no animation from
			// the previous deal runs on the new one.
			DeckManager.DestroyCards();
			TaskManager.Instance.Reset ();

            Dealer.Instance.FillDeck(Seed);
            // Unlike SetupNewGame, this method deals straight away after entering WaitDeal.
            this.GameState = GameState.WaitDeal;
            Dealer.Instance.DealCards();
        }

        /// <summary>
        /// SetupHelpGame
        /// </summary>
        public void SetupHelpGame()
        {
			// Loads the auto-play data and sets its state to Play, which makes Update's WaitDeal
			// branch call AutoPlayControl.PlayGame each frame.
			AutoPlayControl.Instance.LoadGame ();
			AutoPlayControl.Instance.State = AutoPlayState.Play;


			ResetState();
			DeckManager.DestroyCards();
			TaskManager.Instance.Reset ();

            // The deck is filled from the auto-play seed with DealerMin and DealerMax as the extra
            // bounds; no DealCards call is made here.
            Dealer.Instance.FillDeck(AutoPlayControl.Instance.Seed, true, AutoPlayControl.Instance.DealerMin, AutoPlayControl.Instance.DealerMax);
            this.GameState = GameState.WaitDeal;
        }

        /// <summary>
        /// SetupNewGame
        /// </summary>
        public void SetupNewGame()
        {
            // Fills the deck from FillDeck's default source and enters WaitDeal; unlike
            // RestartGame, DealCards is not called here.
            ResetState();
            DeckManager.DestroyCards();
			TaskManager.Instance.Reset ();

            Dealer.Instance.FillDeck();
            this.GameState = GameState.WaitDeal;
        }

		/// <summary>
		/// SetupNewChallenge
		/// </summary>
		private void SetupNewChallenge()
        {
            ResetState();
            DeckManager.DestroyCards();
			TaskManager.Instance.Reset ();

            // Set after Reset so the flag belongs to the fresh state; GameWinShowResult and
            // GameHasLost read it to send the player back to the challenge scene.
            GameStateManager.Instance.Challenge = true;

            Dealer.Instance.FillDeck(ChallengeSeed);
            // Wait makes Update idle while the notice is shown; the cards are dealt only from the
            // notice's close callback.
            this.GameState = GameState.Wait;
            NotifyPanel.Show (ScriptLocalization.New_deal_is_ready + ". " + ScriptLocalization.Wait_a_moment + ".", NotifyPanel.Position, 2, () => {
                Dealer.Instance.DealCards();
            });
        }

        /// <summary>
        /// ResetState
        /// </summary>
        public void ResetState()
        {
            // Clears both the saved-game state and the per-deck state; the callers then destroy
            // the cards and reset the task manager.
            GameStateManager.Instance.Reset();
            DeckManager.ResetState ();
        }

        /// <summary>
        /// AddScore
        /// </summary>
        public void AddScore (int Score)
        {
            // Example: AddScore(5) adds 5 to Scores and records an UndoScoreEntry of 5 in the undo
            // history next to the moves.
            GameStateManager.Instance.Scores += Score;
            GameStateManager.Instance.AddUndo (new UndoScoreEntry () { Score = Score });
        }

        public Vector3 ToWorldPosition (Vector3 p)
		{
			Vector3 wp = Vector3.zero;

			// Projects the screen point onto the plane of this object's RectTransform through the
			// canvas world camera; the bool returned by the call is not checked.
			RectTransformUtility.ScreenPointToWorldPointInRectangle (rt, p, canvas.worldCamera, out wp);

			return wp;
		}

		public static Vector3 InputToWorldPosition (Vector3 p)
		{
			// Converts a screen point to world space through the instance, then into Playground's
			// local space.
			return (Vector3)Playground.Instance.ToLocalPoint (Instance.ToWorldPosition (p));
		}

		/// <summary>
		/// ReportWin
		/// </summary>
		public void ReportWin()
        {
            // Ends the session with GamerService, then arms the 2-second delay that the Solved
            // state counts down before the win animation.
            GamerService.StopGame();

            GameWinAnimationTimer = 2f;

            GameStateManager.Instance.ReportWin ();
            GameStatisticsReporter.Report ();
        }

		/// <summary>
		/// ReportLost
		/// </summary>
		public void ReportLost()
        {
            // Same reporting as ReportWin but without the win timer; callers decide which scene or
            // deal follows.
            GamerService.StopGame();

            GameStateManager.Instance.ReportLost ();
            GameStatisticsReporter.Report ();
        }

		/// <summary>
		/// CheckGameState
		/// </summary>
		public void CheckGameState()
        {
            // Runs only after a frame with task activity. Order matters: AutoSolve can be set
            // first, Solved may then overwrite it, and the no-moves dialog is considered only if
            // the state is still Play.
            if (HasGameStateChanges)
            {
                HasGameStateChanges = false;

                // Both the settings check and the inspector switch must allow auto-solve before
                // the state changes.
                if (IsGameAutoSolvable () && GameIsAutoSolvable)
                {
                    this.GameState = GameState.AutoSolve;
                }

                if (IsGameSolved())
                {
                    this.GameState = GameState.Solved;

                    ReportWin();
                }


                // IsGameHavePossibleMoves also refreshes hintCards, so each completed check
                // updates the hints. Because the flag was already cleared, choosing Resume does
                // not reopen this dialog every frame.
                if (this.GameState == GameState.Play && !IsGameHavePossibleMoves ())
                {
                    // The dialog is widened to 500 for this message and its previous width is
                    // restored in the callback.
                    int boxWidth = ChooseBox.Width;
                    ChooseBox.Width = 500;
                    ChooseBox.Show (ScriptLocalization.NOT_ANY_MOVES, new string[] { ScriptLocalization.ABORT_GAME, ScriptLocalization.RESUME_GAME }, 
                        (int index) => {
                            ChooseBox.Width = boxWidth;

                            // Index 0 is Abort: it ends the game, announces a new game and records
                            // the loss. Any other index, that is Resume, only restores the width
                            // and leaves the game in Play.
                            if (index == 0) {
                                CallGameEnded (false);

                                CallOnNewGame (GameModeId);

                                ReportLost ();

                                if (IsChallengeMode) {
                                    UIScene.LoadScene("CGS_DailyChallenge");
                                } else {
                                    SetupNewGame();

                                    // The red colour is set just for this Show call; the previous
                                    // colour is written back right after it.
                                    Color? oldNotifyColor = NotifyPanel.Color;

                                    NotifyPanel.Color = new Color (0.8f, 0.1f, 0.1f);
                                    NotifyPanel.Show (ScriptLocalization.Game_is_aborted + ". " + ScriptLocalization.New_deal_is_ready + ".", NotifyPanel.Position, 2, () => {
                                    });

                                    NotifyPanel.Color = oldNotifyColor;
                                }
                            }
                        });
                }
            }
        }

        private void GameWinAnimationStart ()
        {
            // With the win animation on, the state becomes WinAnimation and Update waits for
            // FigureAnimator; with it off, the results are shown at once.
            if (GameControlSettings.WinAnimation == true)
            {
                CallOnGameWinAnimationBegan ();

                this.GameState = GameState.WinAnimation;
            }
            else
            {
                GameWinShowResult ();
            }
        }

        private void GameWinAnimationStop ()
        {
            CallOnGameWinAnimationEnded ();
        }

        private void GameWinShowResult ()
        {
            // ShowResults has no case in Update, so nothing advances per frame until the dialog
            // callback changes the state.
            this.GameState = GameState.ShowResults;

            // A challenge win clears the cards and returns to the challenge scene. Otherwise the
            // mode's "Mode_Score" statistic is shown as its best value, and closing the dialog
            // deals a new game.
            if (GameStateManager.Instance.Challenge == true)
            {
                ResultDialog.ShowDialog ((index) =>
                {
                    DeckManager.DestroyCards();
                    CardManager.DeleteCards();
                
                    this.GameState = GameState.Wait;

                    CallOnGameResultDialogClosed (GameModeId, IsChallengeMode);

                    UIScene.LoadScene("CGS_DailyChallenge");
                });
            }
            else
            {
                GameMode GameMode = GameSystem.GetModeWithId (GameModeId);

                StatisticsValue Statistics = GameMode.GetStatisticsValueData ("Mode_Score");

                SingleResultDialog.ShowDialog (Statistics.ToBestValue(), (index) =>
                {
                    SetupNewGame ();
                    NotifyPanel.Show (ScriptLocalization.New_deal_is_ready + ".", NotifyPanel.Position, 3);

                    CallOnGameResultDialogClosed (GameModeId, IsChallengeMode);
                });
            }
        }

        /// <summary>
        /// GameHasLost
        /// </summary>
        private void GameHasLost(bool exit)
        {
            // Both branches set Wait first, so Update stops driving tasks while the scene loads;
            // the flag on GameStateManager, not IsChallengeMode, picks the target scene.
            if (GameStateManager.Instance.Challenge)
            {
                this.GameState = GameState.Wait;

                UIScene.LoadScene("CGS_DailyChallenge");
            }
            else
            {
                this.GameState = GameState.Wait;

                UIScene.LoadScene (homeScene);
            }
        }

        /// <summary>
        /// IsGameHavePossibleMoves
        /// </summary>
        public bool IsGameHavePossibleMoves ()
        {
            // hintCards is cleared here so that only the hints from this pass remain.
            hintCards.Clear ();

            bool possible = false;

            // The loop does not stop at the first possible move: every IDeckMoves component on
            // every deck gets to add its hint cards. The result is true if any of them reports a
            // move.
            foreach (Deck deck in DeckManager.GetDecks ())
            {
                IDeckMoves[] Moves = deck.GetComponents<IDeckMoves>();
                if (Moves != null)
                {
                    foreach (IDeckMoves Move in Moves)
                    {
                        if (Move.IsPossibleMovesLeft(hintCards))
                        {
                            possible = true;
                        }
                    }
                }
            }

            return possible;
        }

        /// <summary>
        /// AutoSolveGame
        /// </summary>
        public void AutoSolveGame ()
        {
            // Decks are visited in DeckManager order, and each one whose auto-solver is not ready
            // is told to solve. The loop stops as soon as a queued task makes TaskManager busy, so
            // one move animates at a time and Update calls this again when it finishes.
            foreach (Deck deck in DeckManager.GetDecks ())
            {
                IDeckAutoSolve autoSolve = deck.GetComponent<IDeckAutoSolve>();
                if (autoSolve != null)
                {
                    if (autoSolve.IsReady() == false)
                    {
                        autoSolve.DoSolve ();
                    }
                }

                if (TaskManager.Instance.IsBusy) {
                    break;
                }
            }

            // The win is declared only when no task is running and every deck reports itself
            // solved.
            if (TaskManager.Instance.IsBusy == false && IsGameSolved ()) {
                this.GameState = GameState.Solved;

                ReportWin ();
            }
        }


        /// <summary>
        /// IsGameSolved
        /// </summary>
        public bool IsGameSolved ()
        {
            // Returns false at the first unsolved deck; with no decks at all it returns true.
            foreach (Deck deck in DeckManager.GetDecks ())
            {
                if (deck.IsSolved() == false)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// IsGameAutoSolvable
        /// </summary>
        public bool IsGameAutoSolvable()
        {
            // The player setting is checked first; after it, every deck must report AutoSolvable,
            // and one refusal is enough to return false.
            if (GameControlSettings.AutoPlayWhenSolved == false)
            {
                return false;
            }

            foreach (Deck deck in DeckManager.GetDecks())
            {
                if (deck.AutoSolvable() == false)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// CreateTouchMark
        /// </summary>
        private void CreateTouchMark (Vector2 position, bool render = false)
        {
            // A mark is drawn only when touch marks are enabled, the prefab is assigned, and the
            // caller passed render as true.
            if (ShowMark && TouchMark != null && render == true)
            {
                Vector3 V = position;
                // Whatever depth the input had, the mark is placed at z = -200.
                V.z = -200;

                TouchMark Mark = (TouchMark)Instantiate (TouchMark);
                Mark.transform.SetPositionAndRotation (V, Quaternion.identity);
            }
        }

        /// <summary>
        /// OnGUI
        /// </summary>
        private void OnGUI ()
        {
            // IMGUI handler for the Escape key and mouse presses; it may run several times per
            // frame, once for each event.
            Event CurrentEvent = Event.current;

            switch (CurrentEvent.type)
            {
                case EventType.KeyDown:
                {
                    if (CurrentEvent.keyCode == KeyCode.Escape)
                    {
                        // Use() consumes Escape so other OnGUI handlers do not act on the same key
                        // press.
                        CurrentEvent.Use ();

                        // Escape is ignored while a save notice is showing. In Paused, PauseGame
                        // returns without doing anything because it only acts from Play.
                        if (this.GameState != GameState.SaveGame)
                        {
                            if (this.GameState == GameState.Play || this.GameState == GameState.Paused)
                            {
                                PauseGame ();
                            }
                            else if (this.GameState == GameState.WinAnimation)
                            {
                                // In WinAnimation, Escape skips to the results, stopping the
                                // animation first if it was enabled.
                                if (GameControlSettings.WinAnimation == true)
                                {
                                    GameWinAnimationStop ();
                                }

                                GameWinShowResult ();

                                return;
                            }
                            else
                            {
                                // Any other state, such as Wait, None or ShowResults, leaves
                                // straight to the home scene without saving or firing exit events.
                                UIScene.LoadScene (homeScene);
                            }
                        }
                    }
                    break;
                }

                case EventType.MouseDown:
                {
                    // IMGUI measures y from the top and screen space from the bottom, so y is
                    // flipped; for example, on a 1080-pixel screen a press at y 100 becomes 980.
                    Vector2 position = new Vector2 (CurrentEvent.mousePosition.x, Screen.height - CurrentEvent.mousePosition.y);
                    CreateTouchMark (Camera.main.ScreenToWorldPoint (position), true);

                    break;
                }
            }
        }

        public bool AcceptTouches ()
        {
            // Input is refused while a task runs if the game accepts only one touch at a time, and
            // always while auto-play is playing.
            if (AcceptOnlyOneTouch == true && TaskManager.Instance.IsBusy == true)
            {
                return false;
            }

            if (AutoPlayControl.Instance.State == AutoPlayState.Play)
            {
                return false;
            }

            return true;
        }

		/// <summary>
		/// Clones the hint prefab under the given parent with no rotation and calls Setup(1f);
		/// HintButton instead keeps the world position and passes the card.
		/// </summary>
		public HintMark CreateHintMark (Transform parent)
		{
			HintMark hm = Instantiate (hintMark, parent);

			// Placed at the parent's origin.
			hm.transform.localPosition = Vector3.zero;
			hm.transform.localRotation = Quaternion.identity;

			hm.Setup (1f);

			return hm;
		}

        private void SetupSizeOfDecks()
        {
            // When a GameAreaGrid exists, every deck gets its collider size; without one, the
            // decks keep their own.
            if (GameAreaGrid.Instance != null)
            {
                foreach (Deck aDeck in DeckManager.GetDecks())
                {
                    aDeck.ColliderSize = GameAreaGrid.Instance.DeckColliderSize;
                }
            }
        }

        /// <summary>
        /// LoadSaveGame
        /// </summary>
        public void LoadSaveGame()
        {
			// The old cards are destroyed and dealer cards are created before
			// GameStateManager.LoadGame runs.
			DeckManager.DestroyCards();
			DeckManager.CreateDealerCards ();

            if (GameStateManager.Instance.LoadGame ())
            {
                // On success the autosave is deleted, so a resume happens only once; the challenge
                // load below does the same with its own slot.
                GameStateManager.Instance.DeleteSaveGame();

                this.GameState = GameState.Play;
            }
            else
            {
				// On failure Update idles in Wait while the message is shown, and OK moves the
				// state to None.
				this.GameState = GameState.Wait;
				MessageBox.Show ("LOADING ERROR", "Failed to load saved game state for reason: " + GameStateManager.Instance.ErrorMessage + ". We are repared new deal.", new string[]{ "OK" }, (int choises) => {
					this.GameState = GameState.None;
				});
            }
        }

        public void LoadChallengeGame ()
        {
            DeckManager.DestroyCards();
            DeckManager.CreateDealerCards ();

            // Same flow as LoadSaveGame but uses the challenge save slot and its delete call.
            if (GameStateManager.Instance.LoadChallengeGame ())
            {
                GameStateManager.Instance.DeleteSavedChallengeGame (false);

                this.GameState = GameState.Play;
            }
            else
            {
                this.GameState = GameState.Wait;
                MessageBox.Show ("LOADING ERROR", "Failed to load challenge saved game state for reason: " + GameStateManager.Instance.ErrorMessage + ". We are repared new deal.", new string[]{ "OK" }, (int choises) => {
                    this.GameState = GameState.None;
                });
            }
        }

        public void LoadSaveGameFromSlot()
        {
            DeckManager.DestroyCards();
            DeckManager.CreateDealerCards ();

            // Unlike the other two loads, a successful slot load does not delete the slot.
            if (GameStateManager.Instance.LoadGameFromSlot())
            {
				this.GameState = GameState.Play;
            }
            else
            {
				this.GameState = GameState.Wait;
				MessageBox.Show("LOADING ERROR", "Failed to load game from slot for reason: " + GameStateManager.Instance.ErrorMessage + ". We are repared new deal.", new string[]{ "OK" }, (int choises) => {
					this.GameState = GameState.None;
				});
            }
        }

		void Update ()
		{
            // Undo needs Play and at least one undo entry; Hint needs Play; neither is offered
            // during auto-play.
            ButtonActive.SetState ("ButtonUndo", !AutoPlay && (this.GameState == GameState.Play && GameStateManager.Instance.HasUndos));
            ButtonActive.SetState ("ButtonHint", !AutoPlay && (this.GameState == GameState.Play));
            // Save is enabled only outside auto-play and challenge mode, and not during
            // WinAnimation, None, Deal, Paused, AutoSolve or Solved; for example, it is enabled in
            // Play, Wait and WaitDeal.
            ButtonActive.SetState ("ButtonSave", !AutoPlay && !IsChallengeMode && (this.GameState != GameState.WinAnimation && this.GameState != GameState.None && this.GameState != GameState.Deal && this.GameState != GameState.Paused && this.GameState != GameState.AutoSolve && this.GameState != GameState.Solved));
            // Home is disabled in Wait, AutoSolve, Deal and Solved, when a dialog, scene load or
            // automatic sequence is in progress.
            ButtonActive.SetState ("ButtonHome", (this.GameState != GameState.Wait && this.GameState != GameState.AutoSolve && this.GameState != GameState.Deal && this.GameState != GameState.Solved));

            switch (this.GameState)
            {
                case GameState.None:
                    {
                        break;
                    }

                case GameState.Wait:
                    {
                        break;
                    }

                case GameState.WaitDeal:
                    {
                        // During auto-play, WaitDeal is driven by AutoPlayControl; outside
                        // auto-play this state does nothing here.
                        if (AutoPlayControl.Instance.State == AutoPlayState.Play)
                        {
                            AutoPlayControl.Instance.PlayGame ();
                        }
                        
                        break;
                    }

                case GameState.LoadGame:
                    {
						// A load is run only when the state manager asks for one. Success sets
						// Play, so the following PauseGame opens the pause dialog; failure sets
						// Wait, so PauseGame does nothing. Either way the LoadGame case is not
						// entered again.
						if (GameStateManager.Instance.NeedLoadSlot)
						{
							LoadSaveGameFromSlot();
							PauseGame();
						}
                        break;
                    }

                case GameState.Deal:
                    {
						// While a task runs, the flag is set and the task manager advances by
						// scaled time; only when it is idle are pending deck tasks started.
						if (TaskManager.Instance.IsBusy)
						{
                            HasGameStateChanges = true;
							TaskManager.Instance.Update (Time.deltaTime * GameControl.timeScale);
						}
						else
						{
							if (DeckManager.IsDeckTasksDone() == false)
							{
                                HasGameStateChanges = true;
								DeckManager.DoDeckTasks ();
							}
						}

                        break;
                    }

                case GameState.Play:
                    {
                        // Auto-play takes a step only while TaskManager.IsWorking is false, so
                        // each move finishes its animation before the next one.
                        if (AutoPlayControl.Instance.State == AutoPlayState.Play)
                        {
                            if (TaskManager.IsWorking == false)
                            {
                                AutoPlayControl.Instance.PlayGame();

                                if (AutoPlayControl.Instance.IsEnded)
                                {
                                    // Ended moves auto-play out of Play, so the dialog below is
                                    // opened only once.
                                    AutoPlayControl.Instance.State = AutoPlayState.Ended;
                                    ChooseBox.Show (ScriptLocalization.DEMO_ENDED, new string[] { ScriptLocalization.OK }, (int choice) => {
                                        // Closing the end-of-auto-play dialog deletes the saved
                                        // challenge, clears auto-play and leaves through
                                        // GameHasLost.
                                        GameStateManager.Instance.DeleteSavedChallengeGame (false);

                                        AutoPlayControl.Instance.State = AutoPlayState.None;
                                        AutoPlay = false;

                                        GameHasLost (true);
                                    });
                                }
                            }
                        }

                        // Priority each frame: a running task first, then pending deck tasks, and
                        // only when both are idle the game-state checks.
                        if (TaskManager.Instance.IsBusy) {
                            HasGameStateChanges = true;
                            TaskManager.Instance.Update (Time.deltaTime * GameControl.timeScale);
                        }
                        else {
                            if (DeckManager.IsDeckTasksDone () == false) {
                                HasGameStateChanges = true;
                                DeckManager.DoDeckTasks ();
                            }
                            else {
                                CheckGameState ();
                            }
                        }

                        // Game time uses Time.deltaTime, which Time.timeScale scales but
                        // GameControl.timeScale does not; a 0.016 s frame adds 160,000 ticks.
                        GameStateManager.Instance.GameTime += TimeSpan.FromTicks ((long)(Time.deltaTime * TimeSpan.TicksPerSecond));

                        break;
                    }

                // Same task priority as Play, but when idle AutoSolveGame queues the next
                // automatic move instead of checking for moves; the clock keeps running.
                case GameState.AutoSolve:
                    {
                        if (TaskManager.Instance.IsBusy) {
                            HasGameStateChanges = true;
                            TaskManager.Instance.Update (Time.deltaTime * GameControl.timeScale);
                        }
                        else {
                            if (DeckManager.IsDeckTasksDone () == false) {
                                HasGameStateChanges = true;
                                DeckManager.DoDeckTasks ();
                            }
                            else {
                                AutoSolveGame ();
                            }
                        }


                        GameStateManager.Instance.GameTime += TimeSpan.FromTicks ((long)(Time.deltaTime * TimeSpan.TicksPerSecond));

                        break;
                    }

                case GameState.Solved:
                    {
                        // Counts down the delay set by ReportWin and starts the win animation once
                        // it drops below zero; GameWinAnimationStart changes the state, so it
                        // fires once.
                        GameWinAnimationTimer -= Time.deltaTime;

                        if (GameWinAnimationTimer < 0)
                        {
                            GameWinAnimationStart ();
                        }

                        break;
                    }

                case GameState.Paused:
                    {
                        break;
                    }

                case GameState.WinAnimation:
                    {
                        // Without a FigureAnimator, the cards are removed and the results shown at
                        // once; otherwise the results wait until the animator reports it is done.
                        if (FigureAnimator.Instance == null)
                        {
                            DeckManager.DestroyCards();
                            CardManager.DeleteCards();

                            GameWinShowResult ();
                        }
                        else
                        {
                            if (FigureAnimator.Instance.IsDone () == true) {
                                GameWinAnimationStop ();

                                GameWinShowResult ();
                            }
                        }

                        break;
                    }
			}


			// Runs in every state, paused ones included: each deck and every card advances by
			// deltaTime times the animation speed.
			foreach (Deck deck in DeckManager.GetDecks())
			{
				deck.UpdateState(Time.deltaTime * GameControl.timeScale);
			}

            CardManager.UpdateCards(Time.deltaTime * GameControl.timeScale);
		}

		/// <summary>
		/// PauseGame
		/// </summary>
		public void PauseGame()
		{
			// Only Play can be paused; from any other state this returns without doing anything,
			// which makes repeated calls harmless.
			if ( this.GameState == GameState.Play )
			{
				GameStatePrev = this.GameState;
				this.GameState = GameState.Paused;

                // GameControl is paused before the dialog opens, and GameStatePrev (Play) is what
                // Resume or Cancel writes back.
                GameControl.PauseGame ();

                if (IsChallengeMode)
                {
                    // Challenge options by index: 0 abort after a confirmation, 1 save and leave
                    // to the challenge scene, 2 resume; any other index also resumes.
                    ChooseBox.Show (ScriptLocalization.DAILY_CHALLENGE, new string[] { ScriptLocalization.ABORT_CHALLENGE, ScriptLocalization.CONTINUE_LATER, ScriptLocalization.RESUME_CHALLENGE }, delegate (int index)
                    {
                        switch (index)
                        {
                            case 0:
                                {
                                    ChooseBox.Width = 500;
                                    ChooseBox.Show (ScriptLocalization.THIS_GAME_MARKED_AS_LOSS, new string[] { ScriptLocalization.OK, ScriptLocalization.RESUME_GAME }, delegate (int choise)
                                    {
                                        ChooseBox.Width = 400;

                                        // Confirming the abort records the loss and loads the
                                        // challenge scene through GameHasLost, then clears
                                        // challenge mode and deletes the saved challenge.
                                        if (choise == 0)
                                        {
                                            CallGameEnded (false);

                                            ReportLost ();
							                GameHasLost (true);

                                            IsChallengeMode = false;
                                            GameStateManager.Instance.DeleteSavedChallengeGame (false);
                                        }
                                        else
                                        {
                                            this.GameState = GameStatePrev;
                                        }
                                    });
                                    
                                    break;
                                }

                            case 1:
                                {
                                    // SaveGame blocks Escape and Home while the notice is shown.
                                    // IsChallengeMode is cleared before the callback, so
                                    // CallOnExitGame receives false.
                                    this.GameState = GameState.SaveGame;
                                    GameStateManager.Instance.SaveChallengeGame ();

                                    IsChallengeMode = false;

                                    NotifyPanel.Color = new Color (0.1f, 0.1f, 0.8f);
                                    NotifyPanel.Show (ScriptLocalization.Game_is_saved + ". " + ScriptLocalization.Wait_a_moment + ".", NotifyPanel.Position, 2, () => {
                                        CallOnExitGame (GameModeId, IsChallengeMode);

                                        UIScene.LoadScene("CGS_DailyChallenge");
                                    });

                                    break;
                                }

                            case 2:
                                {
                                    this.GameState = GameStatePrev;
                                    break;
                                }

                            default:
                                {
                                    this.GameState = GameStatePrev;
                                    break;
                                }
                        }
                    });
                }
                else {
                    // Options by index: 0 abort to home, 1 abort and deal new, 2 abort and replay
                    // the same seed, 3 save and go home, 4 resume. Choices 0–2 first ask for
                    // confirmation, and cancelling restores GameStatePrev.
                    ChooseBox.Show (ScriptLocalization.GAME_PAUSED, new string[] { ScriptLocalization.ABORT_GAME, ScriptLocalization.NEW_GAME, ScriptLocalization.SAME_DEAL, ScriptLocalization.CONTINUE_LATER, ScriptLocalization.RESUME_GAME },
                        delegate (int index) {
                            switch (index) {
                                case 0: {
                                    ChooseBox.Width = 500;
                                    ChooseBox.Show (ScriptLocalization.THIS_GAME_MARKED_AS_LOSS, new string[] { ScriptLocalization.OK, ScriptLocalization.CANCEL }, delegate (int choise) {
                                        ChooseBox.Width = 400;

                                        if (choise == 0) {
                                            CallGameEnded (false);

                                            ReportLost ();
                                            GameHasLost (true);
                                        }
                                        else {
                                            this.GameState = GameStatePrev;
                                        }
                                    });
                                    
                                    break;
                                }

                                // A new game counts as a loss: the end and new-game events fire
                                // and the loss is reported before SetupNewGame deals fresh.
                                case 1: {
                                    ChooseBox.Width = 500;
                                    ChooseBox.Show (ScriptLocalization.THIS_GAME_MARKED_AS_LOSS, new string[] { ScriptLocalization.OK, ScriptLocalization.CANCEL }, delegate (int choise) {
                                        ChooseBox.Width = 400;

                                        if (choise == 0) {
                                            CallGameEnded (false);
                                            CallOnNewGame (GameModeId);

                                            ReportLost ();

                                            // Start new game
                                            SetupNewGame ();

                                            NotifyPanel.Color = new Color (0.8f, 0.1f, 0.1f);
                                            NotifyPanel.Show (ScriptLocalization.Game_is_aborted + "." + ScriptLocalization.New_deal_is_ready + ".", NotifyPanel.Position, 2, () => {
                                            });
                                        }
                                        else {
                                            this.GameState = GameStatePrev;
                                        }
                                    });
                                    
                                    break;
                                }

                                case 2: {
                                    ChooseBox.Width = 500;
                                    ChooseBox.Show (ScriptLocalization.THIS_GAME_MARKED_AS_LOSS, new string[] { ScriptLocalization.OK, ScriptLocalization.CANCEL }, delegate (int choise) {
                                        ChooseBox.Width = 400;

                                        if (choise == 0) {
                                            CallGameEnded (false);
                                            CallOnNewGame (GameModeId);

                                            ReportLost ();

                                            // Restart same game
                                            RestartGame ();

                                            // RestartGame reuses the current seed, so the player
                                            // gets the same deal, shown with a green notice.
                                            NotifyPanel.Color = new Color (0.1f, 0.8f, 0.1f);
                                            NotifyPanel.Show (ScriptLocalization.Restartded_game_with_same_deal + ".", NotifyPanel.Position, 2, () => {
                                            });
                                        }
                                        else {
                                            this.GameState = GameStatePrev;
                                        }
                                    });
                                    
                                    break;
                                }

                                case 3: {
                                    // Saves into the regular slot, not the challenge one, and
                                    // leaves for homeScene once the notice closes.
                                    this.GameState = GameState.SaveGame;
                                    GameStateManager.Instance.SaveGame ();

                                    NotifyPanel.Color = new Color (0.1f, 0.1f, 0.8f);
                                    NotifyPanel.Show (ScriptLocalization.Game_is_saved + ". " + ScriptLocalization.Wait_a_moment + ".", NotifyPanel.Position, 2, () => {
                                        CallOnExitGame (GameModeId, IsChallengeMode);

                                        UIScene.LoadScene(homeScene);
                                    });

                                    break;
                                }

                                case 4: {
                                    this.GameState = GameStatePrev;
                                    break;
                                }

                                default:
                                {
                                    this.GameState = GameStatePrev;
                                    break;
                                }
                            }
                        });
                }
			}
		}

		/// <summary>
		/// A result of 1 means a game was loaded, so the state becomes Play; any other result
		/// returns to the state passed in.
		/// </summary>
		private void ShowLoadGameDialog (GameState prevState)
		{
			LoadGameDialog.Show (GameModeId, loaded => {
				if (loaded == 1) {
					this.GameState = GameState.Play;
				}
				else {
					this.GameState = prevState;
				}
			});
		}

		private void SaveGameChoose ()
		{
			// The thumbnail is taken before the state changes and before any menu is shown.
			GameCamera.TakeThumbnail ();

			// The state is set to Paused without calling GameControl.PauseGame; each menu choice
			// writes GameStatePrev back.
			GameStatePrev = this.GameState;
			this.GameState = GameState.Paused;

			ChooseBox.Show (new string[] { ScriptLocalization.LOAD_GAME, ScriptLocalization.SAVE_GAME, ScriptLocalization.CANCEL }, (int index) => {
					switch (index) {
						case 0:	{
								// Loading over a running game first asks for confirmation. Yes
								// records a loss, deals a new game, then opens the load dialog
								// with the new WaitDeal state as the fallback.
								if (GameStatePrev == GameState.Play) {
									ChooseMessageBox.Show (ScriptLocalization.LOAD_GAME, ScriptLocalization.Load_game_message,
										new string[] { ScriptLocalization.YES, ScriptLocalization.NO }, choice => {
										if (choice == 0) {
											ReportLost ();

											SetupNewGame ();
											ShowLoadGameDialog (this.GameState);
										}
										else {
											this.GameState = GameStatePrev;
										}
									});
								}
								else {
									ShowLoadGameDialog (GameStatePrev);
								}
							}
							break;

						case 1:	{
								// Saving is allowed only if the game was in Play before this menu
								// opened; from any other state an error box is shown and the old
								// state restored.
								if (GameStatePrev == GameState.Play) {
									SaveGameDialog.Show (GameModeId, (int choise) => {
										this.GameState = GameStatePrev;
									});
								}
								else {
									MessageBox.Show (ScriptLocalization.SAVE_ERROR, "Can't save the game on this situtation.",
                                        new string[] { "OK" }, (int bi) => {
										this.GameState = GameStatePrev;
									});
								}
							}
							break;

						default:
							this.GameState = GameStatePrev;
							break;
					}
				});
		}

		public void LoadGameMenu ()
		{
			// While Paused, the request is ignored, so the save/load menu cannot open on top of
			// another pause menu.
			if (this.GameState != GameState.Paused)
			{
				SaveGameChoose ();
			}
		}

        public void HintButton()
        {
            SoundPlayer.PlaySound ("menu");

			// Marks the cards collected by the last IsGameHavePossibleMoves call; if no check has
			// run since the list was cleared, no marks appear.
			foreach (Card card in hintCards)
			{
                HintMark hm = Instantiate (hintMark);

				// Parented to the card while keeping its world position, then set up for that card
				// with the value 1.1.
				hm.transform.SetParent (card.transform, true);

				hm.Setup (card, 1.1f);
            }
        }

        public void MenuButton ()
        {
			// Moves to the next theme by incrementing ThemeManager's index.
			Theme.ThemeManager.Instance.ThemeIndex++;
        }

        public void UndoButton ()
        {
            SoundPlayer.PlaySound ("menu");

            // Undo works only when no task is running and all deck tasks are done, so it never
            // interrupts a move in progress.
            if (TaskManager.Instance.IsBusy == false && DeckManager.IsDeckTasksDone ())
            {
                GameStateManager.Instance.Undo ();
            }
        }

        public void HomeButton ()
        {
			// A running win animation is stopped first, whichever branch follows.
			if (FigureAnimator.Instance != null)
			{
				FigureAnimator.Instance.Stop ();
			}

            // During auto-play, Home leaves at once, deletes the saved challenge and turns
            // auto-play off.
            if (AutoPlay)
            {
				GameHasLost (true);
				GameStateManager.Instance.DeleteSavedChallengeGame (false);
				AutoPlayControl.Instance.State = AutoPlayState.None;
				AutoPlay = false;
            }
			else if (this.GameState != GameState.SaveGame)
			{
				// The other states behave like Escape in OnGUI, except the final branch, which
				// also releases DeckManager, plays a sound and fires the exit event before loading
				// the home scene.
				if (this.GameState == GameState.Play || this.GameState == GameState.Paused)
				{
					PauseGame ();
				}
				else if (this.GameState == GameState.WinAnimation)
				{
                    if (GameControlSettings.WinAnimation == true)
                    {
					    GameWinAnimationStop ();
                    }

					GameWinShowResult();
				}
				else
				{
					DeckManager.Release();

                    SoundPlayer.PlaySound ("menu");

                    CallOnExitGame (GameModeId, IsChallengeMode);

					UIScene.LoadScene (homeScene);
				}
			}
        }

		void OnApplicationPause(bool pause)
		{
			// On suspension, a game in Play or Paused is saved to the challenge slot in challenge
			// mode, to the normal slot otherwise, and never during auto-play.
			if (pause) {
				if ( this.GameState == GameState.Play || this.GameState == GameState.Paused )
				{
					if (IsChallengeMode)
					{
						GameStateManager.Instance.SaveChallengeGame ();
					}
					else if (!AutoPlay)
					{
						GameStateManager.Instance.SaveGame ();
					}
				}

				// Called on every suspension, but it opens the pause dialog only when the game was
				// in Play.
				PauseGame ();
			}
		}
	}
}
