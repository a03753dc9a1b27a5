/*
 * Sets up and drives the clock solitaire scene as a CardGameSetup subclass. InitializeGame
 * configures the singleton, scoring, speed and drag settings, then schedules WaitInitializer,
 * which runs once to size deck colliders and call SetupNewGame. SetupNewGame checks the trial
 * allowance, clears the table, refills the dealer deck and waits for the deal. Update runs the
 * game loop by state. In Deal and Play it advances queued tasks and then deck tasks. In Play, once
 * both are idle, it asks ClockControl to check for a win or a blocked table. Every frame, decks
 * and then cards are updated.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using CyveTix.Game.Data;
using CyveTix.Game.UI;

namespace CardGameSystem
{
    using CardGameSystem.Theme;

    // Component that handle setup of clock game.
    public class ClockManager : CardGameSetup
	{
		[Header("General Properties")]
		public string		homeScene = "CGS_MainScene";

		/// <summary>
		/// Copied straight into Time.timeScale at start, so it slows everything driven by Unity
		/// time, including the game clock in Update.
		/// </summary>
		[RangeWithStep(0.1f,1.0f,0.1f)]
		public float 		TimeScale = 1.0f;

		[Header("Visual Properties")]
		public TouchMark 	TouchMark;
		public HintMark 	hintMark;
		
		/// Instance of clock manager.
		public static ClockManager Instance { get; private set; }

		/// <summary>
		/// CreateTouchMark draws nothing unless this is true and render is passed.
		/// </summary>
		private bool		ShowMark = false;

        private Canvas    canvas;
        private RectTransform rt;

        /// <summary>
        /// Raised while tasks or deck tasks run and cleared by CheckGameState, so
        /// ClockControl.UpdateState runs once after a change settles rather than on every idle
        /// frame.
        /// </summary>
        private bool HasGameStateChanges;

        // Release ClockManager component.
        protected override void ReleaseGame()
		{
			Instance = null;
            CardManager.Clear();
        }

		// Start initialization of ClockManager component.
		protected override void InitializeGame()
		{
			Instance = this;
			
			ThemeManager.Instance.CardFrontScale = Vector3.one;
			ThemeManager.Instance.CardBackScale = Vector3.one;

			// Routes score gains from GameScoreManager into GameStateManager.Scores.
			GameScoreManager.AddScore = AddScore;

			// Lerp clamps the setting to 0 to 1: 0 gives 0.5, 0.5 gives 1.25 and 1 gives 2.0 as
			// the animation multiplier used in Update.
			GameControl.timeScale = Mathf.Lerp(0.5f, 2.0f, GameControlSettings.AnimationSpeed);

			// 0 gives 10 pixels, 0.5 gives 45 and 1 gives 80 before a press counts as a drag.
			EventSystem.current.pixelDragThreshold = (int)Mathf.Lerp(10.0f, 80.0f, GameControlSettings.CardDragThreshold);

			Time.timeScale = TimeScale;

            canvas = GetComponent<Canvas>();
            rt = GetComponent<RectTransform>();

			GameControl.Init(GetComponent<IGameControl>());
			DeckManager.Init();
			
			GameState = GameState.None;

			// First runs after 0.1 seconds; WaitInitializer cancels the repeat on its first call,
			// so setup happens once.
			InvokeRepeating("WaitInitializer", 0.1f, 0.1f);
		}
		
		// Add score to GameStateManager 
		void AddScore(int score)
		{
			GameStateManager.Instance.Scores += score;
		}
		
		// Initialize basic properties of game.
		void WaitInitializer()
		{
			SetupSizeOfDecks();
			CancelInvoke("WaitInitializer");
			SetupNewGame();
		}
		
		// Setup new game after initialization process or after win.
		public void SetupNewGame()
		{
			var mode = CyveTix.Game.Data.GameSystem.GetModeWithId (GameModeId);
			var game = mode.Game;
			
			if (GameTrial.CanPlay (game)) 
			{
				GameTrial.AddTrial(game);
				
				// Old cards and queued tasks are cleared before FillDeck, so the new game starts
				// from an empty table.
				ResetState();
				
				DeckManager.DestroyCards();
				TaskManager.Instance.Reset();
				Dealer.Instance.FillDeck (-1, false, 0, 0);
				
				GameStateManager.Instance.GameId = GameModeId;
				GameStateManager.Instance.Reset();
				// 10000 is the same ceiling Update counts the score down from.
				GameStateManager.Instance.Scores = 10000;

				GameState = GameState.WaitDeal;
			}
			else
			{
				ChooseBox.Show(I2.Loc.ScriptLocalization.TRIAL_ENDED, new string[] 
				{
					I2.Loc.ScriptLocalization.OK
				}, 
				(int result) => 
				{
					UIScene.LoadScene(homeScene);
				});
			}
		}
		
		// Called from game control when game is won.
		public void StopGame()
		{
			GameState = GameState.Solved;
		}
		
		// Home button click action.
		public void HomeButton()
		{
			SoundPlayer.PlaySound(GameSound.ButtonClick, 1.0f);

			// Only a game in progress asks for confirmation; result 0 is "ABORT GAME".
			if (GameState == GameState.Play)
			{
				ChooseBox.Show(new string[]{"ABORT GAME", "CONTINUE"},
		                       (int result) =>
			    {
                    if (result == 0)
                    {
		                UIScene.LoadScene(homeScene);
                    }
			    });
			}
			else
			{
				UIScene.LoadScene(homeScene);
			}
		}

        // Check states of decks if any changes are done.
		public void CheckGameState()
		{
			if (HasGameStateChanges)
			{
				ClockControl.Instance.UpdateState();
				HasGameStateChanges = false;
			}
		}
		
		// Reset current state and prepare it for new game.
		public void ResetState()
		{
			GameStateManager.Instance.Reset();
			DeckManager.ResetState();
		}

        // Convert position on canvas to world position.
        public Vector3 ToWorldPosition(Vector3 p)
        {
            var world = Vector3.zero;

            RectTransformUtility.ScreenPointToWorldPointInRectangle(
                rt, (Vector2)p, canvas.worldCamera, out world);

            return world;
        }

        // Convert input position to local position.
        public static Vector3 InputToWorldPosition(Vector3 p)
        {
            // Goes from screen point to world point through the canvas camera, then into
            // Playground local space; it relies on Instance being set.
            return Playground.Instance.ToLocalPoint(Instance.ToWorldPosition(p));
        }
        
        // Should check for touches on canvas?
        private bool AcceptTouches()
        {
            // Touches are refused while the dealer is busy or autoplay is playing.
            if (Dealer.IsBusy) return false;
            if (AutoPlayControl.Instance.State == AutoPlayState.Play) return false;

            return true;
        }
        
        // Create touch mark if input device is a touch device.
        private void CreateTouchMark(Vector2 position, bool render = false)
        {
            if (ShowMark)
            {
                if (TouchMark != null && render)
                {
                    var target = (Vector3)position;
                    
                    target.z = -200.0f;
                    var mark = Instantiate(TouchMark);
                    mark.transform.SetPositionAndRotation(target, Quaternion.identity);
                }
            }
        }
        
        // Setup size collider rectangle of each deck.
        void SetupSizeOfDecks()
        {
            if (GameAreaGrid.Instance != null)
            {
                foreach (var deck in DeckManager.GetDecks())
                {
                    deck.ColliderSize = GameAreaGrid.Instance.DeckColliderSize;
                }
            }
        }
      
        void Update ()
		{
			// The home button is disabled during AutoSolve, Deal and Solved.
			ButtonActive.SetState("ButtonHome", GameState != GameState.AutoSolve && GameState != GameState.Deal && GameState != GameState.Solved);

			switch (GameState)
			{
				case GameState.None:
					break;

				case GameState.Wait:
					break;

			    case GameState.WaitDeal:
                    // Runs on every frame in this state, so time and score stay at their starting
                    // values until dealing begins.
                    GameStateManager.Instance.Reset();
                    if (AutoPlayControl.Instance.State == AutoPlayState.Play)
                    {
                        AutoPlayControl.Instance.PlayGame();
                    }
			        break;

                case GameState.LoadGame:
					break;
				
				case GameState.Deal:
					// Deck tasks run only once the task queue is idle, so a deck never acts under
					// a running animation.
					if (TaskManager.Instance.IsBusy)
					{
						HasGameStateChanges = true;
						TaskManager.Instance.Update(Time.deltaTime * GameControl.timeScale);
					}
					else
					if (!DeckManager.IsDeckTasksDone())
					{
						HasGameStateChanges = true;
						DeckManager.DoDeckTasks();
					}

					break;

				case GameState.Play:
					if (TaskManager.Instance.IsBusy)
					{
						HasGameStateChanges = true;
						TaskManager.Instance.Update(Time.deltaTime * GameControl.timeScale);
					}
					else
					if (!DeckManager.IsDeckTasksDone())
					{
						HasGameStateChanges = true;
						DeckManager.DoDeckTasks();
					}
					else
					{
						CheckGameState();
					}
                    
                    // Uses Time.deltaTime, so the clock follows Time.timeScale but not
                    // GameControl.timeScale.
                    GameStateManager.Instance.GameTime += System.TimeSpan.FromTicks((long)(Time.deltaTime * System.TimeSpan.TicksPerSecond));
                    // Loses 100 points per second: after 30 seconds 7000, and 0 from 100 seconds
                    // on.
                    GameStateManager.Instance.Scores = (int)Mathf.Clamp(10000.0f - (float)GameStateManager.Instance.GameTime.TotalSeconds * 100.0f, 0.0f, 10000.0f);
                    break;

				case GameState.Solved:
					break;

				case GameState.Paused:
					break;
			}
			
			// Update all decks state before cards are updated.
			foreach (var deck in DeckManager.GetDecks())
			{
				// Runs in every state, before cards, with the same scaled time step.
				deck.UpdateState(Time.deltaTime * GameControl.timeScale);
			}
			
			// Update all card states.
			CardManager.UpdateCards(Time.deltaTime * GameControl.timeScale);
        }
	}
}
