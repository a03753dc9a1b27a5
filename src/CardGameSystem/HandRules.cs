using UnityEngine;

namespace CardGameSystem
{
    /// <summary>
    /// Rule component that decides which run of cards a touch on a pile picks up. It permits any
    /// placement and only checks the pick.
    /// </summary>
    public class HandRulePickCards : MonoBehaviour, IHandRules
    {
        /// <summary>
        /// How many cards picked from top when player touches a card
        /// </summary>
        [Header("Pick Properties")]
        public int HowManyCardsCanPicked = -1;
        /// <summary>
        /// If enabled, cards put face up can be taken
        /// </summary>
        public bool canTakeOpenedCards = true;
        /// <summary>
        /// If enabled, cards put face down can be taken
        /// </summary>
        public bool canTakeClosedCards = false;
        /// <summary>
        /// If enabled, touching top card will make it selected
        /// </summary>
        public bool CanPickFromTop = true;
        /// <summary>
        /// If enabled, touching bottom card will make it selected
        /// </summary>
        public bool CanPickFromBottom = false;
        /// <summary>
        /// If enabled, touching middle card will make it selected
        /// </summary>
        public bool CanPickFromMiddle = false;
        /// <summary>
        /// If enabled, touching a card that cannot be picked selects the bottom card instead
        /// </summary>
        public bool AutoPickBottom = false;

        /// <summary>
        /// When enabled, a King may follow an Ace in the rank order check of the picked run.
        /// </summary>
        public bool KingOnAce = false;

        /// <summary>
        /// When enabled, an Ace may follow a King in the rank order check of the picked run.
        /// </summary>
        public bool AceOnKing = false;

        /// <summary>
        /// Number for comparation
        /// </summary>
        public NumberCompare numberCompare;

        /// <summary>
        /// Options for suit order
        /// </summary>
        [Header("Order Properties")]
        public SuitOrder suitOrder = SuitOrder.Any;

        /// <summary>
        /// Options for rank order
        /// </summary>
        public RankOrder rankOrder = RankOrder.Any;

        /// <summary>
        /// Pick position
        /// </summary>
        private enum PickPosition
        {
            Top = 0,
            Middle = 1,
            Bottom = 2
        }

        /// <summary>
        /// Can be placed on another target, check only target
        /// </summary>
        /// <param name="sourceDeck">Source Deck</param>
        /// <param name="targetDeck">Target Deck</param>
        /// <param name="cards">Source Cards</param>
        /// <returns>True if cards can be placed on this deck</returns>
        public bool CanBePlacedOnTarget(Deck sourceDeck, Deck targetDeck, Card[] cards)
        {
            // Placement is never restricted by this rule, so the target deck's own rules decide.
            return true;
        }

        /// <summary>
        /// Can be taken cards
        /// </summary>
        /// <param name="target">Source deck</param>
        /// <param name="card">Selected card</param>
        /// <param name="cards">If this card can be moved cards</param>
        /// <returns>True if holder want to take cards</returns>
        public bool CanBeTakeCards(Deck source, Card card, out Card[] cards)
        {
            // An empty pile or a pick limit of zero always yields no cards.
            if(source.Count > 0 && this.HowManyCardsCanPicked != 0 )
            {
                // Any card that is neither the top nor the bottom card counts as middle.
                PickPosition touchedPosition = PickPosition.Middle;
                if(source.BottomCard() == card)
                {
                    touchedPosition = PickPosition.Bottom;
                }
                // This check runs after the bottom check, so a single-card pile counts as Top.
                if (source.TopCard() == card)
                {
                    touchedPosition = PickPosition.Top;
                }
                switch (touchedPosition)
                {
                    case PickPosition.Top:
                        if (!CanPickFromTop)
                        {
                            // With AutoPickBottom the pick is redirected to the bottom card
                            // without checking CanPickFromBottom.
                            if (AutoPickBottom)
                            {
                                touchedPosition = PickPosition.Bottom;
                                card = source.BottomCard();
                            }
                            else
                            {
                                cards = null;
                                return false;
                            }
                        }
                        break;
                    // Touching the bottom card is never redirected, it is either allowed or
                    // rejected.
                    case PickPosition.Bottom:
                        if (!CanPickFromBottom)
                        {
                            cards = null;
                            return false;
                        }
                        break;
                    case PickPosition.Middle:
                        if (!CanPickFromMiddle)
                        {
                            if (AutoPickBottom)
                            {
                                touchedPosition = PickPosition.Bottom;
                                card = source.BottomCard();
                            }
                            else
                            {
                                cards = null;
                                return false;
                            }
                        }
                        break;
                }
                // How many cards left
                int howManyCardsLeft = source.GetCardsLeft(card);
                // How many cards could be picked from that one
                int pickCount = Mathf.Clamp(howManyCardsLeft, 0, ((HowManyCardsCanPicked != -1)?HowManyCardsCanPicked:1000));
                // Get cards from position
                Card[] tmpCards = source.GetCardsWithCount(card, pickCount);

                // Every check must pass on the same run. A clamped run that is shorter than the
                // cards above the touched card is still checked only as the cards actually taken.
                if (tmpCards != null && tmpCards.Length > 0
                    && 
                    GameUtil.IsNeededCardCount(tmpCards, numberCompare, pickCount)
                    && 
                    GameUtil.IsRankOrderReady(tmpCards, rankOrder, this.KingOnAce, this.AceOnKing)
                    &&
                    GameUtil.IsSuitOrderReady(tmpCards, suitOrder)
                    &&
                    GameUtil.IsOpenStateReady(tmpCards, this.canTakeClosedCards, this.canTakeOpenedCards)
                    )
                {
                    // Pick these cards
                    cards = tmpCards;
                    return true;
                }
            }
            cards = null;
            return false;
        }

    }
    /// <summary>
    /// Allows taking the touched card and everything above it only when ranks drop by one per card
    /// towards the top, for example 9, 8, 7.
    /// </summary>
    public class HandRuleRankUpOnTop : MonoBehaviour, IHandRules
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public HandRuleRankUpOnTop()
        {
        }
        /// <summary>
        /// Can be taken cards
        /// </summary>
        /// <param name="target">Source deck</param>
        /// <param name="card">Selected card</param>
        /// <param name="cards">If this card can be moved cards</param>
        /// <returns>True if holder want to take cards</returns>
        public bool CanBeTakeCards(Deck target, Card card, out Card[] cards)
        {
            if (target.Count > 0)
            {
                Card[] cardList = target.GetCardsFromTop(card);
                // The run starts at the touched card's own rank, so the first card always matches.
                int nextRank = card.Rank;
                foreach (Card cardInList in cardList)
                {
                    if(cardInList.Rank != nextRank)
                    {
                        cards = null;
                        return false;
                    }
                    // Each following card must be exactly one rank lower. No wrap between King and
                    // Ace is allowed here.
                    nextRank--;
                }
                cards = cardList;
                return true;
            }
            cards = null;
            return false;
        }
        /// <summary>
        /// Can be placed on another target, check only target
        /// </summary>
        /// <param name="sourceDeck">Source Deck</param>
        /// <param name="targetDeck">Target Deck</param>
        /// <param name="cards">Source Cards</param>
        /// <returns>True if cards can be placed on this deck</returns>
        public bool CanBePlacedOnTarget(Deck sourceDeck, Deck targetDeck, Card[] cards)
        {
            // Placement is never restricted by this rule.
            return true;
        }
    }
    /// <summary>
    /// Check if taken cards from decks same suit on top
    /// </summary>
    public class HandRuleSameSuitOnTop : MonoBehaviour, IHandRules
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public HandRuleSameSuitOnTop()
        {
        }
        /// <summary>
        /// Can be placed on another target, check only target
        /// </summary>
        /// <param name="sourceDeck">Source Deck</param>
        /// <param name="targetDeck">Target Deck</param>
        /// <param name="cards">Source Cards</param>
        /// <returns>True if cards can be placed on this deck</returns>
        public bool CanBePlacedOnTarget(Deck sourceDeck, Deck targetDeck, Card[] cards)
        {
            // Placement is never restricted by this rule.
            return true;
        }
        /// <summary>
        /// Can be taken cards
        /// </summary>
        /// <param name="target">Source deck</param>
        /// <param name="card">Selected card</param>
        /// <param name="cards">If this card can be moved cards</param>
        /// <returns>True if holder want to take cards</returns>
        public bool CanBeTakeCards(Deck target, Card card, out Card[] cards)
        {
            if (target.Count > 0)
            {
                // The top card is the reference suit, so taking the top card alone always passes.
                Card topCard = target.TopCard();
                Card[] targetCards = target.GetCardsFromTop(card);
                foreach (Card checkCard in targetCards)
                {
                    if(topCard.Suit != checkCard.Suit)
                    {
                        cards = null;
                        return false;
                    }
                }
                cards = targetCards;
                return true;
            }
            cards = null;
            return false;
        }
    }
}
