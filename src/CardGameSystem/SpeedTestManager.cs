/*
 * Sets up and runs each round of the speed test on top of CardGameSetup. InitializeGame applies
 * visual and input settings; about 0.1 s later it sizes the decks and calls SetupNewGame.
 * SetupNewGame either spends a trial and fills a fresh deck in the WaitDeal state, or, with no
 * trial left, sends the player home. Update advances card tasks and deck tasks while dealing or
 * playing, and runs the clock and falling score during Play. Decks and cards are updated every
 * frame. StopGame switches to Solved, which freezes clock and score.
 */
using I2.Loc;
using CyveTix.Game.Data;
using CyveTix.Game.UI;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CardGameSystem
{
    public class SpeedTestManager : CardGameSetup
    {
        public static SpeedTestManager Instance { get; private set; }

        [Header("Visual Properties")]
        public TouchMark TouchMark;
        public HintMark hintMark;
        bool ShowMark;

        Canvas canvas;
        RectTransform rt;

        [Header("General Properties")]
        public string homeScene = "CGS_MainScene";
        [RangeWithStep(0.1f, 1, 0.1f)]
        public float TimeScale = 1.0f;

        //--------------------------------------------------------------
        //--------------------------------------------------------------
        protected override void ReleaseGame()
        {
            // Clears the singleton and all cards when the game is released.
            Instance = null;       
            CardManager.Clear();
        }

        bool HasGameStateChanges;

        protected override void InitializeGame()
        {
            Instance = this;

            // Set sizes to default
            CardGameSystem.Theme.ThemeManager.Instance.CardFrontScale = Vector3.one;
            CardGameSystem.Theme.ThemeManager.Instance.CardBackScale = Vector3.one;

            // Maps the 0..1 animation-speed setting to 0.5x..2x task speed, so 0.5 gives 1.25x.
            // The drag threshold maps to 10..80 pixels, so 0.5 gives 45.
            GameControl.timeScale = Mathf.Lerp(0.5f, 2.0f, GameControlSettings.AnimationSpeed);
            EventSystem.current.pixelDragThreshold = (int)Mathf.Lerp(10.0f, 80.0f, GameControlSettings.CardDragThreshold);

            // Also scales Unity's clock, which both task updates and the game time follow through
            // deltaTime.
            Time.timeScale = TimeScale;

            canvas = GetComponent<Canvas>();
            rt = GetComponent<RectTransform>();

            DeckManager.Init();

            // Initialize game
            GameState = GameState.None;
            
            // Repeats every 0.1 s starting in 0.1 s, but WaitInitializer cancels it on its first
            // run, so it acts as a single delayed call.
            InvokeRepeating(nameof(WaitInitializer), 0.1f, 0.1f);
        }

        void WaitInitializer()
        {
            // Deck colliders are sized before a new game fills the decks.
            SetupSizeOfDecks();

            CancelInvoke(nameof(WaitInitializer));
            SetupNewGame();
        }

        public void SetupNewGame()
        {
            // init game
            var currgame = GameSystem.GetModeWithId(GameModeId);
            var gamedata = currgame.Game;

            // create new game, if the trial still allows it
            if (GameTrial.CanPlay(gamedata))
            {
                // The game is counted before anything is reset, so it counts as played once setup
                // starts.
                GameTrial.AddTrial(gamedata);
                ResetState();

                // Remove all cards
                DeckManager.DestroyCards();
                // Pending tasks are dropped together with the old cards.
                TaskManager.Instance.Reset();

                Dealer.Instance.FillDeck(-1, false, 0, 0);

                GameStateManager.Instance.GameId = GameModeId;
                GameStateManager.Instance.Reset();
                // The score starts at its 10000 maximum and falls during Play.
                GameStateManager.Instance.Scores = (int)10000;
                // Holds here until the player clicks the dealer deck.
                GameState = GameState.WaitDeal;
            }
            else
            {
                ChooseBox.Show(ScriptLocalization.TRIAL_ENDED, new string[] { ScriptLocalization.OK}, result =>
                {
                    // No more new games allowed!
                    UIScene.LoadScene(homeScene, null, 1.0f);
                });
            }
        }

        public void StopGame()
        {
            // Solved does no work in Update, so time and score stop changing; the home button is
            // also disabled in this state.
            GameState = GameState.Solved;
        }

        #region UI
        //----------------------------------------------------
        // UI
        //----------------------------------------------------
        public void HomeButton()
        {
            SoundPlayer.PlaySound(0);

            // Only a running game asks for confirmation; button 0 aborts to the home scene and
            // button 1 keeps playing.
            if (GameState == GameState.Play)
            {
                ChooseBox.Show(new string[] { "ABORT GAME", "CONTINUE" }, result =>
                {
                    // result: 0: abort game, 1: continue
                    if (result == 0)
                        UIScene.LoadScene(homeScene, null, 1.0f);
                });
            }
            else
                UIScene.LoadScene(homeScene, null, 1.0f);
        }
        #endregion

        #region Game State
        //----------------------------------------------------
        // Game State
        //----------------------------------------------------
        public void CheckGameState()
        {
            // Only clears the flag that Update sets while tasks run; no win check happens here.
            if (HasGameStateChanges == false)
                return;

            HasGameStateChanges = false;
        }

        public void ResetState()
        {
            GameStateManager.Instance.Reset();
            DeckManager.ResetState();
        }
        #endregion

        #region Visual Helpers
        public Vector3 ToWorldPosition(Vector3 p)
        {
            var wp = Vector3.zero;

            // Projects a screen point onto the plane of this RectTransform, using the canvas
            // camera.
            RectTransformUtility.ScreenPointToWorldPointInRectangle(rt, p, canvas.worldCamera, out wp);
            return wp;
        }

        public static Vector3 InputToWorldPosition(Vector3 p)
        {
            // Needs Instance set by InitializeGame and an existing Playground; the result is in
            // playground-local space.
            return Playground.Instance.ToLocalPoint(Instance.ToWorldPosition(p));
        }

        bool AcceptTouches()
        {
            // Touches are refused while the dealer is busy or autoplay is running.
            if (Dealer.IsBusy)
                return false;

            if (AutoPlayControl.Instance.State == AutoPlayState.Play)
                return false;

            return true;
        }

        void CreateTouchMark(Vector2 position, bool render = false)
        {
            // Spawns a mark only when marks are enabled, a prefab is assigned and the caller asks
            // for it; the mark is placed at z -200.
            if(ShowMark && TouchMark != null && render)
            {
                Vector3 handPosition = position;
                handPosition.z = -200.0f;
                var mark = Instantiate(TouchMark);
                mark.transform.SetPositionAndRotation(handPosition, Quaternion.identity);
            }
        }
        #endregion

        #region Calculate sizes
        void SetupSizeOfDecks()
        {
            // Without a GameAreaGrid, decks keep their current collider size.
            if (GameAreaGrid.Instance != null)
            {
                var decks = DeckManager.GetDecks();
                foreach(var deck in decks)
                    deck.ColliderSize = GameAreaGrid.Instance.DeckColliderSize;
            }
        }
        #endregion
        #region GameManager
        void Update()
        {
            // The home button is disabled during auto-solve, during dealing and after solving.
            ButtonActive.SetState("ButtonHome", GameState != GameState.AutoSolve && GameState != GameState.Deal && GameState != GameState.Solved);

            switch (GameState)
            {
                case GameState.None:
                    break;

                case GameState.Wait:
                    break;

                case GameState.WaitDeal:
                    // Reset every frame while waiting, so state starts fresh when dealing begins.
                    GameStateManager.Instance.Reset();

                    // If autoplay is running, it is told to play from here.
                    if (AutoPlayControl.Instance.State == AutoPlayState.Play)
                        AutoPlayControl.Instance.PlayGame();
                    break;

                case GameState.LoadGame:
                    break;

                case GameState.Deal:
                    {
                        if (TaskManager.Instance.IsBusy)
                        {
                            HasGameStateChanges = true;

                            // Tasks run on scaled time, so the animation-speed setting changes how
                            // fast cards move.
                            TaskManager.Instance.Update(Time.deltaTime * GameControl.timeScale);
                        }
                        else
                        {
                            // Deck tasks run only once the task queue is idle.
                            if (!DeckManager.IsDeckTasksDone())
                            {
                                HasGameStateChanges = true;
                                
                                DeckManager.DoDeckTasks();
                            }
                        }
                    }
                    break;

                case GameState.Play:
                    {
                        if (TaskManager.Instance.IsBusy)
                        {
                            HasGameStateChanges = true;

                            TaskManager.Instance.Update(Time.deltaTime * GameControl.timeScale);
                        }
                        else
                        {
                            if (!DeckManager.IsDeckTasksDone())
                            {
                                HasGameStateChanges = true;
                                
                                DeckManager.DoDeckTasks();
                            }
                            else
                            {
                                // Check GameState after deck tasks are done
                                CheckGameState();
                            }
                        }

                        // The clock uses Unity's deltaTime without GameControl.timeScale; a 0.016
                        // s frame adds 160,000 ticks. The score is then recomputed, so 30 s gives
                        // 7000.
                        GameStateManager.Instance.GameTime += System.TimeSpan.FromTicks((long)(Time.deltaTime * System.TimeSpan.TicksPerSecond));
                        GameStateManager.Instance.Scores = (int)Mathf.Clamp(10000.0f - (float)GameStateManager.Instance.GameTime.TotalSeconds * 100.0f, 0.0f, 10000.0f);
                    }
                    break;

                case GameState.Solved:
                    break;

                case GameState.Paused:
                    break;
            }
            
            // Runs in every state, including None and Solved.
            var decks = DeckManager.GetDecks();
            foreach (var deck in decks)
                deck.UpdateState(Time.deltaTime * GameControl.timeScale);

            CardManager.UpdateCards(Time.deltaTime * GameControl.timeScale);
        }
        #endregion
    }
}
