/*
 * Mirrors a deck's picked flag onto a mark sprite and its shadow every frame, so the mark is
 * visible only while that deck is picked.
 */
using UnityEngine;

namespace CardGameSystem
{
    public class HoldMark : MonoBehaviour
    {
        public Deck deck;

        SpriteRenderer spriteRenderer;
        SpriteRenderer shadowRenderer;

        //-----------------------------------------------------
        //-----------------------------------------------------
        void Awake()
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
            // Expects the shadow to be the first child, carrying its own SpriteRenderer.
            shadowRenderer = transform.GetChild(0).GetComponent<SpriteRenderer>();
        }

        //-----------------------------------------------------
        //-----------------------------------------------------
        void Update()
        {
            spriteRenderer.enabled = deck.Picked;
            shadowRenderer.enabled = deck.Picked;
        }
    }
}
