/*
 * Takes up to HowManyCardsTaked cards straight off the top of a deck without any order checks, and
 * never restricts placement.
 */
using UnityEngine;

namespace  CardGameSystem {
    public class HandRuleBasicPack : MonoBehaviour, IHandRules {

        [Header("Pick Properties")]
        public int HowManyCardsTaked = 1;
        public bool OnlyOnTop = true;

        public bool CanBeTakeCards(Deck source, Card card, out Card[] cards) {
            // An empty source or a non-positive amount takes nothing.
            if (source.Count > 0 && HowManyCardsTaked > 0) {
                if (OnlyOnTop) {
                    if (card != source.TopCard()) {
                        cards = null;
                        return false;
                    }
                }

                // Picks top first: with 5 cards and HowManyCardsTaked 2, indices 4 then 3 are
                // taken. A deck smaller than the amount gives all its cards.
                int count = Mathf.Min(source.Count, HowManyCardsTaked);
                Card[] pickedCards = new Card[count];
                for (int i =0; i< count; i++) {
                    pickedCards[i] = source.GetCardWithIndex(source.Count - 1 - i);
                }
                cards = pickedCards;
                return true;
            }
            cards = null;
            return false;
        }

        public bool CanBePlacedOnTarget(Deck sourceDeck, Deck targetDeck, Card[] cards) {
            return true;
        }
    }
}
