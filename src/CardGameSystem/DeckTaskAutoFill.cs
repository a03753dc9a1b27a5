/*
 * Refills the deck on this GameObject one card at a time, taking the top card of the first
 * unlocked, non-empty source deck. It stops when the target's card count satisfies the Compare
 * test against HowManyCards. The first move raises the lock count of each deck in lockDecks, and
 * IsDone lowers them again once the fill is complete. The processing flag pairs each lock with one
 * unlock. A DeckTaskTopCardTurn on the target decides whether a card is turned during its move.
 */
using UnityEngine;

namespace CardGameSystem {
    public class DeckTaskAutoFill : MonoBehaviour, IDeckTask {

        [Header("Fill properties")]
        public Deck[] fromDecks;
        public Deck[] lockDecks;

        public int HowManyCards = 1;
        public float WaitTime = 0.1f;
        public float TaskTime = 0.5f;

        private bool processing = false;
        public NumberCompare Compare;
        /// <summary>
        /// Public and only read here; IsDone waits for it to be zero.
        /// </summary>
        public int taskCount = 0;
        private Deck targetDeck;

        private void Awake() {
            targetDeck = GetComponent<Deck>();
        }

        private void LockDecks() {
            processing = true;
            if (lockDecks != null) {
                foreach (Deck deck in lockDecks) {
                    deck.IncLockCount();
                }
            }
        }

        private void UnlockDecks() {
            if (processing) {
                processing = false;
                if (lockDecks != null) {
                    foreach (Deck deck in lockDecks) {
                        deck.DecLockCount();
                    }
                }
            }
        }

        public void DoTask() {
            // Nothing moves while the target is locked. Each call moves at most one card, so
            // filling up to the count takes repeated calls.
            if (targetDeck.Locked) {
                return;
            }
            if (fromDecks != null) { 
                // A satisfied comparison means the target already holds enough cards, so nothing
                // is moved.
                if (!GameUtil.CompareValue(targetDeck.Count, HowManyCards, Compare)) {
                    foreach (Deck fromDeck in fromDecks) {
                        if (fromDeck.Locked) {
                            continue;
                        }
                        if (fromDeck.Count > 0) {
                            Card topCard = fromDeck.TopCard();
                            CardTurnDirection direction = CardTurnDirection.None;
                            DeckTaskTopCardTurn cardRule = targetDeck.GetComponent<DeckTaskTopCardTurn>();
                            if (cardRule != null) {
                                switch (cardRule.State) {
                                    // The card is turned with the Right direction during the move
                                    // when its face state conflicts with the target's
                                    // DeckTaskTopCardTurn state.
                                    case DeckTaskTopCardTurn.TurnState.NeedClosed:
                                        if (topCard.State == CardTurnState.Open) {
                                            direction = CardTurnDirection.Right;
                                        }
                                        break;
                                    case DeckTaskTopCardTurn.TurnState.NeedOpened:
                                        if (topCard.State == CardTurnState.Close) {
                                            direction = CardTurnDirection.Right;
                                        }
                                        break;
                                    default: 
                                        break;
                                }
                            }

                            GameControl.MoveCard(fromDeck, targetDeck, topCard, direction);
                            // LockDecks runs only on the first move, so UnlockDecks releases each
                            // deck exactly once when IsDone reports completion.
                            if (!processing) {
                                LockDecks();
                            }
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sums the source decks' counts; it expects fromDecks to be set, whereas DoTask tests it
        /// for null.
        /// </summary>
        private bool HasCards() {
            int sum = 0;
            foreach (Deck fromDeck in fromDecks) {
                sum += fromDeck.Count;
            }
            return sum > 0;
        }

        public bool IsDone() {
            int targetCount = targetDeck.Count;
            // While the sources still hold cards, the fill is done once the target meets the
            // comparison and taskCount is zero. With empty sources no more cards can arrive, so
            // only taskCount matters.
            bool done = HasCards() ? GameUtil.CompareValue(targetCount, HowManyCards, Compare) && taskCount == 0 : taskCount == 0;
            // UnlockDecks acts only after a move set processing, so a fill that never moved a card
            // releases nothing.
            if (done) {
                UnlockDecks();
            }
            return done;
        }
    }
}
