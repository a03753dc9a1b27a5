/*
 * Factory methods that build card animation tasks, configure them and queue them on
 * TaskManager.Instance, returning the task so callers can adjust it. The move, scale and turn
 * curves are static and shared by every task built here, so they must be assigned before use.
 * Wait, MoveCard and TurnCard register undo entries; the rotation, position, scale and touch tasks
 * do not. MoveCardDirect and MoveCardAndThrow queue a Wait marker first and then several tasks
 * with the same timing, so those tasks run in parallel.
 */
using UnityEngine;

namespace CardGameSystem {
    public static class CardTransform {

        public static AnimationCurve CardMoveCurve;
        public static AnimationCurve CardScaleCurve;
        public static AnimationCurve CardTurnCurve;

        /// <summary>
        /// A wait task with an undo entry, queued ahead of the moves in the combined helpers below.
        /// </summary>
        public static CardTaskWait Wait() {

            CardTaskWait task = new CardTaskWait();
            task.AddUndo();
            TaskManager.Instance.AddTask(task);
            return task;
        }

        /// <summary>
        /// The move uses the shared move and scale curves. Setup records the card with both decks
        /// before the undo entry is added.
        /// </summary>
        public static CardTaskMove MoveCard(Deck sourceDeck, Deck targetDeck, Card card, float waitTime, float taskTime) {

            CardTaskMove task = new CardTaskMove(waitTime, taskTime, null);
            task.MoveCurve = CardMoveCurve;
            task.ScaleCurve = CardScaleCurve;
            task.Setup(card, sourceDeck, targetDeck);
            task.AddUndo(false);
            TaskManager.Instance.AddTask(task);
            return task;
        }

        /// <summary>
        /// Returns null and queues nothing when the direction is None, so callers must check for
        /// null. The blocked flag is copied to Blocking.
        /// </summary>
        public static CardTaskTurn TurnCard(Card card, Deck targetDeck, CardTurnDirection direction, float waitTime, float taskTime, bool blocked = false) {
            if (direction != CardTurnDirection.None) {
                CardTaskTurn task = new CardTaskTurn(waitTime, taskTime, null);
                task.TargetDeck = targetDeck;
                task.ScaleCurve = CardScaleCurve;
                task.TurnCurve = CardTurnCurve;
                task.Setup(card, direction, true);
                task.Blocking = blocked;
                task.AddUndo(false);
                TaskManager.Instance.AddTask(task);
                return task;
            }
            return null;
        }

        public static CardTaskRotation CardRotation(Card card, float angle, AnimationCurve curve, float waitTime, float taskTime) {
            CardTaskRotation task = new CardTaskRotation(waitTime, taskTime, null);
            task.Setup(card, angle, curve);
            TaskManager.Instance.AddTask(task);
            return task;
        }

        public static CardTaskPosition CardPosition(Card card, Vector2 movement, AnimationCurve curve, float waitTime, float taskTime) {
            CardTaskPosition task = new CardTaskPosition(waitTime, taskTime, null);
            task.Setup(card, movement, curve);
            TaskManager.Instance.AddTask(task);
            return task;
        }

        public static CardTaskScale CardScale(Card card, Vector2 scale, AnimationCurve curve, float waitTime, float taskTime) {
            CardTaskScale task = new CardTaskScale(waitTime, taskTime, null);
            task.Setup(card, scale, curve);
            TaskManager.Instance.AddTask(task);
            return task;
        }

        /// <summary>
        /// The wait and delay parameters come in the order taskTime, waitTime, which is the reverse
        /// of MoveCard's.
        /// </summary>
        public static void MoveCardDirect(Deck sourceDeck, Deck targetDeck, Card card, CardTurnDirection direction, float taskTime, float waitTime) {
            Wait();
            MoveCard(sourceDeck, targetDeck, card, waitTime, taskTime);
            if (direction != CardTurnDirection.None)
                TurnCard(card, targetDeck, direction, waitTime, taskTime);
        }

        /// <summary>
        /// A touch task has no delay or duration; it follows the touch position plus the offset for
        /// the picked cards.
        /// </summary>
        public static CardTaskTouch DragTouch(Deck sourceDeck, Card card, Card[] picked, Vector2 touchPosition, Vector2 touchOffset, bool follow) {
            CardTaskTouch task = new CardTaskTouch(null);
            task.Setup(sourceDeck, picked);
            task.TouchPosition = touchPosition;
            task.TouchOffset = touchOffset;
            task.TouchFollow = true;
            TaskManager.Instance.AddTask(task);
            return task;
        }

        /// <summary>
        /// Rotation, position offset and the optional turn all use the same delay and duration as
        /// the move, so the card spins and drifts while it travels.
        /// </summary>
        public static void MoveCardAndThrow(Deck sourceDeck, Deck targetDeck, Card card, CardTurnDirection direction, float angle, AnimationCurve rotationCurve, Vector2 move, AnimationCurve moveCurve, float waitTime, float taskTime) {

            Wait();
            MoveCard(sourceDeck, targetDeck, card, waitTime, taskTime);
            CardRotation(card, angle, rotationCurve, waitTime, taskTime);
            CardPosition(card, move, moveCurve, waitTime, taskTime);
            if (direction != CardTurnDirection.None)
                TurnCard(card, targetDeck, direction, waitTime, taskTime);

        }
    }
}
