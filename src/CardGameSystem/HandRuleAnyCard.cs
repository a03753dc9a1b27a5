/*
 * Never restricts placement, and lets any touched card be taken together with the cards
 * GetCardsFromTop returns for it.
 */
using UnityEngine;

namespace  CardGameSystem {
    public class HandRuleAnyCard : MonoBehaviour, IHandRules {
        public bool CanBePlacedOnTarget(Deck sourceDeck, Deck targetDeck, Card[] cards) {
            return true;
        }

        public bool CanBeTakeCards(Deck target, Card card, out Card[] cards) {
            cards = target.GetCardsFromTop(card);
            return true;
        }
    }
}
