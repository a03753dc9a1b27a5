/*
 * Exposes the world size of the SpriteRenderer on its GameObject, fetched again whenever the
 * component is enabled.
 */
using UnityEngine;

namespace CardGameSystem
{
    public class TableauLayoutDeck : MonoBehaviour
    {
        public SpriteRenderer spriteRenderer;
        private void OnEnable()
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
        }

        public Vector2 Size
        {
            get{return spriteRenderer.bounds.size;}
        }
    }
}
