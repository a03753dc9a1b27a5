/*
 * Implements the card input handler with no behavior: each callback is empty, input is always
 * allowed, and DealMore always returns false, so clicks go on to its empty Click.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace CardGameSystem
{
    public class CardGameControl : MonoBehaviour, ICardInputHandler
    {
        public void Click(Card card, PointerEventData data)
        {
        }

        public void Drag(Card card, PointerEventData data)
        {
        }

        public void DragBegan(Card card, PointerEventData data)
        {
        }

        public void DragEnded(Card card, PointerEventData data)
        {
        }

        public void Drop(Card card, PointerEventData data)
        {
        }

        public bool IsInputAllowed()
        {
            return true;
        }

        public bool DealMore(Deck deck, PointerEventData eventData)
        {
            return false;
        }
    }
}
