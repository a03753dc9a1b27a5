/*
 * Collects every rule component on its GameObject in Awake and combines them. Placement, target,
 * solvable and solved queries pass only when every collected rule agrees, and an empty collection
 * passes. CanBeTakeCards also has to choose which cards are picked up, so an empty hand-rule
 * collection refuses. The lists are filled in Awake, so the queries depend on it having run.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CardGameSystem {

    public class DeckRuleComparer : MonoBehaviour {

        [Header("Automated options")]
        public Deck AutoTarget;
        public CardTurnDirection AutoDirection;
        public bool SwapUndoCards = false;

        [Header("Card touch rules")]
        public bool CanBeDragged = true;
        public bool CanBeClicked = true;
        public bool LaunchCardPickFailed = true;

        [Header("Deck Rules")]
        public int HowManyCardsCanBePlaced = 0;

        private List<IDeckRules> deckRules;
        private List<IHandRules> handRules;
        private List<IDeckAutoSolvable> autoRules;
        private List<IDeckSolved> solvedRules;

        public IDeckRules[] GetDeckRules() {
            return deckRules.ToArray();
        }

        public IHandRules[] GetHandRules() {
            return handRules.ToArray();
        }

        public IDeckAutoSolvable[] GetAutoRules() {
            return autoRules.ToArray();
        }

        /// <summary>
        /// GetComponents finds components on this same GameObject only; the lists stay null until
        /// this runs.
        /// </summary>
        void Awake() {
            deckRules = new List<IDeckRules>(GetComponents<IDeckRules>());
            handRules = new List<IHandRules>(GetComponents<IHandRules>());
            autoRules = new List<IDeckAutoSolvable>(GetComponents<IDeckAutoSolvable>());
            solvedRules = new List<IDeckSolved>(GetComponents<IDeckSolved>());
        }

        public bool CanBePlaceCards(Deck deck, Card[] hand) {
            if (deckRules != null) {
                foreach (IDeckRules rule in deckRules) {
                    if (!rule.CanBePlaceCards(deck, hand)) {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Returns 0 if either value is 0, and otherwise whichever value has the smaller magnitude,
        /// keeping its sign. MinValue(-3, 5) gives -3, and on equal magnitudes v2 is returned.
        /// </summary>
        private int MinValue(int v1, int v2) {
            if (v1 == 0 || v2 == 0) {
                return 0;
            }

            int v1a = Mathf.Abs(v1);
            int v2a = Mathf.Abs(v2);

            if (v1a < v2a) {
                return v1;
            }
            else {
                return v2;
            }
        }

        /// <summary>
        /// Every hand rule must accept card, and the shortest card set among them is appended to
        /// picked. Example: rules offering 3 and 1 cards pick the 1-card set. An empty rule list
        /// leaves minCards null and returns false, as does a null picked.
        /// </summary>
        public bool CanBeTakeCards(Deck deck,  Card card, List<Card> picked) {
            if (handRules != null) 
            {
                int minRulesCount = 0;
                Card[] currentCards = null;
                Card[] minCards = null;
                foreach (IHandRules rule in handRules) {
                    if (rule.CanBeTakeCards(deck, card, out currentCards)) {
                        // A minRulesCount of 0 means nothing has been chosen yet, so a zero-length
                        // set is replaced by the next accepted set.
                        if (currentCards.Length < minRulesCount || minRulesCount == 0) {
                            minCards = currentCards;
                            minRulesCount = currentCards.Length;
                        }
                    }
                    else {
                        return false;
                    }
                }

                if (picked != null && minCards != null) {
                    picked.AddRange(minCards);
                    return true;
                }

                return false;
            }

            // Reached only while handRules is null, before Awake; the cards GetCardsFromTop
            // returns for card are then taken.
            if (picked != null) {
                picked.AddRange(deck.GetCardsFromTop(card));
            }

            return true;
        }

        public bool CanBePlacedOnTarget(Deck sourceDeck, Deck targetDeck, Card[] hand) {
            if (handRules != null) {
                foreach (IHandRules rule in handRules) {
                    if (!rule.CanBePlacedOnTarget(sourceDeck, targetDeck, hand)) {
                        return false;
                    }
                }
            }
            return true;
        }

        public bool IsSolvable(Deck deck) {
            if (autoRules != null) {
                foreach (IDeckAutoSolvable autoSolver in autoRules) {
                    if (!autoSolver.IsSolvable(deck)) {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Reads solvedRules without a null test, so it must be called after Awake.
        /// </summary>
        public bool IsSolved(Deck deck)  {
            foreach (IDeckSolved solved in solvedRules) {
                if (!solved.IsSolved(deck)) {
                    return false;
                }
            }
            return true;
        }
    }
}
