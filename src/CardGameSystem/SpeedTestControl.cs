/*
 * Drives a timed card-collecting test. While the game waits to deal, a click on the dealer's deck
 * starts dealing. During play, a clicked card in a deck whose name starts with "DeckK" moves to
 * the collection deck if it fits the current suit and rank sequence. Moves are queued on the task
 * manager as a wait task, a move task and an optional turn task. Whenever a task ends and the
 * manager is idle, a collection of 40 cards stops the game, fixes the time-based score and shows a
 * result dialog that reports statistics and restarts. The left-hand setting is forced off while
 * this control is active.
 */
using System.Collections.Generic;
using I2.Loc;
using CardGameSystem.UI;
using CyveTix.Game.Data;
using CyveTix.Game.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace CardGameSystem
{
    public class SpeedTestControl : MonoBehaviour, ICardInputHandler
    {
        //-------------------------------------------------------------
        //-------------------------------------------------------------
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

        [Header("Touch Properties")]
        [SerializeField]
        private bool touchTaskSpeedUsed = true;
        [SerializeField]
        private float touchSpeed = 100.0f;
        [SerializeField]
        private float touchTaskTime = 0.250f;
        [SerializeField]
        private float touchScaleDistance = 20.0f;
        [SerializeField]
        private float touchFollowMaxDistance = 50.0f;
        [SerializeField]
        private float touchPositionRate = 8.0f;
        [SerializeField]
        private float touchRotationRate = 10.0f;

        [SerializeField]
        AnimationCurve touchMoveCurve;

        /// <summary>
        /// Set in Awake and cleared in OnDestroy, so it is null before Awake and after destruction.
        /// </summary>
        public static SpeedTestControl Instance { get; private set; }
        public bool TouchTaskSpeedUsed => touchTaskSpeedUsed;
        public float TouchTaskSpeed => touchSpeed;
        public float TouchTaskTime => touchTaskTime;
        public float TouchScaleDistance => touchScaleDistance;
        public float TouchFollowMaxDistance => touchFollowMaxDistance;
        public float TouchPositionRate => touchPositionRate;
        public float TouchRotationRate => touchRotationRate;
        public AnimationCurve TouchMoveCurve => touchMoveCurve;

        [Header("Card Move Properties")]
        [RangeWithStep(0.0f, 0.5f, 0.05f)]
        public float CardMoveWaitTime = 0.100f;
        [RangeWithStep(0.0f, 0.5f, 0.05f)]
        public float CardMoveTaskTime = 0.250f;
        [RangeWithStep(0.0f, 0.5f, 0.05f)]
        public float CardMoveNextWaitTime = 0.100f;

        [Header("Card Turn Properties")]
        [RangeWithStep(0.0f, 0.5f, 0.05f)]
        public float CardTurnWaitTime = 0.200f;
        [RangeWithStep(0.0f, 0.5f, 0.05f)]
        public float CardTurnTaskTime = 0.250f;

        public CardTurnDirection CardTurnDirection = CardTurnDirection.Right;
        public AnimationCurve CardMoveCurve;
        public AnimationCurve CardTurnCurve;
        public AnimationCurve CardScaleCurve;

        [Header("Decks")]
        public Deck CollectionDeck;

        //-------------------------------------------------------------
        //-------------------------------------------------------------
        const int clickId = 100;
        /// <summary>
        /// Set once in Awake from the min and max bounds. For example, a setting of 0.5 with the
        /// defaults 2 and 8 gives 5 seconds; Mathf.Lerp clamps the setting to 0..1.
        /// </summary>
        float DeselectTime;
        /// <summary>
        /// The player's own left-hand choice, saved in OnEnable and put back on disable or pause
        /// while this control forces the setting off.
        /// </summary>
        bool leftHanded;

        /// <summary>
        /// Only Select (when the game begins) and Finished (when the collection is full) are ever
        /// assigned in this class.
        /// </summary>
        State state;
        bool notifyVisible;

        /// <summary>
        /// Next card the sequence accepts: any suit and rank 1 at the start. After an accepted card
        /// the suit locks to that card's suit and the rank steps up; accepting a rank-10 card
        /// resets both.
        /// </summary>
        Suit PickedSuit = Suit.Any;
        int PickedRank = 1;

        // pointerId <--> task
        Dictionary<int, CardTaskTouch> moveTasks = new Dictionary<int, CardTaskTouch>();

        //-------------------------------------------------------------
        //-------------------------------------------------------------
        private void OnDestroy()
        {
            // Unsubscribes the static events added in Awake, so a destroyed instance receives no
            // further callbacks.
            Instance = null;

            TaskManager.TaskEnded -= TaskManager_TaskEnded;
            CardGameSetup.OnGameBegan -= CardGameSetup_OnGameBegan;
        }

        private void OnEnable()
        {
            // Saves the player's choice before forcing the right-handed layout for this test.
            leftHanded = GameControlSettings.LeftHand;
            GameControlSettings.LeftHand = false;
        }

        private void OnDisable()
        {
            GameControlSettings.LeftHand = leftHanded;
        }

        void Awake()
        {
            Instance = this;

            // Releases previously registered card input handlers before adding this one.
            Card.ReleaseInputHandlers();
            Card.AddInputHandler(this);

            DeselectTime = Mathf.Lerp(DeselectMinTime, DeselectMaxTime, GameControlSettings.DeselectTime);
            CardTaskTouch.DragRotation = GameControlSettings.DragRotation;

            // Both are static events; each subscription is removed in OnDestroy.
            CardGameSetup.OnGameBegan += CardGameSetup_OnGameBegan;
            TaskManager.TaskEnded += TaskManager_TaskEnded;
        }

        void ReportResult()
        {
            GameStatisticsReporter.Report();
        }

        void RestartGame()
        {
            // Returns the sequence to any suit and rank 1 before the manager builds a new game.
            PickedSuit = Suit.Any;
            PickedRank = 1;
            SpeedTestManager.Instance.SetupNewGame();
        }

        string TimeToString(System.TimeSpan time)
        {
            // Two digits each for minutes and seconds; for example, 75 seconds gives 01:15.
            return string.Format("{0:D2}:{1:D2}", time.Minutes, time.Seconds);
        }

        void TaskManager_TaskEnded(Task task)
        {
            // Runs after every task. Acting only when the manager is idle means the check happens
            // after the last queued move has finished.
            if (TaskManager.Instance.IsBusy == false)
            {
                switch (state)
                {
                    case State.Select:
                        // Checked only in Select. Switching to Finished keeps a later idle moment
                        // from ending the game a second time.
                        if (CollectionDeck.Count == 40)
                        {
                            state = State.Finished;
                            SpeedTestManager.Instance.StopGame();
                            // The score loses 100 points per elapsed second from 10000, clamped to
                            // 0..10000. For example, 45.5 s gives 5450, and 100 s or more gives 0.
                            GameStateManager.Instance.Scores = (int)Mathf.Clamp(10000.0f - (float)GameStateManager.Instance.GameTime.TotalSeconds * 100.0f, 0.0f, 10000.0f);

                            GameTimeClock.Instance.SetTime(GameStateManager.Instance.GameTime, true);
                            GameStateScore.Instance.SetScore(GameStateManager.Instance.Scores, true);

                            // Closing the dialog reports and then restarts, in that order, so the
                            // reporter still reads this game's score and time before SetupNewGame
                            // resets them.
                            SudokuResultDialog.Show(ScriptLocalization.RESULT, ScriptLocalization.TIME, TimeToString(GameStateManager.Instance.GameTime), ScriptLocalization.SCORE,
                                GameStateManager.Instance.Scores.ToString("00000"), result =>
                                {
                                    ReportResult();
                                    RestartGame();
                                });
                        }
                        break;
                }
            }
        }

        void CardGameSetup_OnGameBegan()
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

        void DelTask(int key)
        {
            if (HasTask(key))
                moveTasks.Remove(key);
        }

        void AddTask(int key, CardTaskTouch task)
        {
            // Indexer assignment replaces any task already stored for the same pointer instead of
            // throwing.
            moveTasks[key] = task;
        }

        CardTaskTouch GetTask(int key)
        {
            // Returns null when the pointer has no task.
            return HasTask(key) ? moveTasks[key] : null;
        }

        public void TouchDeck(Deck deck)
        {
        }

        public void TouchCard(Card card)
        {
        }

        #region Card Actions
        //------------------------------------------------------------------------
        // Card Actions
        //------------------------------------------------------------------------
        CardTurnDirection TurnDirection(CardTurnDirection direction)
        {
            return direction;
        }

        public void WaitTask()
        {
            // Queued ahead of each turn and move task. AddUndo is called here without an argument,
            // but with false on the tasks that follow.
            CardTaskWait task = new CardTaskWait();
			task.AddUndo();
			TaskManager.Instance.AddTask(task);
        }

        public void TurnCard(Card card)
        {
            WaitTask();
            CardTaskTurn task = new CardTaskTurn(CardTurnWaitTime, CardTurnTaskTime);
            task.Setup(card, TurnDirection(CardTurnDirection), true);
            task.ScaleCurve = CardScaleCurve;
            task.TurnCurve = CardTurnCurve;
            // Blocking is set only on this stand-alone turn; the turn queued by MoveCard leaves it
            // unset.
            task.Blocking = true;
			task.AddUndo(false);

			TaskManager.Instance.AddTask(task);
        }

        public void MoveCard(Deck sourceDeck, Deck targetDeck, Card card, CardTurnDirection direction)
        {
            WaitTask();
            CardTaskMove task = new CardTaskMove(CardMoveWaitTime, CardMoveTaskTime);
            task.MoveCurve = CardMoveCurve;
            task.ScaleCurve = CardScaleCurve;
            task.Setup(card, sourceDeck, targetDeck);
			task.AddUndo(false);
            
			TaskManager.Instance.AddTask(task);
            // The turn copies the move task's wait and task times and targets the same deck;
            // passing None queues only the move.
            if (direction != CardTurnDirection.None)
            {
                CardTaskTurn task2 = new CardTaskTurn(task.WaitTime, task.TaskTime);
                task2.TargetDeck = targetDeck;
                task2.ScaleCurve = CardScaleCurve;
                task2.TurnCurve = CardTurnCurve;
                task2.Setup(card, direction, true);
			    task2.AddUndo(false);
                
				TaskManager.Instance.AddTask(task2);
            }
        }

        public void DragTouch(Deck sourceDeck, Card card, Card[] picked, PointerEventData eventData)
        {
            // Ignores a drag with no source deck, card or picked set.
            if (sourceDeck == null || card == null || picked == null)
                return;

            var task = new CardTaskTouch();
            task.Setup(sourceDeck, picked);

            task.TouchPosition = GameManager.InputToWorldPosition(eventData.position);
            // Stores the card's position relative to the touch point. For example, a card at (5,2)
            // touched at (4,0) stores (1,2).
            task.TouchOffset = card.WorldPosition - task.TouchPosition;
            task.TouchFollow = true;
            
            // Keyed by pointer id, so each finger tracks its own touch task; a new drag with the
            // same id replaces the entry.
            AddTask(eventData.pointerId, task);
            TaskManager.Instance.AddTask(task);
        }
        #endregion

        #region Speed Test
        //------------------------------------------------------------------------
        // Speed Test
        //------------------------------------------------------------------------
        void OnApplicationPause(bool pause)
        {
            // While paused, the player's own setting is put back; on resume, the test forces it
            // off again.
            if (pause)
            {
                GameControlSettings.LeftHand = leftHanded;
            }
            else
            {
                GameControlSettings.LeftHand = false;
            }
        }
        #endregion
        #region ICardInputHandler
        /// <summary>
        /// This handler never blocks input, and the drag callbacks below do nothing.
        /// </summary>
        public bool IsInputAllowed()
        {
            return true;
        }

        public void DragBegan(Card card, PointerEventData data) { }
        public void DragEnded(Card card, PointerEventData data) { }
        public void Drag(Card card, PointerEventData data) { }
        public void Drop(Card card, PointerEventData data) { }
        #endregion

        #region Control
        //------------------------------------------------------------------------
        // Control
        //------------------------------------------------------------------------
        int RandomNumber(int max)
        {
            return Random.Range(0, 1000) % max;
        }

        void PickCard(Card card)
        {
            // Only cards in decks whose GameObject name starts with "DeckK" can be picked; other
            // clicks in play do nothing.
            if(card.CurrDeck.name.StartsWith("DeckK"))
            {
                // Both GameUtil checks must pass against the current PickedSuit and PickedRank.
                if(GameUtil.IsSuitNeeded(card, PickedSuit) && GameUtil.IsRankNeeded(card, PickedRank))
                {
                    // For example, accepting a rank-3 card while PickedRank is 3 sets PickedRank
                    // to 4 and locks that card's suit.
                    if(card.Rank == 10)
                    {
                        PickedRank = 1;
                        PickedSuit = Suit.Any;
                    }
                    else
                    {
                        PickedSuit = card.Suit;
                        PickedRank++;
                    }

                    // Moves the card without turning it. When the task manager goes idle
                    // afterwards, TaskManager_TaskEnded checks the collection count.
                    MoveCard(card.CurrDeck, CollectionDeck, card, CardTurnDirection.None);
                }
            }
        }

        public bool DealMore(Deck deck, PointerEventData eventData)
        {
            // This mode deals nothing extra.
            return false;
        }

        public void Click(Card card, PointerEventData data)
        {
            Debug.Log("SpeedTestControl.Click() - Card: " + card);
            // Null and locked cards are ignored.
            if (card != null && !card.Locked)
            {
                // While waiting to deal, clicking the unlocked dealer deck starts dealing.
                if (CardGameSetup.Setup.GameState == GameState.WaitDeal)
                {
                    // Deal cards.
                    if (card.CurrDeck == Dealer.Instance.deck && !Dealer.Instance.deck.Locked)
                    {
                        Dealer.Instance.DealCards();
                    }
                }

                // Checked separately from the deal branch, so any click during Play goes to
                // PickCard.
                if (CardGameSetup.Setup.GameState == GameState.Play)
                {
                    PickCard(card);
                }
            }
        }
		#endregion Control
    }
}
