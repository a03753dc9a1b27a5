/*
 * Runs the game scene on top of CardGameSetup. Awake sets the singleton, animation speed, drag
 * threshold and engine time scale, then a delayed call clears the decks, resets tasks, fills the
 * deck and moves to WaitDeal. Each frame Update refreshes UI button states from GameState,
 * advances the task queue or pending deck tasks while dealing or playing, adds play time, and then
 * steps every deck and card with the same scaled delta. ReleaseGame, called from OnDestroy, clears
 * the singleton and the card registry.
 */
using System;

using CardGameSystem.Meta;

using CyveTix.Game.UI;

using EldeTo.Gamer;

using UnityEngine;

namespace CardGameSystem
{
    public class CardGameManager : CardGameSetup
    {
        public static CardGameManager Instance { get; private set; }

        public static bool IsChallengeMode { get; set; }

        public static int ChallengeSeed { get; set; }

        public static bool AutoPlay { get; set; }

        [Header("General Properties")]
        public string homeScene = "CGS_MainScene";
        [RangeWithStep(0.1f, 1, 0.1f)]
        public float TimeScale = 1;
        [RangeWithStep(0, 50, 5)]
        public int UndoScore = 10;

        public bool GameIsAutoSolvable = true;

        [Header("Visual Properties")]
        public TouchMark TouchMark;

        public HintMark hintMark;

        private bool ShowMark;

        private Canvas canvas;
        private RectTransform rt;

        protected override void ReleaseGame()
        {
            Instance = null;
            CardManager.Clear();
        }

        protected override void InitializeGame()
        {
            Instance = this;
            // AnimationSpeed from 0 to 1 maps to a factor of 0.5 to 2.0; a setting of 0.5 gives
            // 1.25.
            GameControl.timeScale = Mathf.Lerp(0.5f, 2.0f, GameControlSettings.AnimationSpeed);
            // The threshold setting maps to 10 to 80 pixels and is truncated to an int; a setting
            // of 0.5 gives 45.
            UnityEngine.EventSystems.EventSystem.current.pixelDragThreshold = (int)Mathf.Lerp(10, 80, GameControlSettings.CardDragThreshold);
            // Time.deltaTime already includes this engine-wide factor, and Update multiplies it
            // again by GameControl.timeScale, so both speed settings compound.
            Time.timeScale = this.TimeScale;
            this.canvas = GetComponent<Canvas>();
            this.rt = GetComponent<RectTransform>();
            DeckManager.Init();
            this.GameState = GameState.None;
            // The first call cancels the repeat, so this acts as a one-shot delay and SetupNewGame
            // runs 0.1 seconds of scaled time after Awake.
            InvokeRepeating("WaitInitializer", 0.1f, 0.1f);
        }

        private void WaitInitializer()
        {
            this.CancelInvoke("WaitInitializer");
            SetupNewGame();
        }

        private void SetupNewGame()
        {
            DeckManager.DestroyCards();
            TaskManager.Instance.Reset();
            PokerDealer.Instance.FillDeck(-1);
            this.GameState = GameState.WaitDeal;
        }

        public void HomeButton()
        {
            SoundPlayer.PlaySound(GameSounds.SoundExitGame, 1.0f);
            UIScene.LoadScene(this.homeScene, null, 1);
        }

        public void ReportWin()
        {
            EldeTo.Gamer.GamerService.StopGame();
            GameStateManager.Instance.ReportWin();
        }

        public void ReportLost()
        {
            EldeTo.Gamer.GamerService.StopGame();
            GameStateManager.Instance.ReportLost();
        }

        private bool HasGameStateChanges;
        public void CheckGameState()
        {
            // Only clears the flag that Update sets on frames where tasks or deck tasks ran.
            if (this.HasGameStateChanges)
            {
                this.HasGameStateChanges = false;
            }
        }

        private void Update()
        {
            ButtonActive.SetState("ButtonUndo",
                this.GameState == GameState.Play && GameStateManager.Instance.HasUndos);
            ButtonActive.SetState("ButtonHint",
                this.GameState == GameState.Play);
            // Saving is hidden in autoplay, in challenge mode, and in the listed transitional or
            // finished states; states such as Play or WaitDeal leave it enabled.
            ButtonActive.SetState("ButtonSave",
                !CardGameManager.AutoPlay &&
                !CardGameManager.IsChallengeMode &&
                this.GameState != GameState.WinAnimation && 
                this.GameState != GameState.None && 
                this.GameState != GameState.Deal && 
                this.GameState != GameState.Paused &&
                this.GameState != GameState.AutoSolve &&
                this.GameState != GameState.Solved);
            ButtonActive.SetState("ButtonHome",
                this.GameState != GameState.AutoSolve &&
                this.GameState != GameState.Deal &&
                this.GameState != GameState.Solved);
            switch (this.GameState)
            {
                case GameState.None:
                    break;
                case GameState.Wait:
                    break;
                case GameState.WaitDeal:
                    if (AutoPlayControl.Instance.State == AutoPlayState.Play)
                    {
                        AutoPlayControl.Instance.PlayGame();
                    }
                    break;
                case GameState.LoadGame:
                    break;
                // Pending tasks get the scaled delta first; deck tasks run only when the task
                // queue is idle, with one DoDeckTasks call per frame.
                case GameState.Deal:
                    if (TaskManager.Instance.IsBusy)
                    {
                        this.HasGameStateChanges = true;
                        TaskManager.Instance.Update(Time.deltaTime * GameControl.timeScale);
                    }
                    else
                    {
                        if (!DeckManager.IsDeckTasksDone())
                        {
                            this.HasGameStateChanges = true;
                            DeckManager.DoDeckTasks();
                        }
                    }
                    break;
                case GameState.Play:
                    if (TaskManager.Instance.IsBusy)
                    {
                        this.HasGameStateChanges = true;
                        TaskManager.Instance.Update(Time.deltaTime * GameControl.timeScale);
                    }
                    else
                    {
                        if (!DeckManager.IsDeckTasksDone())
                        {
                            this.HasGameStateChanges = true;
                            DeckManager.DoDeckTasks();
                        }
                        else
                        {
                            // Reached only when the task queue and deck tasks are both idle.
                            this.CheckGameState();
                        }
                    }
                    // Play time uses Time.deltaTime without the GameControl factor, converted to
                    // ticks: a 0.016 second frame adds 160000 ticks.
                    GameStateManager.Instance.GameTime += TimeSpan.FromTicks((long)(Time.deltaTime * TimeSpan.TicksPerSecond));
                    break;
                case GameState.Solved:
                    break;
                case GameState.Paused:
                    break;
            }
            // Decks and cards are stepped in every state, decks before cards.
            foreach (var deck in DeckManager.GetDecks())
            {
                deck.UpdateState(Time.deltaTime * GameControl.timeScale);
            }
            CardManager.UpdateCards(Time.deltaTime * GameControl.timeScale);
        }
    }
}
