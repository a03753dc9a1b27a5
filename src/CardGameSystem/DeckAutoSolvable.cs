using System.Collections.Generic;
using UnityEngine;

namespace CardGameSystem
{
    /// <summary>
    /// Basic Game check
    /// </summary>
    public class DeckASBasicGame : MonoBehaviour, IDeckAutoSolvable
    {
        /// <summary>
        /// What is first suit needed (SuitOrder.AnyNotSame)
        /// </summary>
        public Suit FirstSuitNeeded = Suit.Any;
        /// <summary>
        /// What is suit order
        /// </summary>
        public SuitOrder SuitOrder;
        /// <summary>
        /// What is first rank needed
        /// </summary>
        public int FirstRankNeeded = -1;
        /// <summary>
        /// What is rank order
        /// </summary>
        public RankOrder RankOrder;
        /// <summary>
        /// If enabled, Ace can be placed on King
        /// </summary>
        public bool AceOnKing = false;
        /// <summary>
        /// IF enabled King can be placed on Age
        /// </summary>
        public bool KingOnAce = false;
        /// <summary>
        /// Need to be opened
        /// </summary>
        public bool NeedToBeOpened = true;
        /// <summary>
        /// Need to be closed
        /// </summary>
        public bool NeedToBeClosed = false;
        /// <summary>
        /// How many cards needed
        /// </summary>
        public int HowManyCardsNeeded = -1;
        /// <summary>
        /// Comparer
        /// </summary>
        [Header("Comparer option for HowManyCardsNeeded")]
        public NumberCompare numberCompare;

        /// <summary>
        /// Get rank list from DeckFoundation
        /// </summary>
        /// <returns>List of ranks or NULL if not available</returns>
        private List<int> GetRankList()
        {
            // Rank and suit lists come from the deck rule component on the same GameObject.
            IDeckRules deckFoundation = this.GetComponent<IDeckRules>();
            if (deckFoundation != null)
            {
                return deckFoundation.GetRankList();
            }
            return null;
        }
        /// <summary>
        /// Get suit list from DeckFoundation
        /// </summary>
        /// <returns>List of suits or NULL if not available</returns>
        private List<Suit> GetSuitList()
        {
            IDeckRules deckFoundation = this.GetComponent<IDeckRules>();
            if (deckFoundation != null)
            {
                return deckFoundation.GetSuitList();
            }
            return null;
        }
        /// <summary>
        /// AutoSolving check
        /// </summary>
        /// <returns>Returns true if everything is ok</returns>
        public bool IsSolvable(Deck deck)
        {
            Card[] cards = deck.CardList.ToArray();
            // The card count is checked first, so an empty deck can still fail here when cards are
            // required.
            if (!GameUtil.IsNeededCardCount(cards, numberCompare, HowManyCardsNeeded))
            {
                return false;
            }
            // An empty deck that passes the count check is solvable without any order checks.
            if (cards.Length > 0)
            {
                // Open state
                if (NeedToBeOpened)
                {
                    // -1 is passed to GameUtil for every card check here.
                    if (!GameUtil.IsOpened(cards, -1))
                        return false;
                }
                if (NeedToBeClosed)
                {
                    if (!GameUtil.IsClosed(cards, -1))
                        return false;
                }
                // Rank order
                if (RankOrder == RankOrder.UseRankList)
                {
                    List<int> rankList = GetRankList();
                    if (rankList != null)
                    {
                        if (!GameUtil.IsRankOrderByList(rankList.ToArray(), cards))
                            return false;
                    }
                    else
                    {
                        // A list-based order with no deck rule component always fails rather than
                        // being skipped.
                        return false;
                    }
                }
                else if (RankOrder == RankOrder.UseMatchList)
                {
                    // First rank
                    if (!GameUtil.IsRankNeeded(cards[0], FirstRankNeeded))
                        return false;
                    // Check list
                    List<int> rankList = GetRankList();
                    if (rankList != null )
                    {
                        if (!GameUtil.IsRankOrderByMatch(rankList, cards))
                            return false;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    // First rank
                    if (!GameUtil.IsRankNeeded(cards[0],FirstRankNeeded))
                        return false;
                    // Rank order
                    if (!GameUtil.IsRankOrderReady(cards, RankOrder, KingOnAce, AceOnKing))
                        return false;
                }
                // Suit order
                if (SuitOrder == SuitOrder.UseSuitList)
                {
                    List<Suit> suitList = GetSuitList();
                    if (suitList != null )
                    {
                        if (!GameUtil.IsSuitOrderByList(suitList.ToArray(), cards))
                            return false;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    // First suit
                    if (!GameUtil.IsSuitNeeded(cards[0],this.FirstSuitNeeded))
                        return false;
                    // Suit order
                    if (!GameUtil.IsSuitOrderReady(cards,SuitOrder))
                        return false;
                }
            }
            return true;
        }
    }
    /// <summary>
    /// Always solvable as ready, is target deck has zero card
    /// </summary>
    public class DeckAutoSolvableEmpty : MonoBehaviour, IDeckAutoSolvable
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public DeckAutoSolvableEmpty()
        {
        }
        /// <summary>
        /// IsSolvable
        /// </summary>
        /// <param name="deck">Deck to check</param>
        /// <returns>True if deck is empty</returns>
        public bool IsSolvable(Deck deck)
        {
            // A null deck counts as not solvable.
            return (deck != null ? deck.Count == 0 : false);
        }

    }
    /// <summary>
    /// Never Auto Solvable Always
    /// </summary>
    public class DeckAutoSolvableNever : MonoBehaviour, IDeckAutoSolvable
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public DeckAutoSolvableNever()
        {
        }
        /// <summary>
        /// IsSolvable
        /// </summary>
        /// <param name="deck">Checking deck</param>
        /// <returns>Always false</returns>
        public bool IsSolvable(Deck deck)
        {
            // Used for decks that must never trigger auto-solving.
            return false;
        }

    }
}
