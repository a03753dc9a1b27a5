/*
 * Limits taking to the top card when OnlyOnTop is set; otherwise any touched card can be taken on
 * its own. Placement is never restricted.
 */
using UnityEngine;

namespace  CardGameSystem {
    public class HandRuleOneCard : MonoBehaviour, IHandRules {

        public bool OnlyOnTop = true;

        public bool CanBeTakeCards(Deck target, Card card, out Card[] cards) {
            if (OnlyOnTop) {
                if (card == target.TopCard()) {
                    // The cards returned are those GetCardsFromTop gives for the top card.
                    cards = target.GetCardsFromTop(card);
                    return true;
                }
                else {
                    cards = null;
                    return false;
                }
            }
            else {
                // Away from the top, only the touched card itself is returned; a null card takes
                // nothing.
                if (card != null) {
                    cards = new Card[] { card };
                    return true;
                }
                cards = null;
                return false;
            }
        }

        public bool CanBePlacedOnTarget(Deck sourceDeck, Deck targetDeck, Card[] cards) {
            return true;
        }
    }
}
