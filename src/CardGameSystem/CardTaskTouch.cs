/*
 * Moves a set of dragged cards within or between decks, frame by frame, on top of TimerTask. The
 * cards are either passed directly to Setup(deck, cards) or given as a card id that TaskBegan
 * resolves into that card plus the cards above it. While the player drags, the task runs untimed
 * in FollowTouch mode, with each card chained to the card before it. SetTarget switches to
 * FollowTimer, which moves the lead card along a timed curve to its slot. After the timer, any
 * cards still moving ease in under FollowTarget. The decks stay lock-counted until TaskEnded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CardGameSystem
{
    public class CardTaskTouch : TimerTask
    {
        /// <summary>
        /// When true, trailing cards tilt toward the card ahead of them; when false their target
        /// angle is 0. It is static, so it applies to every touch task.
        /// </summary>
        public static bool DragRotation = true;

        /// <summary>
        /// TaskUpdate chooses the mode from this value. A new task starts in FollowTouch because
        /// that is the enum's first value and so the field's default.
        /// </summary>
        protected enum TouchState { FollowTouch, FollowTimer, FollowTarget }

        public static event CardTaskBegan Began;
        public static event CardTaskEnded Ended;

        public Deck SourceDeck { get { return sourceDeck; } }
        public Deck TargetDeck { get { return targetDeck; } }
        /// <summary>
        /// Builds a new array on each access.
        /// </summary>
        public Card[] Cards { get { return CardList.ToArray(); } }

        /// <summary>
        /// TempList holds the cards still moving and shrinks as each one finishes. CardList keeps
        /// the full set in its original order and supplies event indices and the undo card.
        /// </summary>
        private List<Card> TempList = new List<Card>();
        private List<Card> CardList = new List<Card>();
        private TouchState TaskType;
        private Deck sourceDeck;
        private Deck targetDeck;
        /// <summary>
        /// -1 means the cards were passed directly. Any other value makes TaskBegan look the card
        /// up in sourceDeck.
        /// </summary>
        private int cardId = -1;

        /// <summary>
        /// When false, FollowTouch leaves the lead card where it is. Trailing cards are still
        /// clamped to the link distance but are neither eased nor rotated.
        /// </summary>
        public bool TouchFollow = false;
        /// <summary>
        /// Applies only when resolving by id: take that single card instead of the card and every
        /// card above it.
        /// </summary>
        public bool OnlyOneCard = false;
        public Vector2 TouchPosition = Vector2.zero;
        /// <summary>
        /// Added to the lead card's position, then reduced by 10% each FollowTouch frame, e.g.
        /// (20,0) becomes (18,0), then (16.2,0).
        /// </summary>
        public Vector2 TouchOffset = Vector2.zero;

        /// <summary>
        /// The lead card's pose when the timed move started, used as the fixed start point for the
        /// FollowTimer lerp.
        /// </summary>
        private Vector2 sourcePosition = Vector2.zero;
        private float sourceRotation = 0f;
        /// <summary>
        /// The lead card's distance on the previous FollowTarget frame. float.MaxValue means there
        /// was no previous frame.
        /// </summary>
        private float targetDistance = float.MaxValue;

        /// <summary>
        /// Wait time 0 lets TaskBegan run on the first update. With the timer off, FollowTouch
        /// updates continue until SetTarget enables it.
        /// </summary>
        public CardTaskTouch(Action<Task> taskEndedCallback = null) :
            base(0, 0, taskEndedCallback)
        {
            TimerEnabled = false; 
        }

        /// <summary>
        /// Only stores the values; no deck is locked until TaskBegan passes them on to the other
        /// overloads.
        /// </summary>
        public void Setup(Deck sourceDeck, Deck targetDeck, int cardId)
        {
            this.sourceDeck = sourceDeck;
            this.targetDeck = targetDeck;
            this.cardId = cardId;
        }

        /// <summary>
        /// Locks the deck. The matching DecLockCount is in TaskEnded.
        /// </summary>
        public void Setup(Deck deck, Card[] cards)
        {
            sourceDeck = deck;
            sourceDeck.IncLockCount();
            TempList.AddRange(cards);
            CardList.AddRange(cards);
        }

        /// <summary>
        /// Raises the work count and the target deck's lock count, which TaskEnded lowers again. It
        /// then works out the timing and switches to timed movement.
        /// </summary>
        public void SetTarget(Deck deck)
        {
            TaskManager.IncWork();
            targetDeck = deck;
            targetDeck.IncLockCount();
            CalculateTarget();
            TaskType = TouchState.FollowTimer;
        }

        /// <summary>
        /// Cards are marked selected because the per-frame transforms move only selected cards, and
        /// they must keep doing so after the card changes deck.
        /// </summary>
        private void InsertCards()
        {
            foreach (Card card in CardList)
            {
                card.Selected = true;
                sourceDeck.RemoveCard(card);
                targetDeck.InsertCard(card);
            }
        }

        /// <summary>
        /// TempList[0] is the lead card and drives the timing. With an empty list nothing changes
        /// and the timer stays off.
        /// </summary>
        private void CalculateTarget()
        {
            if (TempList.Count > 0)
            {
                Card card = TempList[0];
                sourcePosition = card.WorldPosition;
                sourceRotation = card.WorldRotation;
                TimerEnabled = true;
                // Resets the count because TaskTimer kept growing during the untimed FollowTouch
                // frames.
                TaskTimer = 0f;
                // Insertion must come before card.TargetPosition is read, since the target deck
                // lays out the slots only after the cards are in it. When source equals target,
                // the cards keep their current slots.
                if (sourceDeck != targetDeck) { InsertCards(); targetDeck.CalculateTargetTransform(); }
                Vector2 targetPosition = card.TargetPosition;
                Vector2 temp = targetPosition - sourcePosition;
                // e.g. a distance of 300 units at a TouchTaskSpeed of 1500 gives a TaskTime of 0.2
                // s.
                if (GameControl.TouchTaskSpeedUsed)
                    TaskTime = temp.magnitude / GameControl.TouchTaskSpeed;
                else
                    TaskTime = GameControl.TouchTaskTime;
            }
        }

        /// <summary>
        /// Sends the cards back along the same timed path. Because source equals target, no card
        /// changes deck.
        /// </summary>
        public void Restore()
        {
            SetTarget(sourceDeck);
        }

        /// <summary>
        /// In the id case, this resolves the cards and starts the timed move at once. Every card
        /// then records its start pose, loses touch input and draws 200 sorting steps higher.
        /// </summary>
        protected override void TaskBegan()
        {
            if (cardId != -1)
            {
                Card card = sourceDeck.GetCard(cardId);
                Setup(sourceDeck, 
                    OnlyOneCard ? new Card[]{ card } : sourceDeck.GetCardsFromTop(card));
                SetTarget(targetDeck);
            }
            for (int i = 0; i < CardList.Count; ++i)
            {
                var card = CardList[i];
                card.SourcePosition = card.WorldPosition;
                card.SourceRotation = card.WorldRotation;
                card.TouchEnabled = false;
                card.Selected = true;
                card.SortingOrder += 200;
                if (CallEvents)
                {
                    CardGameSetup.CallCardMoveBegan(card, i, sourceDeck, null, IsUndo);
                }
            }
            if (CallEvents && Began != null)
            {
                Began(sourceDeck, CardList.ToArray());
            }
        }

        /// <summary>
        /// Deselecting stops the per-frame transforms from moving the card. The event index comes
        /// from CardList, so it matches the index given at move-began.
        /// </summary>
        private void FinishCardTransform(Card card)
        {
            card.Selected = false;
            card.TouchEnabled = false;
            TempList.Remove(card);
            if (CallEvents)
            {
                CardGameSetup.CallCardMoveEnded(card, CardList.IndexOf(card), sourceDeck, targetDeck, IsUndo);
            }
        }

        /// <summary>
        /// The lead card's timed move is done, so that card is finished. If cards remain, timing is
        /// switched off and FollowTarget treats the new TempList[0] as the lead.
        /// </summary>
        protected override void TimerEnded()
        {
            FinishCardTransform(TempList[0]);
            if (TempList.Count == 0)
            {
                State = TaskState.Finish;
            }
            else
            {
                TimerEnabled = false;
                TaskType = TouchState.FollowTarget;
            }
        }

        private void FinishTargetTransform(Card card)
        {
            FinishCardTransform(card);
            if (TempList.Count == 0)
            {
                State = TaskState.Finish;
            }
        }

        private void FinishTargetTransform()
        {
            // Iterates over a copy because FinishTargetTransform removes cards from TempList.
            foreach (Card card in TempList.ToArray())
            {
                FinishTargetTransform(card);
            }
        }

        /// <summary>
        /// Releases the work count and each deck lock, re-enables touch on every card and raises
        /// Ended with the full card set.
        /// </summary>
        protected override void TaskEnded()
        {
            TaskManager.DecWork();
            for (int i = 0; i < CardList.Count; ++i)
            {
                var card = CardList[i];
                card.TouchEnabled = true;
            }
            if (targetDeck != null) targetDeck.DecLockCount();
            if (sourceDeck != null) sourceDeck.DecLockCount();
            if (CallEvents && Ended != null)
            {
                Ended(sourceDeck, targetDeck, CardList.ToArray());
            }
        }

        /// <summary>
        /// Returns the angle in degrees of the vector from t to p, plus 90. For example, p straight
        /// below t gives atan2(-1,0) = -90, so the result is 0.
        /// </summary>
        private float LookAt(Vector2 p, Vector2 t)
        {
            Vector2 v = p - t;
            float angle = Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg + 90;
            return angle;
        }

        /// <summary>
        /// Each selected card eases toward its slot by a fraction delta*rate per frame. Only the
        /// first card is tested for completion, so at most one card finishes per frame.
        /// </summary>
        private void TransformFollowTargetPosition(float delta)
        {
            Card card;
            Card finish = null;
            for (int i = 0; i < TempList.Count; ++i)
            {
                card = TempList[i];
                if (card.Selected)
                {
                    card.WorldPosition = 
                        Vector2.Lerp(card.WorldPosition, card.TargetPosition, delta * GameControl.TouchPositionRate);
                    card.WorldRotation =
                        Mathf.LerpAngle(card.WorldRotation, card.TargetRotation, delta * GameControl.TouchRotationRate);
                    float distance = (card.WorldPosition - card.TargetPosition).magnitude;
                    
                    if (i == 0)
                    {
                        // The card finishes when it is within 10 units or when it moves further
                        // away than last frame. For example, distances of 40, 18 and then 9 finish
                        // it at 9.
                        if (distance < 10f || distance > targetDistance)
                        {
                            targetDistance = float.MaxValue;
                            finish = card;
                        }
                        else
                            targetDistance = distance;
                    }
                    
                }
            }
            if (finish)
            {
                FinishTargetTransform(finish);
            }
        }

        /// <summary>
        /// The lead card jumps to the touch point plus the offset. Each later card is hung from a
        /// link point on the previous selected card, then eased and tilted. Cards that are not
        /// selected are skipped and never become prev.
        /// </summary>
        private void TransformFollowTouch(float delta)
        {
            Vector2 pos = Vector2.zero;
            float d = 0f;
            Card card, prev = null;
            for (int i = 0; i < TempList.Count; ++i)
            {
                card = TempList[i];
                if (card.Selected)
                {
                    if (prev != null)
                    {
                        pos = prev.TransformLocalToWorldPoint(CardGameSetup.Setup.TouchLinkAtPoint);
                        Vector2 v = card.WorldPosition - pos;
                        // Keeps the card within the maximum distance of the link point, e.g. an
                        // offset of (0,-80) with a maximum of 50 becomes (0,-50).
                        var dist = Vector2.ClampMagnitude(v, GameControl.TouchFollowMaxDistance);
                        card.WorldPosition = pos + dist;
                        d = CardTaskTouch.DragRotation ?
                            LookAt(card.WorldPosition, prev.WorldPosition + CardGameSetup.Setup.TouchLookAtPoint) : 0;
                    }
                    else
                    {
                        pos = TouchFollow ? TouchPosition + TouchOffset : card.WorldPosition;
                        d = 0f;
                    }
                    if (TouchFollow)
                    {
                        // The lead card is placed exactly at pos; the other cards are lerped
                        // toward it.
                        card.WorldPosition = prev != null ? Vector2.Lerp(card.WorldPosition, pos, delta * GameControl.TouchPositionRate) : pos;
                        card.WorldRotation = Mathf.LerpAngle(card.WorldRotation, d, delta * GameControl.TouchRotationRate);
                    }
                    prev = card;
                }
            }
            TouchOffset *= 0.9f;
        }

        /// <summary>
        /// Chains the trailing cards as FollowTouch does, but first eases each one toward its link
        /// point.
        /// </summary>
        private void TransformFollowTimer(float delta)
        {
            Vector2 pos = Vector2.zero;
            float d = 0f;
            Card card, prev = null;
            for (int i = 0; i < TempList.Count; ++i)
            {
                card = TempList[i];
                if (card.Selected)
                {
                    if (prev != null)
                    {
                        pos = prev.TransformLocalToWorldPoint(CardGameSetup.Setup.TouchLinkAtPoint);
                        card.WorldPosition = Vector2.Lerp(card.WorldPosition, pos, delta * GameControl.TouchPositionRate);
                        Vector2 v = card.WorldPosition - pos;
                        var dist = Vector2.ClampMagnitude(v, GameControl.TouchFollowMaxDistance);
                        card.WorldPosition = pos + dist;
                        d = CardTaskTouch.DragRotation ?
                            LookAt(card.WorldPosition, prev.WorldPosition + CardGameSetup.Setup.TouchLookAtPoint) : 0;
                        card.WorldRotation = Mathf.LerpAngle(card.WorldRotation, d, delta * GameControl.TouchRotationRate);
                    }
                    else
                    {
                        pos = card.TargetPosition;
                        d = 0f;
                        // Progress drives the lead card's pose, e.g. with a linear curve 0.5 puts
                        // it halfway from sourcePosition to the slot and halfway to rotation 0.
                        float t = GameControl.TouchMoveCurve.Evaluate(Progress);
                        card.WorldPosition = Vector2.Lerp(sourcePosition, pos, t);
                        card.WorldRotation = Mathf.LerpAngle(sourceRotation, d, t);
                    }
                    prev = card;
                }
            }
        }

        protected override void TaskUpdate(float delta)
        {
            if (State == TaskState.Running)
            {
                switch (TaskType)
                {
                    case TouchState.FollowTouch:
                        TransformFollowTouch(delta);
                        break;
                    case TouchState.FollowTimer:
                        TransformFollowTimer(delta);
                        break;
                    case TouchState.FollowTarget:
                        TransformFollowTargetPosition(delta);
                        break;
                }
            }
        }

        /// <summary>
        /// Records an entry only when the cards changed deck. Only CardList[0]'s id is stored, so
        /// the list must not be empty. With user set, an UndoUserEntry marker goes in first.
        /// </summary>
        public void AddUndo(bool user = false)
        {
            if (targetDeck != null && targetDeck != sourceDeck)
            {
                if (user)
                {
                    GameStateManager.Instance.AddUndo(new UndoUserEntry());
                }
                Card card = CardList[0];
                GameStateManager.Instance.AddUndo(new UndoDragEntry
                {
                    cardId = card.cardId,
                    sourceDeckId = DeckManager.GetDeckId(sourceDeck),
                    targetDeckId = DeckManager.GetDeckId(targetDeck)
                });
            }
        }
    }
}
