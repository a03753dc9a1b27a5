// A pile's blocker: the pile is blocked while any of the piles that lie over it still holds cards (written from its callers, IDeckBlocker in DeckTaskTopCardTurn, HandRuleMatchDeck and the pyramid).
using UnityEngine;

namespace CardGameSystem
{
    public class DeckBlockedByDecks : MonoBehaviour, IDeckBlocker
    {
        public Deck[] Decks;

        public bool IsBlocked()
        {
            foreach (Deck deck in Decks)
            {
                if (deck != null && deck.Count > 0)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
