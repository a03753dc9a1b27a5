/*
 * Judges whether cards may be placed on a deck, using inspector-set rules on suit, rank and face
 * state. CanBePlaceCards compares a proposed hand with the deck's top card. When the deck is empty
 * it uses start requirements instead, and it can also recheck the order of the hand and of the
 * deck itself. IsCorrectPlace checks one card against its neighbours in a card list, and
 * IsCorrectSourceSet and IsCorrectTargetSet run it on a deck's own cards or on those cards plus a
 * hand. Each check is delegated to GameUtil, and every method returns false at the first failed
 * check.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CardGameSystem {
    public class DeckRuleBasicGame : MonoBehaviour, IDeckRules  {

        [Header("Start Properties")]
        public Suit SuitStartWith = Suit.Any;
        public int RankStartWith = -1;
        public OpenOrder OpenStartWith;
        /// <summary>
        /// Read by AlreadyFilledBySuit; a listed deck is skipped when it is the target or the
        /// moving card's own deck.
        /// </summary>
        [Tooltip("These decks can't be start with same suit")]
        public List<Deck> DecksStartWithSuit = new List<Deck>();

        [Header("Order Properties")]
        public SuitOrder suitOrder = SuitOrder.Any;
        public RankOrder rankOrder = RankOrder.Any;
        public OpenOrder openOrder;

        [Header("Hand Properties")]
        public bool checkHandWhenPlaceCards = false;
        public SuitOrder suitOrderForHand = SuitOrder.Any;
        public RankOrder rankOrderForHand = RankOrder.Any;
        public OpenOrder openOrderForHand = OpenOrder.Opened;

        [Header("Deck Properties")]
        public bool checkDeckWhenPlaceCards = false;
        public SuitOrder suitOrderForDeck = SuitOrder.Any;
        public RankOrder rankOrderForDeck = RankOrder.Any;
        public OpenOrder openOrderForDeck = OpenOrder.Any;

        [Header("General Properties")]
        public int MaxCount = 13;
        /// <summary>
        /// Largest hand accepted in one placement; -1 removes the limit.
        /// </summary>
        public int HowManyCardsAtOnce = 1;
        public int rankValue = 0;
        /// <summary>
        /// Passed only to the rank checks in CanBePlaceCards; IsCorrectPlace compares ranks without
        /// them.
        /// </summary>
        public bool AceOnKing = false;
        public bool KingOnAce = false;

        [Header("List Properties")]
        public List<Suit> SuitList = null;
        public List<int> RankList = null;
        public List<CardTurnState> OpenList = null;

        public System.Collections.Generic.List<int> GetRankList() {
            return RankList;
        }

        public System.Collections.Generic.List<Suit> GetSuitList() {
            return SuitList;
        }

        /// <summary>
        /// Checks card at its position in cards by finding its index and taking the neighbours on
        /// either side, which are null past either end. The size check counts the whole list, so a
        /// list that already includes a hand is checked at its size after placement. If card is
        /// absent, IndexOf gives -1, so it is handled as a first card and cards[0] becomes its next
        /// neighbour.
        /// </summary>
        public bool IsCorrectPlace(Deck deck, List<Card> cards, Card card)  {
            if (deck != null) {
                int index = cards.IndexOf(card);
                int previousIndex = index - 1;
                int nextIndex = index + 1;
                Card previousCard = (previousIndex >= 0 && previousIndex < cards.Count) ? cards[previousIndex] : null;
                Card nextCard = (nextIndex >= 0 && nextIndex < cards.Count) ? cards[nextIndex] : null;
                int count = cards.Count;

                if (MaxCount != -1 && count > MaxCount) {
                    return false;
                }

                // A card with a predecessor must follow it and lead its successor under the deck
                // orders. List modes instead test the card alone against the list entry for its
                // index.
                if (previousCard != null) {
                    if (suitOrderForDeck != SuitOrder.UseSuitList) {
                        if (!GameUtil.IsSuitOrderMatch(previousCard, card, suitOrderForDeck)) {
                            return false;
                        }

                        if (nextCard != null && !GameUtil.IsSuitOrderMatch(card, nextCard, suitOrderForDeck)) {
                            return false;
                        }
                    }
                    else if (!GameUtil.IsSuitOrderByList(card, SuitList, index)) {
                        return false;
                    }

                    if (rankOrderForDeck == RankOrder.UseRankList) {
                        if (!GameUtil.IsRankOrderByList(card, RankList, index)) {
                            return false;
                        }
                    }
                    else if (rankOrderForDeck == RankOrder.UseMatchList) {
                        if (!GameUtil.IsRankOrderByMatch(card, RankList, previousCard)) {
                            return false;
                        }
                    }
                    else  {
                        if (!GameUtil.IsRankOrderMatch(previousCard, card, rankOrderForDeck)) {
                            return false;
                        }
                        if (nextCard != null && !GameUtil.IsRankOrderMatch(card, nextCard, rankOrderForDeck)) {
                            return false;
                        }
                    }

                    if (openOrderForDeck != OpenOrder.UseOpenList) {
                        if (!GameUtil.IsOpenOrderMatch(previousCard, card, openOrderForDeck)) {
                            return false;
                        }
                        if (nextCard != null && !GameUtil.IsOpenOrderMatch(card, nextCard, openOrderForDeck)) {
                            return false;
                        }                        
                    }
                    else if (!GameUtil.IsOpenOrderByList(card, OpenList, index)) {
                        return false;
                    }
                }
                else 
                {
                    // No predecessor: the card must meet the start requirements instead of
                    // following a previous card, while its relation to the next card is still
                    // checked.
                    if (suitOrderForDeck != SuitOrder.UseSuitList) {
                        if (!GameUtil.IsSuitNeeded(card, SuitStartWith)) {
                            return false;
                        }

                        if (nextCard != null && !GameUtil.IsSuitOrderMatch(card, nextCard, suitOrderForDeck)) {
                            return false;
                        }
                    }
                    else if (!GameUtil.IsSuitOrderByList(card, SuitList, index)) {
                        return false;
                    }

                    if (rankOrderForDeck == RankOrder.UseRankList) 
                    {
                        if (!GameUtil.IsRankOrderByList(card, RankList, index)) {
                            return false;
                        }
                    }
                    else 
                    {
                        if (!GameUtil.IsRankNeeded(card, RankStartWith)) {
                            return false;
                        }
                        if (nextCard != null && !GameUtil.IsRankOrderMatch(card, nextCard, rankOrderForDeck)) {
                            return false;
                        }
                    }

                    if (openOrderForDeck != OpenOrder.UseOpenList) {
                        if (!GameUtil.IsOpenNeeded(card, OpenStartWith)) {
                            return false;
                        }

                        if (nextCard != null && !GameUtil.IsOpenOrderMatch(card, nextCard, openOrderForDeck)) {
                            return false;
                        }
                    }
                    else if (!GameUtil.IsOpenOrderByList(card, OpenList, index)) {
                        return false;
                    } 
                }
                return true;               
            }
            // A null deck is never a correct place.
            return false;
        }

        /// <summary>
        /// Reports whether another deck in DecksStartWithSuit already has card's suit at its
        /// bottom. Skipping the target and the card's current deck keeps a card's own deck from
        /// blocking its move. Example: if one listed deck has a heart at the bottom, a heart
        /// offered to another listed deck returns true. An empty listed deck never counts.
        /// </summary>
        public bool AlreadyFilledBySuit(Deck target, Card card) {
            for (int i = 0; i < DecksStartWithSuit.Count; i++) {
                Deck toCheck = DecksStartWithSuit[i];
                if (target != toCheck) {
                    if (card.CurrDeck != toCheck) {
                        if (toCheck.Count > 0) {
                            Card bottomCard = toCheck.BottomCard();
                            if (card.Suit == bottomCard.Suit) {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Decides whether hand may be put on deck; hand[0] is the card that lands directly on the
        /// current top. A null or empty hand, a hand larger than HowManyCardsAtOnce, or a null deck
        /// is refused.
        /// </summary>
        public bool CanBePlaceCards(Deck deck, Card[] hand) {
            if (hand == null) {
                return false;
            }
            if (hand.Length == 0) {
                return false;
            }
            if (HowManyCardsAtOnce != -1 && hand.Length > HowManyCardsAtOnce) {
                return false;
            }

            if (deck != null) {
                List<Card> cardList = deck.CardList;
                Card currCard = deck.TopCard();
                int currIndex = deck.GetCardIndex(currCard);
                // Index the first hand card would take, one past the top. Example: 4 cards with
                // the top at index 3 gives 4, so the list checks below compare the hand with list
                // entries 4 onwards.
                int firstIndex = currIndex + 1;
                // Size after placement: with MaxCount 13, a deck of 11 and a hand of 3 gives 14,
                // which is refused.
                int count = cardList.Count + hand.Length;

                if (MaxCount != -1 && count > MaxCount) {
                    return false;
                }

                Card firstCard = hand[0];
                // Non-empty deck: the hand's first card must follow the top card by suit, by rank
                // (with the Ace/King wrap flags) and by face state.
                if (currCard != null) {
                    if (!GameUtil.IsSuitOrderMatch(currCard, firstCard, suitOrder)) {
                        return false;
                    }

                    if (!GameUtil.IsRankOrderMatch(currCard, firstCard, rankOrder, KingOnAce, AceOnKing)) {
                        return false;
                    }

                    if (!GameUtil.IsOpenOrderMatch(currCard, firstCard, openOrder)) {
                        return false;
                    }

                    if (checkHandWhenPlaceCards) {
                        if (!GameUtil.IsSuitOrderReady(hand, suitOrderForHand)) {
                            return false;
                        }
                        if (!GameUtil.IsRankOrderReady(hand, rankOrderForHand, KingOnAce, AceOnKing)) {
                            return false;
                        }
                        if (!GameUtil.IsOpenOrderReady(hand, openOrderForHand)) {
                            return false;
                        }
                    }

                    if (checkDeckWhenPlaceCards) {
                        // Only the cards already in the deck are checked here, not the hand being
                        // added.
                        Card[] cards = cardList.ToArray();

                        if (!GameUtil.IsSuitOrderReady(cards, suitOrderForDeck)) {
                            return false;
                        }
                        if (!GameUtil.IsRankOrderReady(cards, rankOrderForDeck, KingOnAce, AceOnKing)) {
                            return false;
                        }
                        if (!GameUtil.IsOpenOrderReady(cards, openOrderForDeck)) {
                            return false;
                        }
                    }

                    // List modes compare the hand with the list slice starting at firstIndex; a
                    // null list skips the check.
                    if (suitOrder == SuitOrder.UseSuitList && SuitList != null && !GameUtil.IsSuitOrderByList(SuitList.GetRange(firstIndex, (SuitList.Count - firstIndex)).ToArray(), hand)) {
                        return false;
                    }

                    if (rankOrder == RankOrder.UseRankList && RankList != null && !GameUtil.IsRankOrderByList(RankList.GetRange(firstIndex, (RankList.Count - firstIndex)).ToArray(), hand)) {
                        return false;
                    }

                    // UseMatchList tests only the first hand card against the top card through
                    // RankList.
                    if (rankOrder == RankOrder.UseMatchList && RankList != null && !GameUtil.IsRankOrderByMatch(hand[0], RankList, currCard)) {
                        return false;
                    }

                    if (openOrder == OpenOrder.UseOpenList && OpenList != null && !GameUtil.IsOpenOrderByList(OpenList.GetRange(firstIndex, (OpenList.Count - firstIndex)).ToArray(), hand)) {
                        return false;
                    }
                }
                else
                {
                    // Empty deck: the first card must not repeat a suit that another listed deck
                    // starts with, and it must meet the start requirements.
                    if (AlreadyFilledBySuit(deck, firstCard)) {
                        return false;
                    }

                    if (!GameUtil.IsSuitNeeded(firstCard, SuitStartWith)) {
                        return false;
                    }

                    if (!GameUtil.IsRankNeeded(firstCard, RankStartWith)) {
                        return false;
                    }

                    if (!GameUtil.IsOpenNeeded(firstCard, OpenStartWith)) {
                        return false;
                    }

                    if (checkHandWhenPlaceCards) {
                        if (!GameUtil.IsSuitOrderReady(hand, suitOrderForHand)) {
                            return false;
                        }
                        if (!GameUtil.IsRankOrderReady(hand, rankOrderForHand, KingOnAce, AceOnKing)) {
                            return false;
                        }
                        if (!GameUtil.IsOpenOrderReady(hand, openOrderForHand)) {
                            return false;
                        }
                    }

                    // The hand becomes the deck's first cards, so the full lists are compared from
                    // position 0. This branch does not apply the UseMatchList test or the
                    // deck-order checks.
                    if (suitOrder == SuitOrder.UseSuitList && SuitList != null && !GameUtil.IsSuitOrderByList(SuitList.ToArray(), hand)) {
                        return false;
                    }

                    if (rankOrder == RankOrder.UseRankList && RankList != null && !GameUtil.IsRankOrderByList(RankList.ToArray(), hand)) {
                        return false;
                    }

                    if (openOrder == OpenOrder.UseOpenList && OpenList != null && !GameUtil.IsOpenOrderByList(OpenList.ToArray(), hand)) {
                        return false;
                    }
                }

                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Reports MaxCount, so -1 means no limit.
        /// </summary>
        public int HowManyCardsCanBePlaced() {
            return MaxCount;
        }

        /// <summary>
        /// Checks card where it currently sits in its deck's own list.
        /// </summary>
        public bool IsCorrectSourceSet(Deck deck,  Card card) {
            if (deck != null) {
                return IsCorrectPlace(deck, deck.CardList, card);
            }
            return false;
        }

        /// <summary>
        /// Copies the deck's cards and appends hand, so deck.CardList itself is unchanged. It then
        /// checks hand[0] at the position it would take, which needs hand to hold at least one
        /// card.
        /// </summary>
        public bool IsCorrectTargetSet(Deck deck, Card[] hand) {
            if (deck != null) {
                List<Card> myList = new List<Card>(deck.CardList);
                myList.AddRange(hand);
                return IsCorrectPlace(deck, myList, hand[0]);
            }
            return false;
        }
    }
}
