/*
 * Forbids taking any card from the deck but never restricts placing cards.
 */
using UnityEngine;

namespace  CardGameSystem {
    public class HandRuleBlocked : MonoBehaviour, IHandRules {

        public bool CanBePlacedOnTarget(Deck sourceDeck, Deck targetDeck, Card[] cards) {
            return true;
        }

        public bool CanBeTakeCards(Deck deck, Card card, out Card[] cards) {
            cards = null;
            return false;
        }
    }
}
