/*
 * Watches the deck on this GameObject for a run of 13 cards at its top in the configured suit and
 * rank order. It moves that run to the first empty deck of targetGroup. The move is queued in
 * TaskManager as a blocking CardTaskMoveGroup, and taskCount counts the moves whose callback has
 * not yet run.
 */
using UnityEngine;

namespace CardGameSystem {
    public class DeckTaskCollectSuit : MonoBehaviour, IDeckTask {

        public SuitOrder SuitOrder = SuitOrder.Same;
        public RankOrder RankOrder = RankOrder.DecByOne;

        public DeckGroup targetGroup;
        private Deck deck;
        public Deck targetDeck;
        private int taskCount = 0;

        private void Awake() {
            deck = GetComponent<Deck>();
        }

        private bool HasSuit() {
            // Takes the cards GetCardsFromTop returns for index Count − 13, e.g. index 7 for a
            // 20-card deck. On top of the order checks, HasSuit also requires every card of the
            // run to be opened.
            if (deck.Count >= 13) {
                Card[] cards = deck.GetCardsFromTop(deck.Count - 13);

                if (cards != null) {
                    if (!GameUtil.IsOpened(cards, -1)) {
                        return false;
                    }
                    if (!GameUtil.IsSuitOrderReady(cards, SuitOrder)) {
                        return false;
                    }
                    if (!GameUtil.IsRankOrderReady(cards, RankOrder, false, false)) {
                        return false;
                    }
                    return true;
                }
            }
            return false;
        }

        private Deck FindEmptyTarget() {
            foreach (Deck deck in targetGroup.GetDecks()) {
                if (deck.Count == 0) {
                    return deck;
                }
            }
            return null;
        }

        public void DoTask() {
            if (deck.Locked) {
                return;
            }
            if (deck.Count >= 13) {
                Card[] cards = deck.GetCardsFromTop(deck.Count - 13);
                if (cards != null) {
                    if (!GameUtil.IsSuitOrderReady(cards, SuitOrder)) {
                        return;
                    }
                    if (!GameUtil.IsRankOrderReady(cards, RankOrder, false, false)) {
                        return;
                    }

                    taskCount++;
                    // The completion callback lowers taskCount again, ending the pending state
                    // that IsDone reports.
                    CardTaskMoveGroup task = new CardTaskMoveGroup(0.1f, (t) => { taskCount--; });
                    // The chosen deck is also stored in the public targetDeck field.
                    targetDeck = FindEmptyTarget();
                    task.Setup(0.2f, 0.5f, deck, targetDeck, cards.Length);
                    task.Blocking = true;
                    task.AddUndo(false);
                    TaskManager.Instance.AddTask(task);
                }
            }
        }

        /// <summary>
        /// Counts as done while a move is pending, or when the top 13 cards don't form an opened,
        /// ordered run.
        /// </summary>
        public bool IsDone() {
            return (taskCount > 0) || !HasSuit();
        }
    }
}
