/*
 * Refuses every placement on its deck and supplies no rank or suit lists.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CardGameSystem {
    public class DeckRuleNone : MonoBehaviour, IDeckRules {

        public bool CanBePlaceCards(Deck deck, Card[] hand) {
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
