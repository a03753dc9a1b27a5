/*
 * Rejects every attempt to take cards and accepts every placement, returning no cards.
 */
using UnityEngine;

namespace  CardGameSystem {
    public class HandRuleNone : MonoBehaviour, IHandRules {

        public bool CanBePlacedOnTarget(Deck sourceDeck, Deck targetDeck, Card[] cards) {
            return true;
        }

        public bool CanBeTakeCards(Deck deck, Card card, out Card[] cards) {
            cards = null;
            return false;
        }
    }
}
