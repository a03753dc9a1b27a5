/*
 * Turns player input on cards, decks and the table background into solitaire moves. Drags are held
 * in moveTasks under their pointer id, and a tap-made selection is held under the fixed clickId
 * key. A later drop or tap on a deck checks the placement rules, then either sets the task's
 * target and records undo or puts the cards back. Move, flip and pack-turn animations are built as
 * timed task objects and handed to TaskManager.Instance after a WaitTask entry. Update drops a tap
 * selection once DeselectTime passes, and pausing the application restores every held card.
 */
using UnityEngine;
using System;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using Sirenix.OdinInspector;

namespace CardGameSystem
{
    public class SolitaireControl : MonoBehaviour, IGameControl, ICardInputHandler, IDeckInputHandler, IBaseInputHandler
    {
        /// <summary>
        /// A radius that FindClosestDeck squares and compares with squared distances, in the same
        /// world space that GameManager.InputToWorldPosition and Deck.ClosestPoint use; with 0 no
        /// deck is ever close enough.
        /// </summary>
        [HeaderAttribute("Search Properties")]
        public float SearchDeckDistance;
        /// <summary>
        /// The search stops after checking the sorted index equal to this value, so 3 allows the
        /// four nearest decks (indices 0 to 3); zero or less turns the search off.
        /// </summary>
        public int SearchDeckCount = 3;
        /// <summary>
        /// When false, FindClosestDeck returns null, so a drop or tap on the background puts the
        /// held cards back.
        /// </summary>
        public bool SearchCorrectDeck;

        /// <summary>
        /// Ends of the range that Awake interpolates with GameControlSettings.DeselectTime to get
        /// the timeout for a tap selection.
        /// </summary>
        [HeaderAttribute("Selection Properties")]
        public float DeselectMinTime = 2.0f;
        public float DeselectMaxTime = 8.0f;

        /// <summary>
        /// Inspector values that code outside this class can read only through the read-only Touch
        /// properties below.
        /// </summary>
        [HeaderAttribute("Touch Properties")]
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
        [SerializeField]
        private AnimationCurve touchMoveCurve;

        /// <summary>
        /// MoveCard waits CardMoveWaitTime and then runs for CardMoveTaskTime, which is multiplied
        /// by 1.5 when throwing is on; CardMoveNextWaitTime is the pause between cards sent to an
        /// AutoTarget deck.
        /// </summary>
        [HeaderAttribute("Card Move Properties")]
        [RangeWithStep(0f, 0.5f, 0.05f)]
        public float CardMoveWaitTime = 0.1f;
        [RangeWithStep(0f, 0.5f, 0.05f)]
        public float CardMoveTaskTime = 0.25f;
        [RangeWithStep(0f, 0.5f, 0.05f)]
        public float CardMoveNextWaitTime = 0.1f;
        public AnimationCurve CardMoveCurve;

        /// <summary>
        /// Throw animation runs only when both this and GameControlSettings.AnimateCardThrow are
        /// set.
        /// </summary>
        public bool ThrowCard;

        /// <summary>
        /// TurnCard uses these values, and MoveCard also uses CardTurnCurve and CardScaleCurve; the
        /// direction is mirrored for left-handed play by TurnDirection.
        /// </summary>
        [HeaderAttribute("Card Turn Properties")]
        [RangeWithStep(0f, 0.5f, 0.05f)]
        public float CardTurnWaitTime = 0.2f;
        [RangeWithStep(0f, 0.5f, 0.05f)]
        public float CardTurnTaskTime = 0.25f;
        public CardTurnDirection CardTurnDirection = CardTurnDirection.Right;
        public AnimationCurve CardTurnCurve;
        public AnimationCurve CardScaleCurve;

        /// <summary>
        /// TurnDeck delays each card of a pack by its index times DeckTurnWaitTime, and every card
        /// then runs for DeckTurnTaskTime.
        /// </summary>
        [HeaderAttribute("Deck Turn Properties")]
        [RangeWithStep(0, 0.25f, 0.01f)]
        public float DeckTurnWaitTime = 0.01f;
        [RangeWithStep(0.1f, 0.5f, 0.05f)]
        public float DeckTurnTaskTime = 0.25f;
        public CardTurnDirection DeckTurnDirection = CardTurnDirection.Right;
        public AnimationCurve DeckMoveCurve;
        public AnimationCurve DeckTurnCurve;
        public AnimationCurve DeckScaleCurve;

        /// <summary>
        /// CardPickFail runs each of the three effects only if its flag is set, all with the same
        /// wait and task times. CardThrowEffect also uses PickAngle and PickPosition, whatever
        /// these flags say.
        /// </summary>
        [HeaderAttribute("Pick Fail Properties")]
        [RangeWithStep(0f, 0.5f, 0.01f)]
        public float PickFailWaitTime;
        [RangeWithStep(0.1f, 1, 0.1f)]
        public float PickFailTaskTime = 0.2f;
        public bool PickPositionEffect;
        public Vector2 PickPosition = Vector2.zero;
        public AnimationCurve PickPositionCurve;
        public bool PickRotationEffect;
        public float PickAngle;
        public AnimationCurve PickRotationCurve;
        public bool PickScaleEffect;
        public Vector2 PickScale = Vector2.zero;
        public AnimationCurve PickScaleCurve;

        /// <summary>
        /// Key for the tap selection in moveTasks, which holds it alongside drags keyed by pointer
        /// id.
        /// </summary>
        private const int clickId = 100;
        /// <summary>
        /// Set once in Awake, so a later change to the setting or the range takes effect only on
        /// the next Awake.
        /// </summary>
        private float DeselectTime;
        /// <summary>
        /// Seconds the current tap selection has been held; Update resets it whenever there is no
        /// selection.
        /// </summary>
        private float selectionTimer;
        /// <summary>
        /// One touch task per key; AddTask uses Dictionary.Add, so a second task under the same key
        /// would throw.
        /// </summary>
        private Dictionary<int, CardTaskTouch> moveTasks = new Dictionary<int, CardTaskTouch>();
        /// <summary>
        /// Filled by FindPossibleMoves with decks that accept the given hand.
        /// </summary>
        private List<Deck> possibleTargets = new List<Deck>();
        /// <summary>
        /// Set in Awake and cleared in OnDestroy.
        /// </summary>
        public static SolitaireControl Instance { get; private set; }
        public bool TouchTaskSpeedUsed { get { return touchTaskSpeedUsed; } }
        public float TouchTaskSpeed { get { return touchSpeed; } }
        public float TouchTaskTime { get { return touchTaskTime; } }
        public float TouchScaleDistance { get { return touchScaleDistance; } }
        public float TouchFollowMaxDistance { get { return touchFollowMaxDistance; } }
        public float TouchPositionRate { get { return touchPositionRate; } }
        public float TouchRotationRate { get { return touchRotationRate; } }
        public AnimationCurve TouchMoveCurve { get { return touchMoveCurve; } }

        void OnDestroy()
        {
            Instance = null;
        }

        /// <summary>
        /// Registers this object as the input handler for cards, decks and tableaus, releasing the
        /// ones already registered first. It also reads the settings that shape deselection and
        /// drag rotation.
        /// </summary>
        void Awake()
        {
            Instance = this;
            Card.ReleaseInputHandlers();
            Card.AddInputHandler(this);

            Deck.ReleaseInputHandlers();
            Deck.AddInputHandler(this);

            Tableau.ReleaseInputHandlers();
            Tableau.AddInputHandler(this);

            // Example: a 2 to 8 range with a setting of 0.5 gives a 5 second timeout; Mathf.Lerp
            // clamps the setting to 0..1, so the result stays inside the range.
            DeselectTime = Mathf.Lerp(DeselectMinTime, DeselectMaxTime, GameControlSettings.DeselectTime);
            // Copied into a static field, so it applies to every CardTaskTouch.
            CardTaskTouch.DragRotation = GameControlSettings.DragRotation;
        }

        void Start()
        {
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
                moveTasks.Remove(key);
        }

        /// <summary>
        /// Throws on a duplicate key; DragBegan checks HasTask first, and Click adds only in the
        /// branch where no selection exists.
        /// </summary>
        private void AddTask(int key, CardTaskTouch task)
        {
            moveTasks.Add(key, task);
        }

        /// <summary>
        /// Returns null for an unknown key instead of throwing.
        /// </summary>
        private CardTaskTouch GetTask(int key)
        {
            return HasTask(key) ? moveTasks[key] : null;
        }

        /// <summary>
        /// Works on a copy because RestoreCards(int) removes entries from moveTasks, and removing
        /// from a Dictionary while enumerating it throws.
        /// </summary>
        public void RestoreCards()
        {
            if (moveTasks.Count > 0)
            {
                Dictionary<int, CardTaskTouch> mt = new Dictionary<int, CardTaskTouch>(moveTasks);
                foreach (KeyValuePair<int, CardTaskTouch> item in mt)
                {
                    RestoreCards(item.Key);
                }
            }
        }

        /// <summary>
        /// Puts the cards of one touch task back and forgets the task; the auto-play restore call
        /// runs even when no task exists for the id.
        /// </summary>
        public void RestoreCards(int touchId)
        {
            AutoPlayControl.Instance.RestoreCards();
            if (HasTask(touchId))
            {
                CardTaskTouch task = GetTask(touchId);
                if (task != null)
                {
                    task.Restore();
                    DelTask(touchId);
                }
            }
        }

        /// <summary>
        /// Pairs a deck with its squared distance from a point, for sorting in
        /// GetDecksSortedByDistance.
        /// </summary>
        public class DeckDistance
        {
            public Deck deck;
            public float distance;
        }

        /// <summary>
        /// Puts back every held or selected card.
        /// </summary>
        public void PauseGame()
        {
            RestoreCards();
        }

        /// <summary>
        /// True only when the game manager accepts touches and the dealer is idle.
        /// </summary>
        public bool IsInputAllowed()
        {
            return GameManager.Instance.AcceptTouches() && Dealer.IsBusy == false;
        }

        #region NotSureIfNeeded
        /// <summary>
        /// Forwards to the Click overloads with no event data; neither Click overload reads it.
        /// </summary>
        public void TouchDeck(Deck deck)
        {
            Click(deck);
        }

        public void TouchCard(Card card)
        {
            Click(card);
        }
        #endregion NotSureIfNeeded

        /// <summary>
        /// Swaps Left and Right when left-handed play is set; any other direction comes back
        /// unchanged.
        /// </summary>
        private CardTurnDirection TurnDirection(CardTurnDirection direction)
        {
            switch (direction)
            {
                case CardTurnDirection.Left:
                    if (GameControlSettings.LeftHand)
                        direction = CardTurnDirection.Right;
                    break;
                case CardTurnDirection.Right:
                    if (GameControlSettings.LeftHand)
                        direction = CardTurnDirection.Left;
                    break;
                default:
                    break;
            }
            return direction;
        }

        /// <summary>
        /// Runs when a deck is tapped with nothing selected: if the deck's IPackRules allow it, the
        /// turn source is turned onto this deck with animation and undo. A locked or null deck does
        /// nothing. Other failing checks, including a rule that turns zero cards, raise the
        /// deck-failed event.
        /// </summary>
        void CheckEmptyDeck(Deck deck)
        {
            if (deck != null && !deck.Locked)
            {
                IPackRules pack = deck.GetComponent<IPackRules>();
                if (pack != null && pack.CanBeTurned())
                {
                    Deck fromDeck = pack.TurnSource();
                    if (fromDeck != null && !fromDeck.Locked)
                    {
                        int cardsInTurn = pack.HowManyCardsTurned();
                        if (cardsInTurn != 0)
                        {
                            pack.Turn(1);

                            TurnDeck(fromDeck, deck, TurnDirection(DeckTurnDirection), false);

                            // The user entry is added before the pack entry. The pack entry stores
                            // DeckTurnDirection before the left-hand mirroring applied to the
                            // animation.
                            GameStateManager.Instance.AddUndo(new UndoUserEntry());
                            GameStateManager.Instance.AddUndo(new UndoPackEntry { sourceDeckId = DeckManager.GetDeckId(fromDeck), targetDeckId = DeckManager.GetDeckId(deck), turnDir = DeckTurnDirection });
                        }
                        else
                            DeckTurnFailed(deck);
                    }
                    else
                        DeckTurnFailed(deck);
                }
                else
                    DeckTurnFailed(deck);
            }
        }

        /// <summary>
        /// Animates every card of sourceDeck onto targetDeck, flipping each one while it moves, and
        /// raises began and ended events around the pack turn. Event calls on the individual tasks
        /// are turned off.
        /// </summary>
        public void TurnDeck(Deck sourceDeck, Deck targetDeck, CardTurnDirection direction, bool IsUndo)
        {
            CardGameSetup.CallDeckTurnBegan(sourceDeck, targetDeck, null, IsUndo);

            WaitTask();
            CardTaskMove moveTask = null;

            for (int i = 0; i < sourceDeck.Count; i++)
            {
                Card card = sourceDeck.FromTop(i);
                card.ShadowDraw = false;
                
                // Delays grow with the index from the top: with 0.01 s, three cards start at 0,
                // 0.01 and 0.02 s. The shadow is hidden during the move and turned back on by the
                // completion callback.
                moveTask = new CardTaskMove(i * DeckTurnWaitTime, DeckTurnTaskTime, (Task t) => card.ShadowDraw = true);
                moveTask.CallEvents = false;
                moveTask.MoveCurve = DeckMoveCurve;
                moveTask.ScaleCurve = DeckScaleCurve;
                moveTask.Setup(card, sourceDeck, targetDeck);
                TaskManager.Instance.AddTask(moveTask);

                // Uses the move's own wait and task times, so each flip runs exactly alongside its
                // move.
                CardTaskTurn ttask = new CardTaskTurn(moveTask.WaitTime, moveTask.TaskTime);
                ttask.CallEvents = false;
                ttask.TargetDeck = targetDeck;
                ttask.ScaleCurve = DeckScaleCurve;
                ttask.TurnCurve = DeckTurnCurve;
                ttask.Setup(card, direction, true);
                TaskManager.Instance.AddTask(ttask);
            }

            // Wraps only the last move task created, which has the longest delay, so the ended
            // event waits for the final card.
            TaskManager.Instance.AddTask(new GroupTask(new Task[] { moveTask }, (Task t) => CardGameSetup.CallDeckTurnEnded(sourceDeck, targetDeck, null, IsUndo)));
        }

        /// <summary>
        /// Adds a rotation by PickAngle and a position offset by PickPosition that run alongside a
        /// card's move, using the move's wait and task times. Nothing happens for a selected card
        /// or one outside a deck.
        /// </summary>
        public void CardThrowEffect(Card card, float waitTime, float taskTime)
        {
            if (!card.Selected)
            {
                Deck deck = card.CurrDeck;
                if (deck != null)
                {
                    CardTaskRotation rtask = new CardTaskRotation(waitTime, taskTime);
                    rtask.Setup(card, PickAngle, PickRotationCurve);
                    TaskManager.Instance.AddTask(rtask);

                    CardTaskPosition ttask = new CardTaskPosition(waitTime, taskTime);
                    ttask.Setup(card, PickPosition, PickPositionCurve);
                    TaskManager.Instance.AddTask(ttask);
                }
            }
        }

        /// <summary>
        /// Plays the "can't pick this card" feedback only for an unselected card whose deck has
        /// LaunchCardPickFailed set. It raises the event first and then queues each effect whose
        /// flag is on; with all flags off only the event fires.
        /// </summary>
        public void CardPickFail(Card card)
        {
            if (!card.Selected)
            {
                Deck deck = card.CurrDeck;
                if (deck != null && deck.LaunchCardPickFailed)
                {
                    CardGameSetup.CallCardPickFailed(deck, card);
                    if (PickRotationEffect)
                    {
                        CardTaskRotation rtask = new CardTaskRotation(PickFailWaitTime, PickFailTaskTime);
                        rtask.Setup(card, PickAngle, PickRotationCurve);
                        TaskManager.Instance.AddTask(rtask);
                    }

                    if (PickScaleEffect)
                    {
                        CardTaskScale rtask = new CardTaskScale(PickFailWaitTime, PickFailTaskTime);
                        rtask.Setup(card, PickScale, PickScaleCurve);
                        TaskManager.Instance.AddTask(rtask);
                    }

                    if (PickPositionEffect)
                    {
                        CardTaskPosition ttask = new CardTaskPosition(PickFailWaitTime, PickFailTaskTime);
                        ttask.Setup(card, PickPosition, PickPositionCurve);
                        TaskManager.Instance.AddTask(ttask);
                    }
                }
            }
        }

        /// <summary>
        /// Only raises the event; no animation is queued.
        /// </summary>
        private void DeckTurnFailed(Deck deck)
        {
            CardGameSetup.CallDeckFailed(deck);
        }

        /// <summary>
        /// Queues a wait task that also records undo, ahead of the move and turn tasks queued after
        /// it.
        /// </summary>
        public void WaitTask()
        {
            CardTaskWait taskDelay = new CardTaskWait();
            taskDelay.AddUndo();

            TaskManager.Instance.AddTask(taskDelay);
        }

        /// <summary>
        /// Flips a card in place after a wait task. The flip is marked blocking and recorded for
        /// undo.
        /// </summary>
        public void TurnCard(Card card)
        {
            WaitTask();
            CardTaskTurn task = new CardTaskTurn(CardTurnWaitTime, CardTurnTaskTime);
            task.Setup(card, TurnDirection(this.CardTurnDirection), true);
            task.ScaleCurve = CardScaleCurve;
            task.TurnCurve = CardTurnCurve;
            task.Blocking = true;
            task.AddUndo(false);
            TaskManager.Instance.AddTask(task);
        }

        /// <summary>
        /// Animates one card from sourceDeck to targetDeck, optionally adding the throw effect and
        /// a flip toward targetDeck, and records undo for each queued task.
        /// </summary>
        public void MoveCard(Deck sourceDeck, Deck targetDeck, Card card, CardTurnDirection direction)
        {
            WaitTask();

            // Example: with throwing on, a 0.25 s move lasts 0.375 s, and the throw effect below
            // takes its length from move.TaskTime to match.
            float throwTimes = GameControlSettings.AnimateCardThrow && ThrowCard ? 1.5f : 1.0f;

            CardTaskMove move = new CardTaskMove(CardMoveWaitTime, CardMoveTaskTime * throwTimes);
            move.MoveCurve = CardMoveCurve;
            move.ScaleCurve = CardScaleCurve;
            move.Setup(card, sourceDeck, targetDeck);
            move.AddUndo(false);
            TaskManager.Instance.AddTask(move);

            if (GameControlSettings.AnimateCardThrow && ThrowCard)
                CardThrowEffect(card, CardMoveWaitTime, move.TaskTime);

            // None means the card keeps its face; otherwise the flip uses the same timing as the
            // move.
            if (direction != CardTurnDirection.None)
            {
                CardTaskTurn turn = new CardTaskTurn(move.WaitTime, move.TaskTime);
                turn.TargetDeck = targetDeck;
                turn.ScaleCurve = CardScaleCurve;
                turn.TurnCurve = CardTurnCurve;
                turn.Setup(card, direction, true);
                turn.AddUndo(false);
                TaskManager.Instance.AddTask(turn);
            }
        }

        /// <summary>
        /// Starts a drag that follows the pointer and stores it under the pointer id, so Drag, Drop
        /// and DragEnded can find it. Nothing happens if the deck, card or picked array is null.
        /// </summary>
        public void DragTouch(Deck sourceDeck, Card card, Card[] picked, PointerEventData eventData)
        {
            if (sourceDeck != null && card != null && picked != null)
            {
                CardTaskTouch touchTask = new CardTaskTouch();
                touchTask.Setup(sourceDeck, picked);
                touchTask.TouchPosition = GameManager.InputToWorldPosition(eventData.position);
                // Offset from the pointer to the grabbed card, so the card keeps its place under
                // the finger instead of jumping to it.
                touchTask.TouchOffset = card.WorldPosition - touchTask.TouchPosition;
                touchTask.TouchFollow = true;
                AddTask(eventData.pointerId, touchTask);
                TaskManager.Instance.AddTask(touchTask);
            }
        }

        /// <summary>
        /// Fills picked through the deck's own rule and returns its answer. A locked deck or an
        /// already selected card returns false and leaves picked empty.
        /// </summary>
        bool CanTakeCards(Deck deck, Card card, List<Card> picked)
        {
            if (deck != null && !deck.Locked && !card.Selected)
                return deck.CanBeTakeCards(card, picked);
            return false;
        }

        /// <summary>
        /// Placement is refused for a missing deck, a locked target, dropping back onto the source,
        /// and failure of either deck rule, checked in that order.
        /// </summary>
        bool CanPlaceCards(Deck sourceDeck, Deck targetDeck, Card[] cards)
        {

            if (targetDeck != null && sourceDeck != null && !targetDeck.Locked)
            {
                if (sourceDeck == targetDeck)
                    return false;

                if (!targetDeck.CanBePlaceCards(cards))
                    return false;

                if (!targetDeck.CanBePlacedOnTarget(sourceDeck, cards))
                    return false;

                return true;
            }
            return false;
        }

        #region ICardInputHandler
        /// <summary>
        /// Starts a drag only in the Play state and only if this pointer holds no task yet. A pick
        /// the deck rejects plays the pick-fail feedback instead.
        /// </summary>
        public void DragBegan(Card card, PointerEventData eventData)
        {
            if (CardGameSetup.Setup.GameState == GameState.Play && !HasTask(eventData.pointerId))
            {
                Deck sourceDeck = card.CurrDeck;
                if (sourceDeck != null && sourceDeck.CanBeDragged)
                {
                    AutoPlayControl.Instance.TouchedCard(card);
                    List<Card> picked = new List<Card>();
                    if (CanTakeCards(sourceDeck, card, picked))
                        DragTouch(sourceDeck, card, picked.ToArray(), eventData);
                    else
                        CardPickFail(card);
                }
            }
        }

        /// <summary>
        /// Removes the pointer's task. If no drop has set a target, the cards are put back first.
        /// </summary>
        public void DragEnded(Card card, PointerEventData eventData)
        {
            if (HasTask(eventData.pointerId))
            {
                CardTaskTouch touchTask = GetTask(eventData.pointerId);
                if (touchTask != null)
                {
                    if (touchTask.TargetDeck == null)
                        touchTask.Restore();
                }
                DelTask(eventData.pointerId);
            }
        }

        /// <summary>
        /// Moves the drag target to the new pointer position; the touch task does the following.
        /// </summary>
        public void Drag(Card card, PointerEventData eventData)
        {
            if (HasTask(eventData.pointerId))
            {
                CardTaskTouch touchTask = GetTask(eventData.pointerId);
                if (touchTask != null)
                    touchTask.TouchPosition = GameManager.InputToWorldPosition(eventData.position);
            }
        }

        /// <summary>
        /// Hands the tap to the deck unless it is locked, and returns the deck's result.
        /// </summary>
        public bool DealMore(Deck deck, PointerEventData eventData)
        {
            if (!deck.Locked)
                return deck.OnClick();
            return false;
        }

        /// <summary>
        /// Handles a tap on a card: deals while waiting for a deal, and during play either places
        /// the current selection on the card's deck or picks cards to start a new selection.
        /// </summary>
        public void Click(Card card, PointerEventData eventData = null)
        {
            // Tapping the dealer's unlocked deck deals. The auto-play deal call runs whichever
            // card was tapped.
            if (CardGameSetup.Setup.GameState == GameState.WaitDeal)
            {
                AutoPlayControl.Instance.DealCards();
                if (card != null && card.CurrDeck != null && card.CurrDeck == Dealer.Instance.deck)
                {
                    if (Dealer.Instance.deck.Locked == false)
                        Dealer.Instance.DealCards();
                }
            }

            if (CardGameSetup.Setup.GameState == GameState.Play)
            {
                // A selection exists, so this tap names a target deck: success sets the target,
                // records undo, ends the selection and counts one move.
                if (HasTask(clickId))
                {
                    AutoPlayControl.Instance.TouchedCard(card);
                    CardTaskTouch drag = GetTask(clickId);
                    if (drag != null)
                    {
                        if (CanPlaceCards(drag.SourceDeck, card.CurrDeck, drag.Cards))
                        {
                            drag.SetTarget(card.CurrDeck);
                            drag.AddUndo(true);

                            DelTask(clickId);
                            GameStateManager.Instance.MoveCount += 1;
                            AutoPlayControl.Instance.MoveEnd();
                        }
                        else
                        {
                            // The event gets the first selected card; the selection is then put
                            // back and forgotten.
                            CardGameSetup.CallCardMoveFailed(drag.Cards[0], card.CurrDeck);
                            RestoreCards(clickId);
                        }
                    }
                }
                else
                {
                    // No selection: the tapped card's deck must allow clicks. A rejected pick
                    // plays the pick-fail feedback.
                    Deck sourceDeck = card.CurrDeck;
                    if (sourceDeck != null && sourceDeck.CanBeClicked)
                    {
                        AutoPlayControl.Instance.TouchedCard(card);
                        List<Card> picked = new List<Card>();
                        if (CanTakeCards(sourceDeck, card, picked))
                        {
                            // Decks with an AutoTarget send each picked card straight there, with
                            // a pause between cards. Each card counts as a move.
                            if (sourceDeck.AutoTarget != null)
                            {
                                // A single user entry comes before the moves of every picked card.
                                GameStateManager.Instance.AddUndo(new UndoUserEntry());
                                for (int i = 0; i < picked.Count; i++)
                                {
                                    MoveCard(sourceDeck, sourceDeck.AutoTarget, picked[i], TurnDirection(sourceDeck.AutoDirection));
                                    if (i + 1 < picked.Count)
                                    {
                                        // Queued only between cards, so three cards get two
                                        // pauses.
                                        CardTaskBlock blockTask = new CardTaskBlock(0, CardMoveNextWaitTime);
                                        blockTask.AddUndo();
                                        TaskManager.Instance.AddTask(blockTask);
                                    }
                                    GameStateManager.Instance.MoveCount += 1;
                                    AutoPlayControl.Instance.MoveEnd();
                                }
                            }
                            else
                            {
                                // A selection does not follow the pointer; it waits in moveTasks
                                // under clickId until a second tap, a restore or the Update
                                // timeout.
                                if (picked.Count > 0)
                                {
                                    CardTaskTouch touchTask = new CardTaskTouch();
                                    touchTask.Setup(sourceDeck, picked.ToArray());
                                    touchTask.TouchFollow = false;
                                    AddTask(clickId, touchTask);
                                    TaskManager.Instance.AddTask(touchTask);
                                }
                            }
                        }
                        else
                            CardPickFail(card);
                    }
                }
            }
        }

        /// <summary>
        /// Drops a dragged selection onto the card's deck. On success the target is set and undo
        /// recorded, but the task stays in moveTasks until DragEnded removes it. On failure only
        /// the event fires; DragEnded later puts the cards back because no target was set.
        /// </summary>
        public void Drop(Card card, PointerEventData eventData)
        {
            if (HasTask(eventData.pointerId))
            {
                CardTaskTouch drag = GetTask(eventData.pointerId);
                if (drag != null)
                {
                    if (CanPlaceCards(drag.SourceDeck, card.CurrDeck, drag.Cards))
                    {
                        AutoPlayControl.Instance.TouchedCard(card);
                        drag.SetTarget(card.CurrDeck);
                        drag.AddUndo(true);

                        GameStateManager.Instance.MoveCount++;
                        AutoPlayControl.Instance.MoveEnd();
                    }
                    else
                        CardGameSetup.CallCardMoveFailed(drag.Cards[0], card.CurrDeck);
                }
            }
        }
        #endregion ICardInputHandler

        #region DeckInputHandler
        /// <summary>
        /// A drop on the background looks for a nearby deck that accepts the cards and drops there.
        /// Otherwise, or when the nearest match is the source deck, the cards go back.
        /// </summary>
        void IBaseInputHandler.Drop(object sender, PointerEventData eventData)
        {
            if (CardGameSetup.Setup.GameState == GameState.Play)
            {
                if (HasTask(eventData.pointerId))
                {
                    CardTaskTouch touchTask = GetTask(eventData.pointerId);
                    Deck deck = FindClosestDeck(touchTask, eventData);
                    if (deck != null && deck != touchTask.SourceDeck)
                        Drop(deck, eventData);
                    else
                        RestoreCards(eventData.pointerId);
                }
            }
        }

        void IBaseInputHandler.DragEnded(object sender, PointerEventData eventData)
        {
        }

        void IBaseInputHandler.DragBegan(object sender, PointerEventData eventData)
        {
        }
        
        /// <summary>
        /// Same search as a background drop, but for the tap selection under clickId.
        /// </summary>
        void IBaseInputHandler.Click(object sender, PointerEventData eventData)
        {
            if (CardGameSetup.Setup.GameState == GameState.Play)
            {
                if (HasTask(clickId))
                {
                    CardTaskTouch touchTask = GetTask(clickId);
                    Deck deck = FindClosestDeck(touchTask, eventData);
                    if (deck != null && deck != touchTask.SourceDeck)
                        Click(deck, eventData);
                    else
                        RestoreCards(clickId);
                }
            }
        }

        void IBaseInputHandler.Drag(object sender, PointerEventData data)
        {
        }

        public void DragEnded(Deck deck, PointerEventData eventData)
        {
        }
        #endregion DeckInputHandler

        #region DeckInputHandler
        /// <summary>
        /// Ignored during dealing. With a selection it tries to place the selection on this deck,
        /// and on failure raises the event and puts the selection back. With no selection the tap
        /// is treated as a request to turn the pack onto this deck.
        /// </summary>
        public void Click(Deck deck, PointerEventData eventData = null)
        {
            if (CardGameSetup.Setup.GameState == GameState.Deal)
                return;

            AutoPlayControl.Instance.TouchedDeck(deck);
            if (HasTask(clickId))
            {
                CardTaskTouch drag = GetTask(clickId);
                if (CanPlaceCards(drag.SourceDeck, deck, drag.Cards))
                {
                    drag.SetTarget(deck);
                    drag.AddUndo(true);

                    DelTask(clickId);
                    GameStateManager.Instance.MoveCount++;
                    AutoPlayControl.Instance.MoveEnd();
                }
                else
                {
                    CardGameSetup.CallCardMoveFailed(drag.Cards[0], deck);
                    RestoreCards(clickId);
                }
            }
            else
                CheckEmptyDeck(deck);
        }

        public void DragBegan(Deck deck, PointerEventData eventData)
        {
        }

        public void Drag(Deck deck, PointerEventData data)
        {
        }

        /// <summary>
        /// Like the card Drop: on success the task stays in moveTasks until DragEnded removes it,
        /// and on failure only the event fires.
        /// </summary>
        public void Drop(Deck deck, PointerEventData eventData)
        {
            AutoPlayControl.Instance.TouchedDeck(deck);
            if (HasTask(eventData.pointerId))
            {
                CardTaskTouch drag = GetTask(eventData.pointerId);
                if (CanPlaceCards(drag.SourceDeck, deck, drag.Cards))
                {
                    drag.SetTarget(deck);
                    drag.AddUndo(true);
                    GameStateManager.Instance.MoveCount++;
                    AutoPlayControl.Instance.MoveEnd();
                }
                else
                    CardGameSetup.CallCardMoveFailed(drag.Cards[0], deck);
            }
        }
        #endregion DeckInputHandler

        /// <summary>
        /// Rebuilds possibleTargets with every deck other than the hand's own that accepts the
        /// hand. Only the first card's deck is checked for a lock; a null or empty hand leaves the
        /// list empty.
        /// </summary>
        public void FindPossibleMoves(Card[] hand)
        {
            possibleTargets.Clear();
            if (hand != null && hand.Length > 0 && hand[0].CurrDeck.Locked == false)
            {
                Deck[] decks = DeckManager.GetDecks();
                for (int i = 0; i < decks.Length; ++i)
                {
                    if (decks[i] != hand[0].CurrDeck && decks[i].CanBePlaceCards(hand))
                        possibleTargets.Add(decks[i]);
                }
            }
        }

        /// <summary>
        /// Returns the deck whose closest point is nearest the pointer, ignoring placement rules
        /// and range, or null when there are no decks. Squared distances give the same order as
        /// real ones without a square root.
        /// </summary>
        public Deck FindClosestDeckB(PointerEventData eventData)
        {
            Vector2 position = GameManager.InputToWorldPosition(eventData.position);
            float distance = float.MaxValue;
            Deck mdeck = null;

            Deck[] decks = DeckManager.GetDecks();
            for (int i = 0; i < decks.Length; ++i)
            {
                Deck deck = decks[i];
                Vector2 p = deck.ClosestPoint(position);
                float dist = (p - position).sqrMagnitude;
                if (dist < distance)
                {
                    distance = dist;
                    mdeck = deck;
                }
            }
            return mdeck;
        }

        /// <summary>
        /// Ascending comparator for List.Sort.
        /// </summary>
        int SortByDistance(DeckDistance a, DeckDistance b)
        {
            if (a.distance < b.distance)
                return -1;
            else if (a.distance > b.distance)
                return +1;
            return 0;
        }

        /// <summary>
        /// Walks decks from nearest to farthest and returns the first one inside the radius that
        /// accepts the touch task's cards, or null.
        /// </summary>
        public Deck FindClosestDeck(CardTaskTouch touchTask, PointerEventData eventData)
        {
            if (SearchCorrectDeck && SearchDeckCount > 0)
            {
                // Squared once so it can be compared with the squared distances; a radius of 2
                // becomes 4.
                float distance = SearchDeckDistance * SearchDeckDistance;
                Vector2 position = GameManager.InputToWorldPosition(eventData.position);
                DeckDistance[] dists = GetDecksSortedByDistance(position);
                for (int i = 0; i < dists.Length; ++i)
                {
                    if (dists[i].distance < distance)
                    {
                        Deck target = dists[i].deck;
                        if (CanPlaceCards(touchTask.SourceDeck, target, touchTask.Cards))
                        {
                            return dists[i].deck;
                        }
                        // With SearchDeckCount 3, a rejected deck at index 3 ends the search;
                        // since the list is sorted, decks beyond the radius never pass the check
                        // above.
                        if (i == SearchDeckCount)
                            break;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Distances are squared and measured to each deck's closest point. List.Sort is not
        /// stable, so decks at equal distance may come back in any order.
        /// </summary>
        public DeckDistance[] GetDecksSortedByDistance(Vector2 p)
        {
            List<DeckDistance> deckDistance = new List<DeckDistance>();
            Deck[] decks = DeckManager.GetDecks();
            for (int i = 0; i < decks.Length; ++i)
            {
                Deck deck = decks[i];
                Vector2 d = deck.ClosestPoint(p) - p;
                deckDistance.Add(new DeckDistance() { deck = deck, distance = d.SqrMagnitude() });
            }

            deckDistance.Sort(SortByDistance);

            return deckDistance.ToArray();
        }

        /// <summary>
        /// Counts time only while a tap selection exists and puts the selection back once it
        /// exceeds DeselectTime. Any frame without a selection resets the timer.
        /// </summary>
        private void Update()
        {
            if (AnyTask() && HasTask(clickId))
            {
                selectionTimer += Time.deltaTime;
                if (selectionTimer > DeselectTime)
                {
                    RestoreCards(clickId);
                    selectionTimer = 0;
                }
            }
            else
                selectionTimer = 0;
        }

        /// <summary>
        /// Puts held cards back when the app is paused, not when it resumes.
        /// </summary>
        void OnApplicationPause(bool pause)
        {
            if (pause) PauseGame();
        }
    }

    /// <summary>
    /// Plain serialized records nested inside the StatisticsData asset: games hold stat tables, and
    /// each stat has a name, a type and a data id.
    /// </summary>
    [Serializable]
    public class StatValue
    {
        public string name;
        public StatsType type;
        public string dataId;
    }

    [Serializable]
    public class GameStats
    {
        public string title;
        public int gameId;
        public StatValue[] statistics;
    }

    [Serializable]
    public class GameInfo
    {
        public string Name;
        public GameStats[] game_stats;
    }

    /// <summary>
    /// Asset holding those records, created from the "Card Game Engine" asset menu.
    /// </summary>
    [Serializable]
    [CreateAssetMenu(menuName = "Card Game Engine/Create Statistics Data", fileName = "Statistics_")]
    public class StatisticsData : ScriptableObject
    {
        public GameInfo[] data;
    }
}
