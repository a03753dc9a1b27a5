/*
 * Keeps a named set of decks: on Start, Setup resolves each name in GroupData.DeckNames through
 * DeckManager and stores the decks it finds. DeckManager.Init must therefore have run first, and
 * HasDeck and Count answer against that resolved list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CardGameSystem
{
    [System.Serializable]
    public class DeckGroup : MonoBehaviour
    {
        public DeckGroupData GroupData;

        List<Deck> decks = new List<Deck>();

        /// <summary>
        /// Names with no matching deck are skipped. Calling Setup again appends the same decks a
        /// second time.
        /// </summary>
        public void Setup()
        {
            foreach (string name in GroupData.DeckNames)
            {
                Deck deck = DeckManager.GetDeckWithName(name);

                if (deck != null)
                {
                    decks.Add(deck);
                }
            }
        }

        // Start is called before the first frame update
        void Start()
        {
            Setup();
        }

        public Deck[] GetDecks()
        {
            return decks.ToArray();
        }

        /// <summary>
        /// Compares decks with ==, and a null deck returns false.
        /// </summary>
        public bool HasDeck(Deck deck)
        {
            if (deck != null)
            {
                foreach (Deck d in decks)
                {
                    if (d == deck)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public int Count
        {
            get
            {
                return decks != null ? decks.Count : 0;
            }
        }
    }

}
