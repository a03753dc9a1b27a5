/*
 * Runs a five-card draw poker round from player clicks, using a State value to decide what each
 * click on the dealer's deck or a hand deck does. When the bet is covered, a click on the dealer
 * deck makes PokerDealer deal. Clicks on hand decks then toggle Picked to hold cards. The next
 * dealer-deck click returns the unheld cards and deals replacements, after which the hand is
 * scored and OnResult is raised. Any click in Check collects the hand and goes back to Wait. The
 * class also registers itself as the card input handler and queues turn, move and drag tasks for
 * other callers.
 */
namespace CardGameSystem
{
    using ZalveTia;
    using UnityEngine;
    using UnityEngine.EventSystems;

    public class PokerControl : MonoBehaviour, ICardInputHandler
    {
        [SerializeField]
        private AnimationCurve touchMoveCurve;

        /// <summary>
        /// Phase of the current round, starting at Wait as the enum's first value. Click reads it
        /// to choose an action, and CanChangeBet allows bet changes only while it is Wait.
        /// </summary>
        private State state;

        [Header("Selection Properties")]
        public float DeselectMinTime = 2f;
        public float DeselectMaxTime = 8f;
        [Header("Touch Properties")]
        [SerializeField]
        private bool touchTaskSpeedUsed = true;
        [SerializeField]
        private float touchSpeed = 100f;
        [SerializeField]
        private float touchTaskTime = 0.25f;
        [SerializeField]
        private float touchScaleDistance = 20f;
        [SerializeField]
        private float touchFollowMaxDistance = 50f;
        [SerializeField]
        private float touchPositionRate = 8f;
        [SerializeField]
        private float touchRotationRate = 10f;
        [Header("Card Move Properties")]
        [RangeWithStep(0f, 0.5f, 0.05f)]
        public float CardMoveWaitTime = 0.1f;
        [RangeWithStep(0f, 0.5f, 0.05f)]
        public float CardMoveTaskTime = 0.25f;
        [RangeWithStep(0f, 0.5f, 0.05f)]
        public float CardMoveNextWaitTime = 0.1f;
        [Header("Card Turn Properties")]
        [RangeWithStep(0f, 0.5f, 0.05f)]
        public float CardTurnWaitTime = 0.2f;
        [RangeWithStep(0f, 0.5f, 0.05f)]
        public float CardTurnTaskTime = 0.25f;
        public CardTurnDirection CardTurnDirection = CardTurnDirection.Right;
        public AnimationCurve CardMoveCurve;
        public AnimationCurve CardTurnCurve;
        public AnimationCurve CardScaleCurve;
        public Deck[] decks;
        private const int clickId = 100;
        private float DeselectTime;
        /// <summary>
        /// The player's left-hand setting, saved when the component is enabled so it can be put
        /// back on disable or pause.
        /// </summary>
        private bool leftHanded;
        /// <summary>
        /// Drag tasks keyed by pointer id, filled by DragTouch.
        /// </summary>
        private System.Collections.Generic.Dictionary<int, CardTaskTouch> moveTasks = new System.Collections.Generic.Dictionary<int, CardTaskTouch>();
        /// <summary>
        /// True while the not-enough-coins panel is showing, so repeated clicks do not open another
        /// one; the panel's close callback clears it.
        /// </summary>
        private bool notifyVisible;

        private void OnDestroy()
        {
            Instance = null;
        }

        private void OnEnable()
        {
            // Left-hand layout is forced off while this component is active, and the saved value
            // is restored in OnDisable.
            leftHanded = GameControlSettings.LeftHand;
            GameControlSettings.LeftHand = false;
        }

        private void OnDisable()
        {
            GameControlSettings.LeftHand = leftHanded;
        }

        private void Awake()
        {
            Instance = this;
            Card.ReleaseInputHandlers();
            Card.AddInputHandler(this);
            // The settings value blends between the two limits, and Mathf.Lerp clamps it to 0–1.
            // With the defaults, a setting of 0.5 gives 2 + 0.5 × (8 − 2) = 5 seconds.
            DeselectTime = Mathf.Lerp(DeselectMinTime, DeselectMaxTime, GameControlSettings.DeselectTime);
            CardTaskTouch.DragRotation = GameControlSettings.DragRotation;
        }

        private bool AnyTask()
        {
            return moveTasks.Count > 0;
        }

        private bool HasTask(int key)
        {
            return moveTasks.ContainsKey(key);
        }

        private void DelTask(int key)
        {
            if (HasTask(key))
            {
                moveTasks.Remove(key);
            }
        }

        private void AddTask(int key, CardTaskTouch task)
        {
            moveTasks.Add(key, task);
        }

        private CardTaskTouch GetTask(int key)
        {
            return HasTask(key) ? moveTasks[key] : null;
        }

        public void TouchDeck(Deck deck)
        {
        }

        public void TouchCard(Card card)
        {
        }

        /// <summary>
        /// Returns the direction unchanged; TurnCard passes the configured CardTurnDirection
        /// through it.
        /// </summary>
        private CardTurnDirection TurnDirection(CardTurnDirection direction)
        {
            return direction;
        }

        public void WaitTask()
        {
            // TurnCard and MoveCard call this first, so a wait task is queued ahead of their own
            // task.
            CardTaskWait task = new CardTaskWait();
            task.AddUndo();
            TaskManager.Instance.AddTask(task);
        }

        public void TurnCard(Card card)
        {
            WaitTask();
            CardTaskTurn task = new CardTaskTurn(CardTurnWaitTime, CardTurnTaskTime, null);
            task.Setup(card, TurnDirection(CardTurnDirection), true);
            task.ScaleCurve = CardScaleCurve;
            task.TurnCurve = CardTurnCurve;
            task.Blocking = true;
            task.AddUndo(false);
            TaskManager.Instance.AddTask(task);
        }

        public void MoveCard(Deck sourceDeck, Deck targetDeck, Card card, CardTurnDirection direction)
        {
            WaitTask();
            CardTaskMove task = new CardTaskMove(CardMoveWaitTime, CardMoveTaskTime, null)
            {
                MoveCurve = CardMoveCurve,
                ScaleCurve = CardScaleCurve
            };
            task.Setup(card, sourceDeck, targetDeck);
            task.AddUndo(false);
            TaskManager.Instance.AddTask(task);
            // None means move without flipping. Any other direction queues a turn that shares
            // the move's wait and duration so the flip runs during the flight.
            if (direction != CardTurnDirection.None)
            {
                CardTaskTurn turn = new CardTaskTurn(task.WaitTime, task.TaskTime, null)
                {
                    TargetDeck = targetDeck,
                    ScaleCurve = CardScaleCurve,
                    TurnCurve = CardTurnCurve
                };
                turn.Setup(card, direction, true);
                turn.AddUndo(false);
                TaskManager.Instance.AddTask(turn);
            }
        }

        public void DragTouch(Deck sourceDeck, Card card, Card[] picked, PointerEventData eventData)
        {
            // All three arguments must be present; otherwise no drag task is started.
            if ((sourceDeck != null) && (card != null) && (picked != null))
            {
                CardTaskTouch task = new CardTaskTouch(null);
                task.Setup(sourceDeck, picked);
                task.TouchPosition = GameManager.InputToWorldPosition(eventData.position);
                // Stores the card's position relative to the touch point, so the card keeps the
                // spot where it was grabbed instead of snapping its centre under the pointer.
                task.TouchOffset = card.WorldPosition - task.TouchPosition;
                task.TouchFollow = true;
                // Keyed by pointer id so each finger can own one drag task; an earlier entry for
                // that pointer is replaced.
                DelTask(eventData.pointerId);
                AddTask(eventData.pointerId, task);
                TaskManager.Instance.AddTask(task);
            }
        }

        private void Update()
        {
        }

        private void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                GameControlSettings.LeftHand = leftHanded;
            }
            else
            {
                GameControlSettings.LeftHand = false;
            }
        }

        /// <summary>
        /// Always allows input. The round's rules are enforced in Click through state instead.
        /// </summary>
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

        public PokerHand CheckCardsResult()
        {
            System.Collections.Generic.List<Card> cards = new System.Collections.Generic.List<Card>();
            // Only the first five entries of decks are read, taking the top card of each. An empty
            // deck is skipped, so fewer than five cards may be scored. decks must hold at least
            // five entries.
            for (int i = 0; i < 5; i++)
            {
                Card card = decks[i].TopCard();
                if (card != null)
                {
                    cards.Add(card);
                }
            }
            return GameUtil.GetJacksOrBetterResult(cards);
        }

        public void PlayNextRound()
        {
            for (int i = 0; i < decks.Length; i++)
            {
                // CollectUnholdCards returns cards only from target decks whose Picked is false,
                // so clearing every flag here sends the whole hand back.
                decks[i].Picked = false;
            }
            // Collect blocks further clicks until the callback sets the round to Wait and the game
            // to WaitDeal, ready for the next deal click.
            state = State.Collect;
            PokerDealer.Instance.CollectUnholdCards(delegate (int t) {
                state = State.Wait;
                CardGameSetup.Setup.GameState = GameState.WaitDeal;
            });
        }

        public void DealMore()
        {
            // Reached through the delayed Invoke in Click. The callback clears holds, moves to
            // Check and passes the scored hand to OnResult subscribers.
            PokerDealer.Instance.DealMore(delegate {
                UnlockCards();
                state = State.Check;
                PokerHand result = CheckCardsResult();
                Debug.Log("Result: " + result.ToString());
                if (OnResult != null)
                {
                    OnResult(result);
                }
            });
        }

        public void CheckCards()
        {
            // A hand already in Check is not scored or reported a second time.
            if (state != State.Check)
            {
                state = State.Check;
                PokerHand result = CheckCardsResult();
                Debug.Log("Result: " + result.ToString());
                if (OnResult != null)
                {
                    OnResult(result);
                }
            }
        }

        private void UnlockCards()
        {
            // Plays sound 0 and clears every hold once the replacements are in, or when none were
            // needed.
            SoundPlayer.PlaySound(0, 1f);
            for (int i = 0; i < decks.Length; i++)
            {
                decks[i].Picked = false;
            }
        }

        public bool CanChangeBet()
        {
            return this.state == State.Wait;
        }

        /// <summary>
        /// Never deals from a deck and always returns false.
        /// </summary>
        public bool DealMore(Deck deck, PointerEventData eventData)
        {
            return false;
        }

        public void Click(Card card, PointerEventData data)
        {
            Debug.Log("PokerControl.Click() - Card: " + card);
            // A null or locked card ignores the click entirely.
            if ((card != null) && !card.Locked)
            {
                // Deal step: a deal starts only from a click on the dealer's deck while the game
                // waits for a deal and the round is in Wait.
                if ((CardGameSetup.Setup.GameState == GameState.WaitDeal) && (card.CurrDeck == PokerDealer.Instance.deck) && !PokerDealer.Instance.deck.Locked && (state == State.Wait))
                {
                    // The bet may equal the coins held. For example, a bet of 10 deals with 10
                    // coins, but with 9 coins the notice is shown instead.
                    if (PokerGameManager.Instance.bet <= MoneyManager.Instance.Money)
                    {
                        // Deal blocks further clicks until the dealer's callback moves to Select
                        // and shows the hold hint for 3 seconds.
                        state = State.Deal;
                        PokerDealer.Instance.DealCards(delegate {
                            state = State.Select;
                            PokerGameManager.Instance.ShowInfo(I2.Loc.ScriptLocalization.LOCK_CARDS, 3f);
                        });
                    }
                    else if (!notifyVisible)
                    {
                        SoundPlayer.PlaySound("menu", 1f);
                        notifyVisible = true;
                        ZalveTia.NotifyPanel.Show(I2.Loc.ScriptLocalization.Not_enough_coins + "!", ZalveTia.NotifyPanel.Position, 3f, () => { notifyVisible = false; });
                    }
                }
                // This check is separate, but a click that has just started dealing does not pass
                // it, because DealCards sets the game state to Deal at once.
                if (CardGameSetup.Setup.GameState == GameState.Play)
                {
                    if (card.CurrDeck == PokerDealer.Instance.deck)
                    {
                        if (!card.Locked && !card.CurrDeck.Locked)
                        {
                            if (state == State.Select)
                            {
                                // Draw step: a dealer-deck click during Select returns every
                                // unheld card. Setting Collect here also keeps the Check branch
                                // below from running on the same click.
                                state = State.Collect;
                                PokerDealer.Instance.CollectUnholdCards(delegate(int t) {
                                    // t is the number of cards returned. For example, two discards
                                    // give t = 2: those two are moved down with MoveCardsToBottom,
                                    // and replacements are dealt half a second later.
                                    if (t != 0)
                                    {
                                        state = State.DealMore;
                                        PokerDealer.Instance.MoveCardsToBottom(t);
                                        // Invoke finds the method by its name, so renaming
                                        // DealMore or CheckCards silently breaks these delayed
                                        // calls.
                                        Invoke("DealMore", 0.5f);
                                    }
                                    else
                                    {
                                        // With nothing discarded, the hand stands as dealt and is
                                        // scored directly.
                                        UnlockCards();
                                        Invoke("CheckCards", 0.5f);
                                    }
                                });
                            }
                            // Once a hand has been scored, a click on the dealer deck starts the
                            // next round.
                            if (state == State.Check)
                            {
                                PlayNextRound();
                            }
                        }
                    }
                    else if (!card.Locked && (card.CurrDeck != null) && !card.CurrDeck.Locked)
                    {
                        // Hold toggle: during Select, clicking a hand deck flips its Picked flag,
                        // and a held deck keeps its card when the dealer collects.
                        if (state == State.Select)
                        {
                            SoundPlayer.PlaySound(0, 1f);
                            card.CurrDeck.Picked = !card.CurrDeck.Picked;
                        }
                        // Once a hand has been scored, a click on a hand deck also starts the next
                        // round.
                        if (state == State.Check)
                        {
                            PlayNextRound();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Read-only access for other code to the serialized touch settings above.
        /// </summary>
        public bool TouchTaskSpeedUsed { get { return touchTaskSpeedUsed; } }

        public float TouchTaskSpeed { get { return touchSpeed; } }

        public float TouchTaskTime { get { return touchTaskTime; } }

        public float TouchScaleDistance { get { return touchScaleDistance; } }

        public float TouchFollowMaxDistance { get { return touchFollowMaxDistance; } }

        public float TouchPositionRate { get { return touchPositionRate; } }

        public float TouchRotationRate { get { return touchRotationRate; } }

        public AnimationCurve TouchMoveCurve { get { return touchMoveCurve; } }

        public static PokerControl Instance { get; private set; }
        /// <summary>
        /// Raised from DealMore's callback and from CheckCards with the scored hand. Being static,
        /// it keeps its subscribers even when the instance is destroyed.
        /// </summary>
        public static event OnPokerResult OnResult;

        /// <summary>
        /// Wait: idle, and the bet can change. Deal: the first five cards are moving. Select: the
        /// player picks holds. Collect: cards are returning. DealMore: replacements are moving.
        /// Check: the hand has been scored.
        /// </summary>
        public enum State
        {
            Wait,
            Deal,
            Select,
            Collect,
            DealMore,
            Check
        }
    }
}
