// The War table's game set-up: starts a new game and runs the task queue, decks and cards each frame (written from WarControl and the other card game managers).
using System;
using CardGameSystem.Theme;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CardGameSystem
{
    public class WarGameManager : CardGameSetup
    {
        [RangeWithStep(0.1f, 1.0f, 0.1f)]
        public float TimeScale = 1.0f;

        public static WarGameManager Instance { get; private set; }

        protected override void ReleaseGame()
        {
            Instance = null;
            CardManager.Clear();
        }

        protected override void InitializeGame()
        {
            Instance = this;
            ThemeManager.Instance.CardFrontScale = Vector3.one;
            ThemeManager.Instance.CardBackScale = Vector3.one;

            GameControl.timeScale = Mathf.Lerp(0.5f, 2.0f, GameControlSettings.AnimationSpeed);
            EventSystem.current.pixelDragThreshold = (int)Mathf.Lerp(10.0f, 80.0f, GameControlSettings.CardDragThreshold);
            Time.timeScale = TimeScale;

            DeckManager.Init();
            GameState = GameState.None;

            // The first game is set up a tenth of a second later, once the scene's decks are awake.
            InvokeRepeating("WaitInitializer", 0.1f, 0.1f);
        }

        void WaitInitializer()
        {
            CancelInvoke("WaitInitializer");
            SetupNewGame();
        }

        /// <summary>
        /// A new pack lies on the dealer's deck, waiting for the player to tap it.
        /// </summary>
        public void SetupNewGame()
        {
            DeckManager.ResetState();
            DeckManager.DestroyCards();
            TaskManager.Instance.Reset();

            Dealer.Instance.FillDeck(-1, false, 0, 0);

            GameStateManager.Instance.GameId = GameModeId;
            GameStateManager.Instance.Reset();

            GameState = GameState.WaitDeal;
        }

        void Update()
        {
            switch (GameState)
            {
                case GameState.WaitDeal:
                    GameStateManager.Instance.Reset();
                    break;

                case GameState.Deal:
                case GameState.Play:
                    if (TaskManager.Instance.IsBusy)
                    {
                        TaskManager.Instance.Update(Time.deltaTime * GameControl.timeScale);
                    }
                    else if (!DeckManager.IsDeckTasksDone())
                    {
                        DeckManager.DoDeckTasks();
                    }

                    if (GameState == GameState.Play)
                    {
                        GameStateManager.Instance.GameTime += TimeSpan.FromTicks((long)(Time.deltaTime * TimeSpan.TicksPerSecond));
                    }
                    break;
            }

            foreach (Deck deck in DeckManager.GetDecks())
            {
                deck.UpdateState(Time.deltaTime * GameControl.timeScale);
            }

            CardManager.UpdateCards(Time.deltaTime * GameControl.timeScale);
        }
    }
}
