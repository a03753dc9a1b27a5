// The deal check of a stock that deals on a tap: valid only while no pile of its group is empty (written from its callers, IDeckCheck and DeckClickHandlerDealer).
using UnityEngine;

namespace CardGameSystem
{
    /// <summary>
    /// Spider-like stocks deal a card to every pile only when all the piles hold cards; a refused
    /// deal raises the deck-failed event.
    /// </summary>
    public class DeckCheckNotEmpty : MonoBehaviour, IDeckCheck
    {
        public DeckGroup Group;

        public bool IsValid()
        {
            foreach (Deck deck in Group.GetDecks())
            {
                if (deck.Count == 0)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
