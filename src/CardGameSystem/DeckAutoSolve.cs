/*
 * Two components that each look through the decks in decksToSolve for the longest run of cards
 * that can move onto their own Deck, then queue one move for it. Each finds its Deck in Awake, so
 * DoSolve and IsReady depend on Awake having run first. A DoSolve call queues at most one
 * CardTaskTouch on TaskManager. IsReady only passes on the target's IsSolved result.
 * DeckAutoSolveSuits also requires GameUtil.IsNeededSuit to accept the run's first card, the card
 * below it and the target's top card.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CardGameSystem
{
    /// <summary>
    /// Check by basic game rules, all cards must be opened
    /// </summary>
    public class DeckAutoSolveBasicGame : MonoBehaviour, IDeckAutoSolve
    {
        /// <summary>
        /// Decks to check
        /// </summary>
        public Deck[] decksToSolve;

        /// <summary>
        /// The Deck on this GameObject, used as the destination for every move found by DoSolve.
        /// </summary>
        Deck targetDeck;
        /// <summary>
        /// Constructor
        /// </summary>
        public DeckAutoSolveBasicGame()
        {

        }
        /// <summary>
        /// Initalize
        /// </summary>
        private void Awake()
        {
            // DoSolve and IsReady dereference targetDeck, so this must run before either is
            // called.
            this.targetDeck = GetComponent<Deck>();
        }
        /// <summary>
        /// Do solve
        /// </summary>
        public void DoSolve()
        {
            // Best candidate so far; it stays null when nothing fits, and then no task is queued.
            Deck selectedDeck = null;
            Card[] selectedCards = null;
            int selectedIndex = -1;
            // Starting at 0 means any non-empty run can win; for runs of 2, 3 and 3 cards, the
            // first 3-card run is kept because the check below uses a strict greater-than.
            int totalCount = 0;
            // Reused buffer, cleared before each CanBeTakeCards call that fills it.
            List<Card> cardList = new List<Card>();
            foreach (Deck deck in decksToSolve)
            {
                // A deck is never asked to move cards onto itself.
                if (deck != targetDeck)
                {
                    for (int i = 0; i < deck.Count; i++)
                    {
                        Card card = deck[i];
                        cardList.Clear();
                        if (deck.CanBeTakeCards(card, cardList))
                        {
                            int cardsLeft = deck.GetCardsLeft(card);
                            // A true result with an empty list is not treated as a move.
                            if (cardList.Count > 0)
                            {
                                // The run offered to the target comes from GetCardsFromTop(i);
                                // cardList only gates whether position i is considered.
                                Card[] cards = deck.GetCardsFromTop(i);
                                if (this.targetDeck.CanBePlaceCards(cards))
                                {
                                    // Found something
                                    if (cards.Length > totalCount)
                                    {
                                        selectedCards = cards;
                                        totalCount = cards.Length;
                                        selectedDeck = deck;
                                        selectedIndex = i;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Do tasks
            if (selectedDeck != null)
            {
                // DoSolve changes no deck directly; it hands the chosen source and cards to a task
                // queued on TaskManager.
                CardTaskTouch task = new CardTaskTouch(null);
                task.Setup(selectedDeck, selectedCards);
                task.SetTarget(this.targetDeck);
                TaskManager.Instance.AddTask(task);
            }
        }
        /// <summary>
        /// Target deck has given all cards
        /// </summary>
        /// <returns>Returns true if solved</returns>
        public bool IsReady()
        {
            return targetDeck.IsSolved();
        }
    }
    /// <summary>
    /// Suit Relation + Single Card
    /// </summary>
    public class DeckAutoSolveSuits : MonoBehaviour, IDeckAutoSolve
    {
        /// <summary>
        /// Decks to check
        /// </summary>
        public Deck[] decksToSolve;

        Deck targetDeck;
        /// <summary>
        /// Constructor
        /// </summary>
        public DeckAutoSolveSuits()
        {

        }
        /// <summary>
        /// Initalize
        /// </summary>
        private void Awake()
        {
            this.targetDeck = GetComponent<Deck>();
        }
        /// <summary>
        /// Do solve
        /// </summary>
        public void DoSolve()
        {
            Deck selectedDeck = null;
            Card[] selectedCards = null;
            int selectedIndex = -1;
            int totalCount = 0;
            List<Card> cardList = new List<Card>();
            foreach (Deck deck in decksToSolve)
            {
                if (deck != targetDeck)
                {
                    for (int i = 0; i < deck.Count; i++)
                    {
                        // The card just below position i in the source deck, or null when i is 0,
                        // passed to the suit check.
                        Card prevCard = (i > 0 ? deck[i-1] : null);
                        Card card = deck[i];
                        cardList.Clear();
                        // Combines the take check and the non-empty list check into one condition.
                        if (deck.CanBeTakeCards(card, cardList) && cardList.Count > 0)
                        {
                            Card[] cards = deck.GetCardsFromTop(i);
                            if (this.targetDeck.CanBePlaceCards(cards))
                            {
                                // The target's current top card, the other input to the suit
                                // check.
                                Card target = targetDeck.TopCard();
                                // A run must pass the suit check and be longer than the current
                                // best; equal lengths keep the earlier run.
                                if (GameUtil.IsNeededSuit(cards[0],prevCard,target) && cards.Length > totalCount)
                                {
                                    selectedCards = cards;
                                    totalCount = cards.Length;
                                    selectedDeck = deck;
                                    selectedIndex = i;
                                }
                            }
                        }
                    }
                }
            }

            // Do tasks
            if (selectedDeck != null)
            {
                // Queued the same way as in DeckAutoSolveBasicGame.
                CardTaskTouch task = new CardTaskTouch(null);
                task.Setup(selectedDeck, selectedCards);
                task.SetTarget(this.targetDeck);
                TaskManager.Instance.AddTask(task);
            }
        }
        /// <summary>
        /// Target deck has given all cards
        /// </summary>
        /// <returns>Returns true if solved</returns>
        public bool IsReady()
        {
            return targetDeck.IsSolved();
        }
    }
}
