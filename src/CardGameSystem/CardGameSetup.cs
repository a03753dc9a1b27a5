/*
 * Holds the tunable settings for a card game scene, exposes the live instance through the static
 * Setup property, and serves as a static event hub. Awake registers the instance before calling
 * InitializeGame, and OnDestroy clears it before ReleaseGame. The GameState setter raises pause
 * and state-change events only when the value really changes. Each Call method raises its event
 * only when it has subscribers, and because the events are static, subscriptions stay attached
 * after the instance that raised them is destroyed.
 */
using UnityEngine;

namespace CardGameSystem
{
    public class CardGameSetup : MonoBehaviour
    {
        /// <summary>
        /// Cards read selection settings through this; it is null before Awake and after OnDestroy,
        /// and Card.UpdateState does no work while it is null.
        /// </summary>
        public static CardGameSetup Setup { get; private set; }

        [Header("Game Properties")]
        public string GameModeId;

        [Header("Touch Properties")]
        public bool AcceptOnlyOneTouch;

        [Header("Scale Properties")]
        public float GameScale = 1;
        [RangeWithStep(1, 1.5f, 0.05f)]
        public float GameMinScale = 1;
        [RangeWithStep(1, 1.5f, 0.05f)]
        public float GameMaxScale = 1.5f;

        [Header("Selection Properties")]
        [RangeWithStep(1, 1.2f, 0.05f)]
        public float SelectionScale = 1.1f;
        [RangeWithStep(0, 1, 0.05f)]
        public float SelectionScaleTime = 0.2f;
        [RangeWithStep(0, 100, 1)]
        public float SelectionScaleDistance = 20;

        public Vector2 TouchLinkAtPoint = new Vector2(0, -20);
        public Vector2 TouchLookAtPoint = Vector2.zero;

        [SerializeField]
        private GameState gameState = GameState.None;
        public GameState GameState
        {
            get { return this.gameState; }
            // Leaving Paused raises OnGamePaused(false) before entering Paused would raise it with
            // true, and OnGameStateChanged fires after the field is updated; going from Paused to
            // Play gives paused false, then a state change to Play. Setting the same value raises
            // nothing.
            internal set
            {
                if (this.gameState != value)
                {
                    if (this.gameState == GameState.Paused)
                    {
                        CardGameSetup.CallGamePaused(false);
                    }
                    if (value == GameState.Paused)
                    {
                        CardGameSetup.CallGamePaused(true);
                    }
                    this.gameState = value;
                    CardGameSetup.CallGameStateChanged(this.gameState);
                }
            }
        }

        protected virtual void InitializeGame()
        {
        }

        protected virtual void ReleaseGame()
        {
        }

        private void OnDestroy()
        {
            // Setup is cleared before ReleaseGame runs, so an override that reads Setup sees null.
            CardGameSetup.Setup = null;
            ReleaseGame();
        }

        void Awake()
        {
            // Setup is assigned before InitializeGame, so overrides and anything they call can
            // already read it.
            CardGameSetup.Setup = this;
            this.InitializeGame();
        }

        #region CallBacks

        /// <summary>
        /// Each Call method checks for subscribers first, because invoking an event with none
        /// attached throws a NullReferenceException; a subscriber that throws stops the rest and
        /// the exception reaches the caller.
        /// </summary>
        public static event OnCardMoveBegan OnCardMoveBegan;

        public static void CallCardMoveBegan(Card card, int moveIndex, Deck source, Deck target, bool IsUndo)
        {
            if (CardGameSetup.OnCardMoveBegan != null)
            {
                CardGameSetup.OnCardMoveBegan(card, moveIndex, source, target, IsUndo);
            }
        }

        public static event OnCardMoveEnded OnCardMoveEnded;

        public static void CallCardMoveEnded(Card card, int moveIndex, Deck source, Deck target, bool IsUndo)
        {
            if (CardGameSetup.OnCardMoveEnded != null)
            {
                CardGameSetup.OnCardMoveEnded(card, moveIndex, source, target, IsUndo);
            }
        }

        public static event OnCardTurnBegan OnCardTurnBegan;

        public static void CallCardTurnBegan(Deck deck, Card card, CardTurnDirection direction, bool IsUndo)
        {
            if (CardGameSetup.OnCardTurnBegan != null)
            {
                CardGameSetup.OnCardTurnBegan(deck, card, direction, IsUndo);
            }
        }

        public static event OnCardTurnEnded OnCardTurnEnded;

        public static void CallCardTurnEnded(Deck deck, Card card, CardTurnDirection direction, bool IsUndo)
        {
            if (CardGameSetup.OnCardTurnEnded != null)
            {
                CardGameSetup.OnCardTurnEnded(deck, card, direction, IsUndo);
            }
        }

        public static event OnDeckTurnBegan OnDeckTurnBegan;

        public static void CallDeckTurnBegan(Deck source, Deck target, Card card, bool IsUndo)
        {
            if (CardGameSetup.OnDeckTurnBegan != null)
            {
                CardGameSetup.OnDeckTurnBegan(source, target, card, IsUndo);
            }
        }

        public static event OnDeckTurnEnded OnDeckTurnEnded;

        public static void CallDeckTurnEnded(Deck source, Deck target, Card card, bool IsUndo)
        {
            if (CardGameSetup.OnDeckTurnEnded != null)
            {
                CardGameSetup.OnDeckTurnEnded(source, target, card, IsUndo);
            }
        }

        public static event OnDealBegan OnDealBegan;

        public static void CallDealBegan()
        {
            if (CardGameSetup.OnDealBegan != null)
            {
                CardGameSetup.OnDealBegan();
            }
        }

        public static event OnDealEnded OnDealEnded;

        public static void CallDealEnded()
        {
            if (CardGameSetup.OnDealEnded != null)
            {
                CardGameSetup.OnDealEnded();
            }
        }

        public static event OnDeckShuffled OnDeckShuffled;

        public static void CallDeckShuffled(Deck deck)
        {
            if (CardGameSetup.OnDeckShuffled != null)
            {
                CardGameSetup.OnDeckShuffled(deck);
            }
        }

        public static event OnGamePaused OnGamePaused;

        /// <summary>
        /// The GameState setter calls this when the state enters or leaves Paused.
        /// </summary>
        public static void CallGamePaused(bool paused)
        {
            if (CardGameSetup.OnGamePaused != null)
            {
                CardGameSetup.OnGamePaused(paused);
            }
        }

        public static event OnGameStateChanged OnGameStateChanged;

        public static void CallGameStateChanged(GameState state)
        {
            if (CardGameSetup.OnGameStateChanged != null)
            {
                CardGameSetup.OnGameStateChanged(state);
            }
        }

        public static event OnCardPickFailed OnCardPickFailed;

        public static void CallCardPickFailed(Deck deck, Card card)
        {
            if (CardGameSetup.OnCardPickFailed != null)
            {
                CardGameSetup.OnCardPickFailed(deck, card);
            }
        }

        public static event OnCardMoveFailed OnCardMoveFailed;

        public static void CallCardMoveFailed(Card card, Deck deck)
        {
            if (CardGameSetup.OnCardMoveFailed != null)
            {
                CardGameSetup.OnCardMoveFailed(card, deck);
            }
        }

        public static event OnDeckFailed OnDeckFailed;

        public static void CallDeckFailed(Deck deck)
        {
            if (CardGameSetup.OnDeckFailed != null)
            {
                CardGameSetup.OnDeckFailed(deck);
            }
        }

        public static event OnGameBegan OnGameBegan;

        public static void CallGameBegan()
        {
            if (CardGameSetup.OnGameBegan != null)
            {
                CardGameSetup.OnGameBegan();
            }
        }

        public static event OnGameEnded OnGameEnded;

        public static void CallGameEnded(bool solved)
        {
            if (CardGameSetup.OnGameEnded != null)
            {
                CardGameSetup.OnGameEnded(solved);
            }
        }

        public static event OnGameWinAnimationBegan OnGameWinAnimationBegan;

        public static void CallOnGameWinAnimationBegan()
        {
            if (CardGameSetup.OnGameWinAnimationBegan != null)
            {
                CardGameSetup.OnGameWinAnimationBegan();
            }
        }

        public static event OnGameWinAnimationEnded OnGameWinAnimationEnded;

        public static void CallOnGameWinAnimationEnded()
        {
            if (CardGameSetup.OnGameWinAnimationEnded != null)
            {
                CardGameSetup.OnGameWinAnimationEnded();
            }
        }

        public static event OnGameResultDialogClosed OnGameResultDialogClosed;

        public static void CallOnGameResultDialogClosed(string gameId, bool challenge)
        {
            if (CardGameSetup.OnGameResultDialogClosed != null)
            {
                CardGameSetup.OnGameResultDialogClosed(gameId, challenge);
            }
        }

        public static event OnNewGame OnNewGame;

        public static void CallOnNewGame(string gameId)
        {
            if (CardGameSetup.OnNewGame != null)
            {
                CardGameSetup.OnNewGame(gameId);
            }
        }

        public static event OnExitGame OnExitGame;

        public static void CallOnExitGame(string gameId, bool challenge)
        {
            if (CardGameSetup.OnExitGame != null)
            {
                CardGameSetup.OnExitGame(gameId, challenge);
            }
        }

        #endregion CallBacks
    }
}
