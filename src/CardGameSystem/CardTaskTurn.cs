/*
 * Animates a card turning between open and closed over a timed interval, on top of TimerTask.
 * Setup picks the angle range from the direction, locks the card's deck and raises the work count.
 * TaskBegan reads the card's current state and chooses the opposite one as the target. TaskUpdate
 * lerps Turn along TurnCurve, and TaskEnded commits the target state and releases the lock and the
 * work count. Setup must run before the first update.
 */
using System;
using UnityEngine;

namespace CardGameSystem
{
    public class CardTaskTurn : TimerTask
    {
        private Card sourceCard;
        private Deck sourceDeck;
        private Deck targetDeck;
        private float sourceAngle;
        private float targetAngle;
        private CardTurnState targetState;
        private CardTurnDirection turnDirection;
        /// <summary>
        /// When true, SelectScale is also animated from 0 to 1.
        /// </summary>
        private bool CalculateSelectScale;

        public Deck TargetDeck
        {
            get
            {
                return targetDeck;
            }
            set
            {
                targetDeck = value;
            }
        }

        /// <summary>
        /// A null curve falls back to plain linear Progress.
        /// </summary>
        public AnimationCurve TurnCurve;
        public AnimationCurve ScaleCurve;

        public CardTaskTurn(float waitTime, float taskTime, Action<Task> taskEndedCallback = null)
            : base(waitTime, taskTime, taskEndedCallback)
        {
            TimerEnabled = true;
        }

        /// <summary>
        /// Left runs from 360 down to 180 and Right from 0 up to 180, so a closed card sits at 180
        /// either way.
        /// </summary>
        public void Setup(Card card, CardTurnDirection direction, bool calculateSelectScale = false)
        {
            TaskManager.IncWork();
            sourceCard = card;
            sourceDeck = card.CurrDeck;
            turnDirection = direction;
            CalculateSelectScale = calculateSelectScale;
            if (sourceDeck != null) sourceDeck.IncLockCount();
            switch (direction)
            {
                case CardTurnDirection.Left:
                    sourceAngle = 360f;
                    targetAngle = 180f;
                    break;
                case CardTurnDirection.Right:
                    sourceAngle = 0f;
                    targetAngle = 180f;
                    break;
            }
        }

        /// <summary>
        /// Only decks that are set are invalidated; targetDeck is set only through the property.
        /// </summary>
        private void InvalidateShape()
        {
            if (sourceDeck)
            {
                sourceDeck.InvalidateShape();
            }
            if (targetDeck)
            {
                targetDeck.InvalidateShape();
            }
        }

        /// <summary>
        /// A card already opening or closing is snapped to the state it was heading for, and
        /// targetState is not assigned here.
        /// </summary>
        protected override void TaskBegan()
        {
            switch (sourceCard.State)
            {
                case CardTurnState.Open:
                    targetState = CardTurnState.Close;
                    sourceCard.State = CardTurnState.Closing;
                    break;
                case CardTurnState.Close:
                    targetState = CardTurnState.Open;
                    sourceCard.State = CardTurnState.Opening;
                    break;
                case CardTurnState.Opening:
                    sourceCard.State = CardTurnState.Open;
                    break;
                case CardTurnState.Closing:
                    sourceCard.State = CardTurnState.Close;
                    break;
            }
            if (CallEvents)
            {
                CardGameSetup.CallCardTurnBegan(sourceCard.CurrDeck, sourceCard, turnDirection, IsUndo);
            }
        }

        protected override void TaskEnded()
        {
            TaskManager.DecWork();
            sourceCard.State = targetState;
            if (sourceDeck != null) sourceDeck.DecLockCount();
            if (CallEvents)
            {
                CardGameSetup.CallCardTurnEnded(sourceCard.CurrDeck, sourceCard, turnDirection, IsUndo);
            }
        }

        protected override void TaskUpdate(float delta)
        {
            InvalidateShape();
            float t = TurnCurve != null ? TurnCurve.Evaluate(Progress) : Progress;
            switch (targetState)
            {
                case CardTurnState.Open:
                    // Opening plays the range backwards. For Right at t = 0.25, closing gives Turn
                    // 45 and opening gives 135.
                    sourceCard.Turn = Mathf.Lerp(targetAngle, sourceAngle, t);
                    break;
                case CardTurnState.Close:
                    sourceCard.Turn = Mathf.Lerp(sourceAngle, targetAngle, t);
                    break;
            }
            if (CalculateSelectScale)
            {
                sourceCard.SelectScale = 
                    Mathf.Lerp(0f, 1f, ScaleCurve != null ? ScaleCurve.Evaluate(Progress) : Progress);
            }
        }

        /// <summary>
        /// Stores the card id, target state, direction, timings and Blocking. With user set, an
        /// UndoUserEntry marker goes in first.
        /// </summary>
        public void AddUndo(bool user = false)
        {
            if (user)
            {
                GameStateManager.Instance.AddUndo(new UndoUserEntry());
            }
            GameStateManager.Instance.AddUndo(new UndoTurnEntry
            {
                cardId = sourceCard.cardId,
                turnState = targetState,
                turnDir = turnDirection,
                waitTime = WaitTime,
                taskTime = TaskTime,
                Block = Blocking
            });
        }
    }
}
