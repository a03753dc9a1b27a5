/*
 * Serializable card description holding rank, suit and turn state, defaulting to 1, Red and Open.
 */
namespace CardGameSystem
{
    using UnityEngine;

    [System.Serializable]
    public class CardData
    {
        public int Rank = 1;
        public Suit Suit = Suit.Red;
        public CardTurnState State = CardTurnState.Open;
    }
}
