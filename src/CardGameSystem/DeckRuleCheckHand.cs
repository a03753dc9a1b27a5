/*
 * Allows a single card on a non-empty deck only when its rank is one above or below the top
 * card's, with no wrap: a top 7 accepts 6 or 8. It supplies no rank or suit lists.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CardGameSystem {
    public class DeckRuleCheckHand : MonoBehaviour, IDeckRules {

        public bool CanBePlaceCards(Deck deck, Card[] hand) {
            if (hand != null && hand.Length == 1) {
                Card topCard = deck.TopCard();
                if (topCard != null) {
                    if (topCard.Rank == hand[0].Rank + 1 || topCard.Rank == hand[0].Rank - 1) {
                        return true;
                    }
                }
            }
            return false;
        }

        public List<int> GetRankList() {
            return null;
        }

        public List<Suit> GetSuitList() {
            return null;
        }
    }
}
