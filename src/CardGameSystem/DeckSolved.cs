using UnityEngine;

namespace CardGameSystem
{
    /// <summary>
    /// Basic Foundation Solved 
    /// </summary>
    public class DeckSolvedBasicFoundation : MonoBehaviour, IDeckSolved
    {
        public int CardCount = 1;
        /// <summary>
        /// Constructor
        /// </summary>
        public DeckSolvedBasicFoundation()
        {
        }
        /// <summary>
        /// IsSolved
        /// </summary>
        /// <param name="deck">Deck to check</param>
        /// <returns>True if solved</returns>
        public bool IsSolved(Deck deck)
        {
            return deck.Count == this.CardCount;
        }
    }
    /// <summary>
    /// Always Solved as ready, is target deck has zero card
    /// </summary>
    public class DeckSolvedEmpty : MonoBehaviour, IDeckSolved
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public DeckSolvedEmpty()
        {
        }
        /// <summary>
        /// IsSolved
        /// </summary>
        /// <param name="deck">Deck to check</param>
        /// <returns>True if deck is empty</returns>
        public bool IsSolved(Deck deck)
        {
            return deck.Count == 0;
        }
    }
}
