using UnityEngine;
using UnityEngine.UI;

namespace CardGameSystem
{
    /// <summary>
    /// Turn deck if pack deck is empty
    /// </summary>
    public class PackRuleTurnDeck : MonoBehaviour, IPackRules, IDeckReset
    {
        public Deck TurnSourceDeck;
        private Deck deck;
        /// <summary>
        /// When set, turning is allowed only after this deck has been emptied.
        /// </summary>
        public bool NeedToBeEmpty = true;
        /// <summary>
        /// Maximum number of turns. -1 means unlimited.
        /// </summary>
        public int TurnCount = 2;
        public Image Image;
        public Sprite[] Sprites;
        public Color[] Colors;
        public int howManyCardsTurned = -1;

        private void Awake()
        {
            deck = GetComponent<Deck>();
            // The turn counter lives in a deck parameter so Reset and other components read the
            // same value.
            deck.SetParameter("PackRuleTurned", 0);
            SetImageState();
        }

        private Color SetColor(Color c, float a)
        {
            return new Color(c.r,c.g,c.b,a);
        }
        /// <summary>
        /// Update image color and sprite by turn state
        /// </summary>
        public void SetImageState()
        {
            int index = 0;
            // Only the first color is used. Without colors, half-transparent black is used.
            Color c = ((Colors != null && index < Colors.Length) ? Colors[index] : SetColor( Color.black,0.5f));
            if (Image != null && Sprites != null)
            {
                Image.color = c;
                // With one sprite the image hides once turns run out. With more sprites, the
                // second sprite marks no turns left and at least two sprites are required.
                if (Sprites.Length == 1)
                {
                    Image.sprite = Sprites[0];
                    Image.gameObject.SetActive(HasTurns());
                }
                else
                {
                    Image.gameObject.SetActive(true);
                    Sprite s = (HasTurns() ? Sprites[0] : Sprites[1]);
                    Image.sprite = s;
                }
            }
        }
        /// <summary>
        /// Reset
        /// </summary>
        public void Reset()
        {
            if (deck != null)
            {
                deck.SetParameter("PackRuleTurned", 0);
            }
            return;
        }
        /// <summary>
        /// Can be turned
        /// </summary>
        /// <returns>True if can be turned</returns>
        public bool CanBeTurned()
        {
            if (TurnSourceDeck != null)
            {
                if (TurnSourceDeck.Count == 0)
                    return false;
                // The source must hold cards, this deck must be empty if required, and the turn
                // limit must not be reached.
                if (NeedToBeEmpty && deck.Count > 0)
                    return false;
                // Has turn limit
                int turnCount = deck.GetParameter("PackRuleTurned");
                // Example: TurnCount 2 with counter 2 blocks the turn, while counter 1 still
                // allows it.
                if (TurnCount != -1 && turnCount >= TurnCount)
                    return false;
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks only the turn limit, without looking at deck contents. This is what drives the
        /// image state.
        /// </summary>
        public bool HasTurns()
        {
            // Has turn limit
            int turnCount = deck.GetParameter("PackRuleTurned");
            if (TurnCount != -1 && turnCount >= TurnCount)
                return false;
            return true;
        }

        /// <summary>
        /// How many cards when turned
        /// </summary>
        /// <returns>Card count</returns>
        public int HowManyCardsTurned()
        {
            return howManyCardsTurned;
        }

        /// <summary>
        /// Get turn source deck
        /// </summary>
        /// <returns>Source turn deck</returns>
        public Deck TurnSource()
        {
            return TurnSourceDeck;
        }

        /// <summary>
        /// Add turn count
        /// </summary>
        /// <param name="count">Counter value</param>
        public void Turn(int count)
        {
            // The counter is increased by the given amount, not set to it.
            deck.AddParameter("PackRuleTurned", (count));
        }

        // Update is called once per frame
        void Update()
        {
            // The image is refreshed every frame so it follows counter changes made elsewhere.
            SetImageState();
        }
    }
}
