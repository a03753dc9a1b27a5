/*
 * Sizes a UI Image shadow to the number of cards resting in its deck. UpdateState reads
 * Deck.GetInsideCount and grows the RectTransform offsets from zero toward maxSize and minSize as
 * the pile fills.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CardGameSystem
{
    public class DeckShadow : MonoBehaviour
    {
        Image image;
        RectTransform rt;
        public Deck deck;


        public Vector2 maxSize = new Vector2( 10, 0 );
        public Vector2 minSize = new Vector2( 0, 5 );

        public int maxCount = 52;

        void Awake()
        {
            image = GetComponent<Image>();
            rt = GetComponent<RectTransform>();
        }

        public void UpdateState()
        {
            float count = deck.GetInsideCount();

            if( count > 1.0f )
            {
                image.enabled = true;
                // The rate is count / maxCount + 0.25, clamped to 0..1. With maxCount 52, 2 cards
                // give about 0.29 and 39 or more give 1, while fewer than two cards hide the
                // image.
                float rate = Mathf.Clamp(count / maxCount + 0.25f , 0 , 1  );

                rt.offsetMax = Vector2.Lerp( Vector2.zero , maxSize , rate  );

                rt.offsetMin = Vector2.Lerp( Vector2.zero , minSize , rate  );

            }
            else
            {
                image.enabled = false;
            }
        }
    }


}
