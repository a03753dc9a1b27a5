/*
 * Lets only the top card be taken, and only when its rank is one above or below the top card of
 * TargetDeck, counting 13 and 1 as neighbours. A blocked deck, or a null or empty TargetDeck,
 * allows nothing.
 */
using UnityEngine;

namespace CardGameSystem {
    public class HandRuleMatchDeck : MonoBehaviour, IHandRules {

        public Deck TargetDeck;

        public bool CanBePlacedOnTarget(Deck sourceDeck, Deck targetDeck, Card[] cards) {
            return true;
        }

        /// <summary>
        /// A deck without an IDeckBlocker component counts as unblocked.
        /// </summary>
        public bool IsBlocked(Deck deck) {
            IDeckBlocker blocker = deck.GetComponent<IDeckBlocker>();
            return blocker != null ? blocker.IsBlocked() : false;
        }

        public bool CanBeTakeCards(Deck deck, Card card, out Card[] cards) {
            Card top = deck.TopCard();
            if (top == card) {
                if (TargetDeck != null && IsBlocked(deck) == false) {
                    Card bottom = TargetDeck.TopCard();
                    if (bottom != null) {
                        // Ranks wrap around 1..13: rank 13 looks for 1 or 12, and rank 1 looks for
                        // 2 or 13.
                        int previousValue = card.Rank + 1;
                        if (previousValue > 13) {
                            previousValue -= 13;
                        }

                        int nextValue = card.Rank - 1;
                        if (nextValue < 1) {
                            nextValue += 13;
                        }

                        if (previousValue == bottom.Rank || nextValue == bottom.Rank) {
                            cards = deck.GetCardsFromTop(card);
                            return true;
                        }
                    }
                }
            }
            cards = null;
            return false;
        }
    }
}
