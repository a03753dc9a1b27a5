using System.Collections.Generic;
using UnityEngine;

namespace CardGameSystem
{
    /// <summary>
    /// Check if target deck is empty
    /// </summary>
    public class DeckMovesCheckEmpty : MonoBehaviour, IDeckMoves
    {
        Deck targetDeck;

        /// <summary>
        /// Constructor
        /// </summary>
        public DeckMovesCheckEmpty()
        {

        }

        /// <summary>
        /// Initalize
        /// </summary>
        private void Awake()
        {
            // Both the deck and this component must sit on the same GameObject, otherwise later
            // calls fail on a null deck.
            targetDeck = GetComponent<Deck>();
        }
        /// <summary>
        /// Add card to list
        /// </summary>
        /// <param name="cardList">List</param>
        /// <param name="card">Card</param>
        private void AddCardToList(List<Card> cardList, Card card)
        {
            // A null list means the caller only wants the yes or no answer. Duplicates are
            // skipped.
            if (cardList != null && card != null)
            {
                foreach(Card check in cardList)
                {
                    if (check == card)
                        return;
                }
                cardList.Add(card);
            }
        }
        /// <summary>
        /// Check if player has moves
        /// </summary>
        /// <param name="cardList">List of selected cards or NULL</param>
        /// <returns>True if player has move, otherwise false</returns>
        public bool IsPossibleMovesLeft(List<Card> cardList)
        {
            // Empty?
            bool hasMove = targetDeck.Count > 0;
            if (hasMove)
            {
                AddCardToList(cardList, this.targetDeck.TopCard());
            }
            return hasMove;
        }
    }
    /// <summary>
    /// Check if decks left has possible moves
    /// </summary>
    public class DeckMovesCheckBasicGame : MonoBehaviour, IDeckMoves
    {
        Deck targetDeck;
        public DeckGroup[] deckGroups;

        /// <summary>
        /// Constructor
        /// </summary>
        public DeckMovesCheckBasicGame()
        {

        }

        /// <summary>
        /// Initalize
        /// </summary>
        private void Awake()
        {
            targetDeck = GetComponent<Deck>();
        }
        /// <summary>
        /// Add card to list
        /// </summary>
        /// <param name="cardList">List</param>
        /// <param name="card">Card</param>
        private void AddCardToList(List<Card> cardList, Card card)
        {
            if (cardList != null && card != null)
            {
                foreach (Card check in cardList)
                {
                    if (check == card)
                        return;
                }
                cardList.Add(card);
            }
        }
        /// <summary>
        /// Check if player has moves
        /// </summary>
        /// <param name="cardList">List of selected cards or NULL</param>
        /// <returns>True if player has move, otherwise false</returns>
        public bool IsPossibleMovesLeft(List<Card> cardList)
        {
            bool hasMove = false;
            List<Card> tmpList = new List<Card>();
            if (deckGroups != null)
            {
                foreach (DeckGroup group in deckGroups)
                {
                    Deck[] decks = group.GetDecks();
                    foreach (Deck deck in decks)
                    {
                        // The component's own deck is skipped so that moving cards onto themselves
                        // never counts.
                        if (deck != null && deck != this.targetDeck)
                        {
                            // Check all cards
                            for (int cardIndex = 0; cardIndex < deck.Count; cardIndex++)
                            {
                                Card card = deck[cardIndex];
                                // The list is reused for each card, so it is cleared before every
                                // pick check.
                                tmpList.Clear();
                                // The placement check uses exactly the cards the source deck would
                                // hand over, not all cards above the touched card.
                                if (deck.CanBeTakeCards(card, tmpList) && this.targetDeck.CanBePlaceCards( tmpList.ToArray() ))
                                {
                                    hasMove = true;
                                    // The touched card is recorded rather than the whole run, so
                                    // one entry is added per movable start card.
                                    AddCardToList(cardList, card);
                                }
                            }
                        }
                    }
                }
            }
            return hasMove;
        }
    }

    /// <summary>
    /// Check if target has possible moves of With Pack
    /// </summary>
    public class DeckMovesCheckPack : MonoBehaviour, IDeckMoves
    {
        IPackRules packRules;
        /// <summary>
        /// Constructor
        /// </summary>
        public DeckMovesCheckPack()
        {

        }

        /// <summary>
        /// Initalize
        /// </summary>
        private void Awake()
        {
            packRules = GetComponent<IPackRules>();
        }
        /// <summary>
        /// Add card to list
        /// </summary>
        /// <param name="cardList">List</param>
        /// <param name="card">Card</param>
        private void AddCardToList(List<Card> cardList, Card card)
        {
            if (cardList != null && card != null)
            {
                foreach (Card check in cardList)
                {
                    if (check == card)
                        return;
                }
                cardList.Add(card);
            }
        }
        /// <summary>
        /// Check if player has moves
        /// </summary>
        /// <param name="cardList">List of selected cards or NULL</param>
        /// <returns>True if player has move, otherwise false</returns>
        public bool IsPossibleMovesLeft(List<Card> cardList)
        {
            // Without a pack rule component no move is ever reported.
            bool hasMove = (packRules != null ? packRules.CanBeTurned() : false);
            if (hasMove)
            {
                Deck d = GetComponent<Deck>();
                // The hint card is this deck's top card, which is null when the deck is empty and
                // so gets skipped.
                AddCardToList(cardList, d.TopCard());
            }
            return hasMove;
        }
    }
}
