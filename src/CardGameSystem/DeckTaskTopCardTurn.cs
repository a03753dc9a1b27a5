/*
 * Keeps the top card of the deck on this GameObject in the face state set by State, turning it
 * through GameControl when it differs. IsDone reports done in several cases: nothing to enforce, a
 * blocked IDeckBlocker on the deck, an empty deck, or a top card in the required state.
 * DeckTaskAutoFill also reads State to turn cards as it moves them.
 */
using UnityEngine;

namespace CardGameSystem {
    public class DeckTaskTopCardTurn : MonoBehaviour, IDeckTask {

        public enum TurnState {
            None,
            NeedOpened,
            NeedClosed
        }

        public TurnState State = TurnState.None;
        public bool TurnAutomatically = true;

        private Deck deck;

        private IDeckBlocker blocker = null;

        private void Awake() {
            deck = GetComponent<Deck>();
            // The blocker is optional; without one, IsDone looks only at the top card.
            blocker = deck.GetComponent<IDeckBlocker>();
        }

        public void DoTask() {
            // A locked deck is left untouched, so the turn waits for a later call.
            if (deck.Locked) {
                return;
            }
            if (State != TurnState.None && deck != null && TurnAutomatically) {
                Card topCard = deck.TopCard();
                if (topCard != null) {
                    switch (State) {
                        case TurnState.NeedClosed: if (topCard.State == CardTurnState.Open) GameControl.TurnCard(topCard); break;
                        case TurnState.NeedOpened: if (topCard.State == CardTurnState.Close) GameControl.TurnCard(topCard); break;
                        default: break;
                    }
                }
            }
        }

        public bool IsDone() {
            if (State != TurnState.None && deck != null && TurnAutomatically) {
                if (blocker != null) {
                    if (blocker.IsBlocked()) {
                        return true;
                    }
                }
                Card topCard = deck.TopCard();
                if (topCard != null) {
                    switch (State) {
                        case TurnState.NeedClosed: return topCard.State == CardTurnState.Close;
                        case TurnState.NeedOpened: return topCard.State == CardTurnState.Open;
                        default: break;
                    }
                }
            }
            return true;
        }
    }
}
