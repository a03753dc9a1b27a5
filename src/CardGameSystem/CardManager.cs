/*
 * Keeps a lazily created single registry of the cards in play, behind static wrappers that forward
 * to private instance methods. Adding cards assigns each one a cardId from the current list count,
 * and lookups scan the list in order. UpdateCards steps all cards and then all shadows. Clear only
 * empties the list, while the Delete methods also destroy the card game objects.
 */
using System.Collections.Generic;

using UnityEngine;

namespace CardGameSystem
{
    public class CardManager
    {
        private List<Card> CardList = new List<Card>();

        private static CardManager instance = null;

        public static CardManager Instance
        {
            get
            {
                if (CardManager.instance == null)
                {
                    CardManager.instance = new CardManager();
                }
                return CardManager.instance;
            }
        }

        private void _Clear()
        {
            this.CardList.Clear();
        }

        private void _DeleteCards()
        {
            // Unity defers Destroy to the end of the frame, so the objects still exist until then,
            // while the list is emptied at once.
            foreach (var c in this.CardList)
                GameObject.Destroy(c.gameObject);

            this.CardList.Clear();
        }

        private void _DeleteCard(Card card)
        {
            this.CardList.Remove(card);
            GameObject.Destroy(card.gameObject);
        }

        /// <summary>
        /// Ids continue from the current count: with 5 cards registered, adding 3 gives ids 5, 6
        /// and 7. After DeleteCard lowers the count, a later add can repeat an id another card
        /// holds, and Get(int) then returns the earlier one in the list.
        /// </summary>
        private void _Add(Card[] cards)
        {
            for (var i = 0; i < cards.Length; i++)
            {
                cards[i].cardId = this.CardList.Count + i;
            }
            this.CardList.AddRange(cards);
        }

        private void _Add(Card card)
        {
            card.cardId = this.CardList.Count;
            this.CardList.Add(card);
        }

        private Card _Get(Suit suit, int rank)
        {
            // Returns the first card whose Suit equals suit exactly and whose rank matches, or
            // null.
            foreach (var c in this.CardList)
            {
                if ((c.Suit == suit) && (c.Rank == rank))
                    return c;
            }
            return null;
        }

        private Card _Get(int creationId)
        {
            foreach (var c in this.CardList)
            {
                if (c.cardId == creationId)
                    return c;
            }
            return null;
        }

        private Card[] _GetCards()
        {
            // ToArray returns a copy, so changing the array does not change the registry.
            return this.CardList.ToArray();
        }

        private void _UpdateCards(float deltaTime)
        {
            // Every card finishes UpdateState before any shadow updates.
            for (int i = 0; i < this.CardList.Count; i++)
            {
                this.CardList[i].UpdateState(deltaTime);
            }
            for (int i = 0; i < this.CardList.Count; i++)
            {
                this.CardList[i].UpdateShadowState(deltaTime);
            }
        }

        /// <summary>
        /// Unlike the other operations, this one is reached through Instance rather than a static
        /// wrapper.
        /// </summary>
        public void UpdateScale()
        {
            for (int i = 0; i < this.CardList.Count; i++)
            {
                this.CardList[i].UpdateScale();
            }
        }

        private void _SetupTheme()
        {
            foreach (var c in this.CardList)
            {
                c.SetupTheme();
            }
        }

        public static void Clear()
        {
            CardManager.Instance._Clear();
        }

        public static void Add(Card[] cards)
        {
            CardManager.Instance._Add(cards);
        }

        public static void Add(Card card)
        {
            CardManager.Instance._Add(card);
        }

        public static Card Get(Suit suit, int rank)
        {
            return CardManager.Instance._Get(suit, rank);
        }

        public static Card Get(int creationId)
        {
            return CardManager.Instance._Get(creationId);
        }

        public static void DeleteCards()
        {
            CardManager.Instance._DeleteCards();
        }

        public static void DeleteCard(Card card)
        {
            CardManager.Instance._DeleteCard(card);
        }

        public static Card[] GetCards()
        {
            return CardManager.Instance._GetCards();
        }

        public static void UpdateCards(float deltaTime)
        {
            CardManager.Instance._UpdateCards(deltaTime);
        }

        public static void SetupTheme()
        {
            CardManager.Instance._SetupTheme();
        }
    }
}
