/*
 * Decides which cards may be picked up from a deck and how many may be placed at once. A pick is
 * the run GetCardsFromTop returns for the touched card, checked for count, rank order, suit order
 * and face state. With CanPickedInMiddle, only the touched card is taken and none of these checks
 * run. With useEmptyCells, the count limit grows with the empty cell decks named in emptyCells,
 * which Start resolves through DeckManager.
 */
using UnityEngine;

namespace  CardGameSystem {

    public class HandRuleBasicGame : MonoBehaviour, IHandRules {

        public NumberCompare numberCompare;

        [Header("Pick Properties")]
        public int HowManyCardsAtOnce = -1;
        public bool canTakeClosedCards = false;
        public bool canTakeOpenedCards = true;
        public bool OnlyOnTop = true;
        public bool CanPickedInMiddle = false;

        [Header("Order Properties")]
        public SuitOrder suitOrder = SuitOrder.Any;
        public RankOrder rankOrder = RankOrder.Any;
        public bool KingOnAce = false;
        public bool AceOnKing = false;

        [Header("Empty Cell Properties")]
        public bool useEmptyCells = false;
        public string[] emptyCells;
        private Deck[] cells;

        /// <summary>
        /// Names are resolved once here, so CalculateEmptyCells sees the decks found at Start; null
        /// entries are skipped there.
        /// </summary>
        void Start() {
            cells = new Deck[emptyCells.Length];
            for (int i = 0; i < emptyCells.Length; i++) {
                cells[i] = DeckManager.GetDeckWithName(emptyCells[i]);
            }
        }

        /// <summary>
        /// Counts empty cells other than source and target. A cell taking one card adds to
        /// cellCount, and a cell with no limit (-1) adds to unlimitCount. The result is
        /// (2^unlimitCount − 1) + (unlimitCount + 1) × cellCount. Example: cellCount 1 and
        /// unlimitCount 2 give count 2, then 5, and 5 + 1 = 6 extra cards.
        /// </summary>
        private int CalculateEmptyCells(Deck sourceDeck, Deck targetDeck) {
            int count = 0;
            int cellCount = 0;
            int unlimitCount = 0;

            foreach (Deck deckCell in cells) {
                if (deckCell != null) {
                    if (deckCell != sourceDeck) {
                        if (deckCell != targetDeck) {
                            if (deckCell.CardList.Count == 0) {
                                if (deckCell.HowManyCardsCanBePlaced == 1) {
                                    cellCount++;
                                }
                                if (deckCell.HowManyCardsCanBePlaced == -1) {
                                    unlimitCount++;
                                }
                            }
                        }
                    }
                }
            }

            int pow = 1;
            for (int i = 0; i < unlimitCount; i++) {
                count += pow + cellCount;
                pow = pow + pow;
            }
            return count + cellCount;
        }

        public bool CanBePlacedOnTarget(Deck sourceDeck, Deck targetDeck, Card[] cards) {
            // Without useEmptyCells, or with no limit (-1), every hand may be placed.
            int maxCardCount = HowManyCardsAtOnce;
            if (useEmptyCells) {
                if (maxCardCount != -1) {
                    maxCardCount += CalculateEmptyCells(sourceDeck, targetDeck);
                    return cards.Length <= maxCardCount;
                }
            }

            return true;
        }

        public bool CanBeTakeCards(Deck source, Card card, out Card[] cards) {
            if (source.Count > 0) {
                // A middle pick returns the touched card alone and skips the count, order and face
                // checks.
                if (CanPickedInMiddle) {
                    if (card != null) {
                        cards = new Card[1]{ card };
                        return true;
                    }
                    cards = null;
                    return false;
                }

                Card[] pickedCards = source.GetCardsFromTop(card);
                if (pickedCards.Length > 0) {
                    int cardIndex = source.GetCardIndex(card);
                    if (OnlyOnTop) {
                        if (card != source.TopCard()) {
                            cards = null;
                            return false;
                        }
                    }

                    // The target is unknown while picking, so only the source is left out of the
                    // empty cell count.
                    int maxCardCount = HowManyCardsAtOnce;
                    if (useEmptyCells) {
                        if (maxCardCount != -1 && source != null) {
                            maxCardCount += CalculateEmptyCells(source, null);
                        }
                    }

                    // numberCompare decides how the picked count must relate to maxCardCount.
                    if (GameUtil.IsNeededCardCount(pickedCards, numberCompare, maxCardCount)) {
                        if (GameUtil.IsRankOrderReady(pickedCards, rankOrder, KingOnAce, AceOnKing)) {
                            if (GameUtil.IsSuitOrderReady(pickedCards, suitOrder)) {
                                if (GameUtil.IsOpenStateReady(pickedCards, canTakeClosedCards, canTakeOpenedCards)) {
                                    cards = pickedCards;
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            cards = null;
            return false;
        }
    }
}
