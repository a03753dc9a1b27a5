/*
 * Shows a lock sprite over its parent Deck while that deck is locked, polling Deck.Locked every
 * frame.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

namespace CardGameSystem
{
    public class Lock : MonoBehaviour
    {
        SpriteRenderer spriteRenderer;

        private void Awake()
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
            // The object must have a parent; the Deck is read from that parent.
            this.deck = transform.parent.gameObject.GetComponent<Deck>();
        }

        public bool Draw
        {
            set {
                spriteRenderer.enabled = value;
                // Set on every write so the lock draws above anything with a lower sorting order.
                spriteRenderer.sortingOrder = 1000;
            }
        }

        public Deck deck;
        private void Update()
        {
            if (deck != null)
            {
                this.Draw = deck.Locked;
            }
            
        }
    }
}
