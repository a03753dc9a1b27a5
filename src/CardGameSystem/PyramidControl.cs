/*
 * Runs a pyramid solitaire table by taking over card and tableau input and turning clicks into
 * queued animation tasks. Clicking a playable top card either sends it straight to its deck's auto
 * target or adds it to a selection of up to two cards. When the selected ranks sum to 13, the
 * cards are moved to the collection deck. Every move and turn is queued on the shared TaskManager
 * behind a wait task that records undo. Whenever the queue goes idle while in Select state, the
 * controller checks whether "DeckK1" is empty and, if so, ends the game and scores it by elapsed
 * time. While enabled and not paused, the left-hand setting is forced off, and the player's saved
 * value is restored on disable or pause.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Purchasing;
using CardGameSystem;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using CardGameDef;
using CyveTix.Tools;
using CyveTix.Game.Data;
using CardGameSystem.UI;
using CardGameSystem.Data;

namespace CardGameSystem
{
    /// <summary>
    /// Registers as the only card and tableau input handler in Awake, so many of the interface
    /// methods here are left as no-ops that ignore the input.
    /// </summary>
    public class PyramidControl : MonoBehaviour, IGameControl, ICardInputHandler, IBaseInputHandler
    {
        /// <summary>
        /// Set in Awake and cleared in OnDestroy; when more than one instance exists, the last one
        /// to wake wins.
        /// </summary>
        public static PyramidControl Instance { get; private set; }

        /// <summary>
        /// The controller starts in Wait, switches to Select when the game begins and to Finished
        /// once the board is cleared.
        /// </summary>
        public enum State
        {
            Wait,
            Deal,
            Select,
            Turn,
            Compare,
            Finished
        }

        [Header("Selection Properties")]
        public float DeselectMinTime = 2.0f;
        public float DeselectMaxTime = 8.0f;

        /// <summary>
        /// Read-only views of the serialized touch settings declared below.
        /// </summary>
        public bool TouchTaskSpeedUsed { get { return touchTaskSpeedUsed; } }
        public float TouchTaskSpeed { get { return touchSpeed; } }
        public float TouchTaskTime { get { return touchTaskTime; } }
        public float TouchScaleDistance { get { return touchScaleDistance; } }
        public float TouchFollowMaxDistance { get { return touchFollowMaxDistance; } }
        public float TouchPositionRate { get { return touchPositionRate; } }
        public float TouchRotationRate { get { return touchRotationRate; } }
        public AnimationCurve TouchMoveCurve { get { return touchMoveCurve; } }

        [Header("Touch Properties")]
        [SerializeField]
        private bool touchTaskSpeedUsed = true;
        [SerializeField]
        private float touchSpeed = 100;
        [SerializeField]
        private float touchTaskTime = 0.25f;
        [SerializeField]
        private float touchScaleDistance = 20;
        [SerializeField]
        private float touchFollowMaxDistance = 50;
        [SerializeField]
        private float touchPositionRate = 8;
        [SerializeField]
        private float touchRotationRate = 10;

        [Header("Card Move Properties")]
        [RangeWithStep(0.0f, 0.5f, 0.05f)]
        public float CardMoveWaitTime = 0.1f;
        [RangeWithStep(0.0f, 0.5f, 0.05f)]
        public float CardMoveTaskTime = 0.25f;
        [RangeWithStep(0.0f, 0.5f, 0.05f)]
        public float CardMoveNextWaitTime = 0.1f;
        public AnimationCurve CardMoveCurve;
        [SerializeField]
        private AnimationCurve touchMoveCurve;

        [Header("Card Turn Properties")]
        [RangeWithStep(0.0f, 0.5f, 0.05f)]
        public float CardTurnWaitTime = 0.2f;
        [RangeWithStep(0.0f, 0.5f, 0.05f)]
        public float CardTurnTaskTime = 0.25f;
        public CardTurnDirection CardTurnDirection = CardTurnDirection.Right;
        public AnimationCurve CardTurnCurve;
        public AnimationCurve CardScaleCurve;

        [Header("Move Effect Properties")]
        public bool PickPositionEffect = false;
        public Vector2 PickPosition;
        public AnimationCurve PickPositionCurve;

        public bool PickRotationEffect = false;
        public float PickAngle;
        public AnimationCurve PickRotationCurve;

        public bool PickScaleEffect = false;
        public AnimationCurve PickScaleCurve;
        public Vector2 PickScale = Vector2.zero;

        [Header("Sounds")]
        public AudioClip pickFailSound;
        public AudioClip selectionSound;

        [Header("Decks")]
        public Deck CollectionDeck;

        private const int clickId = 100;

        /// <summary>
        /// RestartGame is the only method here that changes these fields; it resets them to Any and
        /// 1.
        /// </summary>
        private Suit PickedSuit = Suit.Any;
        private int PickedRank = 1;
        /// <summary>
        /// Derived once in Awake; a setting of 0.5 gives 2 + 0.5 × (8 − 2) = 5 seconds.
        /// </summary>
        private float DeselectTime;
        /// <summary>
        /// Drag touch tasks, keyed by pointer id, so each finger or mouse button has at most one
        /// entry.
        /// </summary>
        private Dictionary<int, CardTaskTouch> moveTasks = new Dictionary<int, CardTaskTouch>();
        /// <summary>
        /// The player's left-hand preference, saved in OnEnable so it can be put back when the
        /// controller is disabled or the app pauses.
        /// </summary>
        private bool leftHanded = false;

        void OnDestroy()
        {
            // Clears the singleton and unsubscribes from the static events, so a destroyed
            // controller no longer receives callbacks.
            Instance = null;
            
            TaskManager.TaskEnded -= TaskManager_TaskEnded;
            CardGameSetup.OnGameBegan -= CardGameSetup_OnGameBegan;
        }

        void OnEnable()
        {
            // The saved value must be read before the setting is overwritten, or the player's
            // preference would be lost.
            leftHanded = GameControlSettings.LeftHand;
            GameControlSettings.LeftHand = false;
        }

        void OnDisable()
        {
            GameControlSettings.LeftHand = leftHanded;
        }

        void Awake()
        {
            Instance = this;

            // Drops any handlers registered earlier so that only this controller receives card and
            // tableau input.
            Card.ReleaseInputHandlers();
            Card.AddInputHandler(this);
            Tableau.ReleaseInputHandlers();
            Tableau.AddInputHandler(this);

            DeselectTime = Mathf.Lerp(DeselectMinTime, DeselectMaxTime, GameControlSettings.DeselectTime);
            CardTaskTouch.DragRotation = GameControlSettings.DragRotation;

            // Subscribed here and removed in OnDestroy; OnGameBegan is what moves the state from
            // Wait to Select.
            CardGameSetup.OnGameBegan += CardGameSetup_OnGameBegan;
            TaskManager.TaskEnded += TaskManager_TaskEnded;
        }

        void ReportResult()
        {
            GameStatisticsReporter.Report();
        }

        public void RestartGame()
        {
            PickedSuit = Suit.Any;
            PickedRank = 1;
        }

        [NonSerialized]
        private bool notifyVisible = false;

        /// <summary>
        /// The board counts as solved when the deck named "DeckK1" holds no cards.
        /// </summary>
        private bool IsSolved()
        {
            Deck deck = DeckManager.GetDeckWithName("DeckK1");
            return deck.Count == 0;
        }

        private State state = State.Wait;
        private void TaskManager_TaskEnded(Task task)
        {
            // Checks only once the task queue is idle, so the deck count reflects the finished
            // animations rather than cards still in flight.
            if (!TaskManager.Instance.IsBusy)
            {
                switch (state)
                {
                    case State.Select:
                        {
                            if (IsSolved())
                            {
                                state = State.Finished;
                                PyramidManager.Instance.StopGame();
                                // Scoring starts at 10000 and loses 100 per second of game time,
                                // clamped to the range 0–10000: 45.5 s gives 5450, and any game of
                                // 100 s or more gives 0.
                                GameStateManager.Instance.Scores = (int)Mathf.Clamp(10000 - (float)GameStateManager.Instance.GameTime.TotalSeconds * 100, 0, 10000);
                                GameTimeClock.Instance.SetTime(GameStateManager.Instance.GameTime, true);
                                GameStateScore.Instance.SetScore(GameStateManager.Instance.Scores, true);
                                ReportResult();
                            }
                            break;
                        }
                }
            }
        }

        private void CardGameSetup_OnGameBegan()
        {
            state = State.Select;
        }

        bool AnyTask()
        {
            return moveTasks.Count > 0;
        }

        bool HasTask(int key)
        {
            return moveTasks.ContainsKey(key);
        }

        /// <summary>
        /// Removal happens only when the key is present, so deleting an absent pointer id does
        /// nothing.
        /// </summary>
        void DelTask(int key)
        {
            if (HasTask(key))
            {
                moveTasks.Remove(key);
            }
        }

        void AddTask(int key, CardTaskTouch task)
        {
            moveTasks.Add(key, task);
        }

        CardTaskTouch GetTask(int key)
        {
            // Returns null when no task is stored for the key.
            return HasTask(key) ? moveTasks[key] : null;
        }

        public void TouchDeck(Deck deck)
        {
        }

        public void TouchCard(Card card)
        {
        }

        /// <summary>
        /// Returns the direction unchanged; both TurnCard and SelectCard pass their turn direction
        /// through it.
        /// </summary>
        CardTurnDirection TurnDirection(CardTurnDirection direction)
        {
            return direction;
        }

        /// <summary>
        /// Queues a wait task that registers undo, ahead of each turn or move added by TurnCard and
        /// MoveCard.
        /// </summary>
        public void WaitTask()
        {
            var UndoWait = new CardTaskWait();
            UndoWait.AddUndo();
            TaskManager.Instance.AddTask(UndoWait);
        }

        public void TurnCard(Card card)
        {
            // The undo wait is queued first, so the blocking turn runs after it.
            WaitTask();

            var turn = new CardTaskTurn(CardTurnWaitTime, CardTurnTaskTime);
            turn.Setup(card, TurnDirection(CardTurnDirection), true);
            turn.ScaleCurve = CardScaleCurve;
            turn.TurnCurve = CardTurnCurve;
            turn.Blocking = true;
            turn.AddUndo(false);

            TaskManager.Instance.AddTask(turn);
        }

        public void CardThrowEffect(Card card, float waitTime, float taskTime)
        {
            // Effects are added only for a card that currently belongs to a deck; they reuse the
            // move's timing so they play alongside it.
            Deck deck = card.CurrDeck;
            if (deck != null)
            {
                if (PickRotationEffect)
                {
                    var rotation = new CardTaskRotation(waitTime, taskTime);
                    rotation.Setup(card, PickAngle, PickRotationCurve);
                    TaskManager.Instance.AddTask(rotation);
                }

                if (PickPositionEffect)
                {
                    var position = new CardTaskPosition(waitTime, taskTime);
                    position.Setup(card, PickPosition, PickPositionCurve);
                    TaskManager.Instance.AddTask(position);
                }
            }
        }

        public void MoveCard(Deck sourceDeck, Deck targetDeck, Card card, CardTurnDirection direction)
        {
            var TaskTimeFactor = PickPositionEffect ? 1.5f : 1.0f;

            WaitTask();
                
            // The move records its own undo with AddUndo(false), after the undo wait queued just
            // above.
            var move = new CardTaskMove(CardMoveWaitTime, CardMoveTaskTime * TaskTimeFactor);
            move.MoveCurve = CardMoveCurve;
            move.ScaleCurve = CardScaleCurve;
            move.Setup(card, sourceDeck, targetDeck);
            move.AddUndo(false);
            TaskManager.Instance.AddTask(move);

            // Must run after the move is built, because it reads the move's final WaitTime and
            // TaskTime, including the 1.5 factor.
            CardThrowEffect(card, move.WaitTime, move.TaskTime);

            // A turn with the move's timing makes the card flip while it travels; passing None, as
            // MoveCardsToFoundation does, keeps its face unchanged.
            if (direction != CardTurnDirection.None)
            {
                var turn = new CardTaskTurn(move.WaitTime, move.TaskTime);
                turn.TargetDeck = targetDeck;
                turn.ScaleCurve = CardScaleCurve;
                turn.TurnCurve = CardTurnCurve;
                turn.Setup(card, direction, true);
                turn.AddUndo(false);

                TaskManager.Instance.AddTask(turn);
            }
        }

        public void DragTouch(Deck sourceDeck, Card card, Card[] picked, PointerEventData eventData)
        {
            // Nothing is queued unless the deck, the card and the picked array are all present.
            if (sourceDeck != null && card != null && picked != null)
            {
                var task = new CardTaskTouch();
                task.Setup(sourceDeck, picked);
                task.TouchPosition = GameManager.InputToWorldPosition(eventData.position);
                // The offset keeps the grab point under the pointer, so the card does not snap its
                // centre to the touch.
                task.TouchOffset = card.WorldPosition - task.TouchPosition;
                task.TouchFollow = true;

                // Tasks are keyed by pointer id; an earlier drag's entry for that id is replaced.
                DelTask(eventData.pointerId);
                AddTask(eventData.pointerId, task);

                TaskManager.Instance.AddTask(task);
            }

        }

        void OnApplicationPause(bool pause)
        {
            // Pausing restores the player's setting, and resuming forces it off again, matching
            // OnDisable and OnEnable.
            if (pause)
            {
                GameControlSettings.LeftHand = leftHanded;
            }
            else
            {
                GameControlSettings.LeftHand = false;
            }
        }

        public bool IsInputAllowed()
        {
            return true;
        }

        public void DragBegan(Card card, PointerEventData data)
        {
        }

        public void DragEnded(Card card, PointerEventData data)
        {
        }

        public void Drag(Card card, PointerEventData data)
        {
        }

        public void Drop(Card card, PointerEventData data)
        {
        }

        private int RandomNumber(int max)
        {
            // Range(0, 1000) yields 0–999, so the result lies in 0 to max − 1; max must be
            // positive or the modulo throws. For example, max 6 maps 997 to 1.
            return UnityEngine.Random.Range(0, 1000) % max;
        }

        /// <summary>
        /// Never holds more than two cards, because SelectCard clears the list before adding to a
        /// list that already has two.
        /// </summary>
        private List<Card> selectedCards = new List<Card>();

        /// <summary>
        /// True when the ranks sum exactly to 13, for example 6 + 7 or a single card of rank 13; an
        /// empty list sums to 0 and fails.
        /// </summary>
        bool CheckSelection()
        {
            var count = 0;
            for (int i = 0; i < selectedCards.Count; i++)
            {
                var item = selectedCards[i];
                count += item.Rank;
            }
            return count == 13;
        }

        void MoveCardsToFoundation()
        {
            // A single undo entry covers every card in the matched selection.
            GameStateManager.Instance.AddUndo(new UndoUserEntry());
            for (int i = 0; i < selectedCards.Count; i++)
            {
                var item = selectedCards[i];
                // The highlight is reset before the move so the card arrives at the collection
                // deck uncoloured.
                item.Color = Color.white;

                var currDeck = item.CurrDeck;
                MoveCard(currDeck, CollectionDeck, item, CardTurnDirection.None);
            }
            selectedCards.Clear();
        }

        void PlaySelectionSound()
        {
            if (selectionSound != null)
            {
                SoundPlayer.PlaySound(selectionSound, 1);
            }
        }

        void DeselectCards()
        {
            // The sound plays only when there was something to deselect.
            if (selectedCards.Count > 0) PlaySelectionSound();
            for (int i = 0; i < selectedCards.Count; i++)
            {
                var item = selectedCards[i];
                item.Selected = false;
                item.Color = Color.white;
            }
            selectedCards.Clear();
        }

        private void SelectCard(Card card)
        {
            var currDeck = card.CurrDeck;
            // Only the top card of its deck can be selected; clicks on other cards are ignored.
            if (card == currDeck.TopCard())
            {
                // Cards on a deck with an auto target are moved there at once, with their own undo
                // entry, and any pending selection is dropped.
                if (currDeck.AutoTarget != null)
                {
                    DeselectCards();
                    GameStateManager.Instance.AddUndo(new UndoUserEntry());
                    MoveCard(currDeck, currDeck.AutoTarget, card, TurnDirection(currDeck.AutoDirection));
                }
                else if (currDeck.name.StartsWith("DeckK") || currDeck.name.StartsWith("DeckW"))
                {
                    var blocker = currDeck.GetComponent<IDeckBlocker>();
                    // A deck with no IDeckBlocker component is treated as unblocked.
                    var blocked = blocker != null ? blocker.IsBlocked() : false;
                    if (blocked)
                    {
                        SoundPlayer.PlaySound(pickFailSound, 1);
                    }
                    else
                    {
                        // Clicking an already selected card toggles it off.
                        if (selectedCards.Contains(card))
                        {
                            card.Selected = false;
                            card.Color = Color.white;
                            selectedCards.Remove(card);
                        }
                        else
                        {
                            // Picking a third card discards the current pair and starts a new
                            // selection with that card.
                            if (selectedCards.Count >= 2)
                            {
                                DeselectCards();
                            }
                            card.Selected = true;
                            card.Color = Color.yellow;
                            selectedCards.Add(card);
                        }
                        // The sum is rechecked after every change, so a lone card of rank 13 is
                        // removed on its first click.
                        if (CheckSelection())
                        {
                            MoveCardsToFoundation();
                        }
                        else
                        {
                            PlaySelectionSound();
                        }
                    }
                }
            }
        }

        public bool DealMore(Deck deck, PointerEventData eventData)
        {
            return false;
        }

        public void Click(Card card, PointerEventData data)
        {
            // Clicks on missing or locked cards are ignored.
            if (card != null && !card.Locked)
            {
                if (CardGameSetup.Setup.GameState == GameState.WaitDeal)
                {
                    // While waiting for the deal, clicking a card in the dealer's unlocked deck
                    // starts dealing.
                    if (card.CurrDeck == Dealer.Instance.deck)
                    {
                        if (!Dealer.Instance.deck.Locked)
                        {
                            Dealer.Instance.DealCards();
                        }
                    }
                }

                // The state is read again, so a click that started the deal also selects the card
                // only if dealing switched the state to Play.
                if (CardGameSetup.Setup.GameState == GameState.Play)
                {
                    SelectCard(card);
                }
            }
        }

        public void RestoreCards()
        {
        }

        public void PauseGame()
        {
        }

        public void TurnDeck(Deck sourceDeck, Deck targetDeck, CardTurnDirection direction, bool IsUndo)
        {
        }

        public void CardPickFail(Card card)
        {
        }

        void IBaseInputHandler.DragBegan(object sender, PointerEventData data)
        {
        }

        void IBaseInputHandler.DragEnded(object sender, PointerEventData data)
        {
        }

        void IBaseInputHandler.Drag(object sender, PointerEventData data)
        {
        }

        void IBaseInputHandler.Drop(object sender, PointerEventData data)
        {
        }

        void IBaseInputHandler.Click(object sender, PointerEventData data)
        {
            // A click that reaches the tableau rather than a card clears the current selection.
            DeselectCards();
        }

    }
}
