/*
 * Sets up the scene and runs the per-frame loop for the game whose player input FifteensControl
 * handles. InitializeGame wires the score hook and input tuning, then polls WaitInitializer, which
 * sizes the deck colliders and calls SetupNewGame. Update advances queued tasks and deck tasks
 * during the Deal and Play states, and marks HasGameStateChanges whenever work was done. In Play,
 * once everything is idle, CheckGameState forwards a single UpdateState call to FifteensControl.
 * The game clock, the home button and per-frame deck and card updates are driven from here too.
 */
using System;
using CyveTix.Game.Data;
using CardGameSystem.Theme;
using CyveTix.Game.UI;
using I2.Loc;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace CardGameSystem
{
    public class FifteensManager : CardGameSetup
    {
        #region Properties

        public static FifteensManager Instance { get; private set; }

        [Header ("Visual Properties")]
        public TouchMark TouchMark;
        public HintMark hintMark;

        private bool ShowMark;

        private Canvas canvas;
        private RectTransform rt;

        [Header ("General Properties")]
        public string homeScene = "CGS_MainScene";
        [RangeWithStep(0.1f, 1.0f, 0.1f)]
        public float TimeScale = 1.0f;

        #endregion

        /// <summary>
        /// Clears the singleton and the card registry when the game is released.
        /// </summary>
        protected override void ReleaseGame () {
            Instance = null;

            CardManager.Clear ();
        }
        
        protected override void InitializeGame () {
            Instance = this;
            ThemeManager.Instance.CardFrontScale = Vector3.one;
            ThemeManager.Instance.CardBackScale  = Vector3.one;

            GameScoreManager.AddScore = this.AddScore;

            // use slider values for speed and drag threshold
            GameControl.timeScale    = Mathf.Lerp (0.5f, 2.0f, GameControlSettings.AnimationSpeed);
            // The 0-to-1 sliders map to a time scale of 0.5 to 2 and a drag threshold of 10 to 80
            // pixels, so 0.5 gives 1.25 and 45.
            EventSystem.current.pixelDragThreshold = (int) Mathf.Lerp (10.0f, 80.0f, GameControlSettings.CardDragThreshold);
            Time.timeScale = TimeScale;

            canvas = GetComponent <Canvas> ();
            rt     = GetComponent <RectTransform> ();

            GameControl.Init (GetComponent <IGameControl> ());

            DeckManager.Init ();
            GameState = GameState.None;

            // The first call comes after 0.1 s, and WaitInitializer cancels the repeat once deck
            // sizing has run.
            InvokeRepeating ("WaitInitializer", 0.1f, 0.1f);
        }

        /// <summary>
        /// Adds the score delta and records the same delta in an undo entry.
        /// </summary>
        void AddScore (int score) {
            GameStateManager.Instance.Scores += score;

            var undoEntry   = new UndoScoreEntry ();
            undoEntry.Score = score;

            GameStateManager.Instance.AddUndo (undoEntry);
        }

        void WaitInitializer () {
            SetupSizeOfDecks ();
            CancelInvoke ("WaitInitializer");

            SetupNewGame ();
        }
        
        /// <summary>
        /// Each permitted game uses up one trial. The board and task queue are reset, the dealer
        /// deck is refilled, and the score starts at 10000 before the state becomes WaitDeal. When
        /// no trial is left, the OK button loads the home scene.
        /// </summary>
        public void SetupNewGame () {

            GameData game = GameSystem.GetModeWithId(GameModeId).Game;

            if (GameTrial.CanPlay(game))
            {
                GameTrial.AddTrial(game);

                ResetState ();

                DeckManager.DestroyCards ();
                TaskManager.Instance.Reset ();

                Dealer.Instance.FillDeck (-1, false, 0, 0);

                GameStateManager.Instance.GameId = GameModeId;
                GameStateManager.Instance.Reset();
                GameStateManager.Instance.Scores = 10000;

                GameState = GameState.WaitDeal;
            }
            else
            {
                ChooseBox.Show(I2.Loc.ScriptLocalization.TRIAL_ENDED, new[] { I2.Loc.ScriptLocalization.OK}
                   , (result) => CyveTix.Game.UI.UIScene.LoadScene(this.homeScene));
            }
        }

        public void StopGame()
        {
            GameState = GameState.Solved;
        }

        /// <summary>
        /// During play the player is asked to confirm, and index 0 ("ABORT GAME") leaves; in any
        /// other state it leaves at once.
        /// </summary>
        public void HomeButton () {

            SoundPlayer.PlaySound(0, 1.0f);

            if (GameState == GameState.Play)
            {
                ChooseBox.Show(new[] { "ABORT GAME", "CONTINUE" }, (result) => {
                    if (result == 0)
                    {
                        CyveTix.Game.UI.UIScene.LoadScene(this.homeScene);
                    }
                });
            }
            else
            {
                CyveTix.Game.UI.UIScene.LoadScene(this.homeScene);
            }
           
        }

        /// <summary>
        /// Set on every frame that advanced tasks, and cleared once UpdateState has run, so each
        /// idle stretch triggers one check.
        /// </summary>
        bool HasGameStateChanges;

        public void CheckGameState () {
           
            if (HasGameStateChanges) {
                FifteensControl.Instance.UpdateState ();
                HasGameStateChanges = false;
            }
        }

        public void ResetState () {
            GameStateManager.Instance.Reset();
            DeckManager.ResetState();
        }
       
        /// <summary>
        /// Projects a screen point onto this object's rect plane using the canvas camera.
        /// </summary>
        public Vector3 ToWorldPosition (Vector3 p) {
            Vector3 v = Vector3.zero;

            RectTransformUtility.ScreenPointToWorldPointInRectangle (rt, p,
                                                                     canvas.worldCamera, out v);
            return (v);
        }
        
        /// <summary>
        /// Needs Instance to be set, and returns the point in Playground's local space.
        /// </summary>
        public static Vector3 InputToWorldPosition (Vector3 p) {
            var r = Instance.ToWorldPosition (p);
            
            r = Playground.Instance.ToLocalPoint (r);
            
            return (r);
        }


        /// <summary>
        /// Refuses touches while the dealer is busy or auto play is running.
        /// </summary>
        bool AcceptTouches () {
            if (Dealer.IsBusy) return (false);
            if (AutoPlayControl.Instance.State == AutoPlayState.Play) return (false);

            return (true);
	    }

        /// <summary>
        /// Spawns a mark only when ShowMark is set, a prefab is assigned and render is true, placed
        /// at z -200.
        /// </summary>
        void CreateTouchMark (Vector2 position, bool render = false) {
            if ((ShowMark && TouchMark != null) && render) {
                Vector3 p = position;
                p.z = -200.0f;

                var tm = Instantiate (TouchMark);

                tm.transform.SetPositionAndRotation (p, Quaternion.identity);
            }
        }

        /// <summary>
        /// Does nothing when there is no GameAreaGrid.
        /// </summary>
        void SetupSizeOfDecks () {
            if (GameAreaGrid.Instance != null) {
                foreach (var deck in DeckManager.GetDecks ()) {
                    deck.ColliderSize = GameAreaGrid.Instance.DeckColliderSize;
                }
            }
        }

        void Update () {
            // The home button is disabled during AutoSolve, Deal and Solved.
            ButtonActive.SetState("ButtonHome", GameState != GameState.AutoSolve && GameState != GameState.Deal && GameState != GameState.Solved);

            switch (GameState) {
                #region GameState switch - State None && Wait - do nothing ...

                case GameState.None:
                case GameState.Wait:
                    break;

                #endregion
                #region State: WaitDeal

                case GameState.WaitDeal:
                    // Resets the game state every frame while waiting to deal, and lets auto play
                    // start the game if it is active.
                    GameStateManager.Instance.Reset();
                    if (AutoPlayControl.Instance.State == AutoPlayState.Play)
                    {
                        AutoPlayControl.Instance.PlayGame();
                    }

                    break;

                #endregion
                #region State: LoadGame

                case GameState.LoadGame:
                    break;

                #endregion
                #region State: Deal
                case GameState.Deal:
               
              
                    // Queued tasks run before deck tasks; unlike Play, this state never calls
                    // CheckGameState.
                    if (TaskManager.Instance.IsBusy) {
                        HasGameStateChanges = true;
                        TaskManager.Instance.Update (Time.deltaTime * GameControl.timeScale);
                    } else if (!DeckManager.IsDeckTasksDone ()) {
                        HasGameStateChanges = true;
                        DeckManager.DoDeckTasks ();
                    }

                    break;

                #endregion
                #region State: Play

                case GameState.Play:
                    if (TaskManager.Instance.IsBusy) {
                        HasGameStateChanges = true;
                        TaskManager.Instance.Update (Time.deltaTime * GameControl.timeScale);
                    } else if (!DeckManager.IsDeckTasksDone ()) {
                        HasGameStateChanges = true;
                        DeckManager.DoDeckTasks ();
                    } else CheckGameState ();

                    // The clock uses deltaTime without GameControl.timeScale, so 0.016 s adds
                    // 160000 ticks.
                    GameStateManager.Instance.GameTime += TimeSpan.FromTicks((long)(Time.deltaTime * TimeSpan.TicksPerSecond));
                    break;
              
                #endregion
                #region State: Solved && Paused

                case GameState.Solved:
                    break;
                case GameState.Paused:
                    break;
                    #endregion
            }

            // Decks and cards are updated every frame in every state.
            foreach (var deck in DeckManager.GetDecks ())
                deck.UpdateState (Time.deltaTime * GameControl.timeScale);

            CardManager.UpdateCards (Time.deltaTime * GameControl.timeScale);
        }
    }
}
