/*
 * Draws a card's shadow as a sprite beneath the parent CardSprite. Initialize must run first, and
 * CardSprite.Awake calls it. It caches the renderer, records the sprite's starting colour plus a
 * fully transparent copy, and finds the parent card. Alpha then blends between those two colours.
 * UpdateState, reached through CardSprite.UpdateShadowState, keeps the shadow one sorting layer
 * below the card and at a fixed offset from it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CardGameSystem {
    public class CardSpriteShadow : MonoBehaviour {

        SpriteRenderer spriteRenderer;
        CardSprite cardSprite;

        /// <summary>
        /// Holds the transparent end of the Alpha blend at index 0 and the original colour at index
        /// 1. Both are filled by Initialize.
        /// </summary>
        Color[] colors = new Color[2];
        float alpha = 1.0f;

        public Sprite Sprite {
            set { spriteRenderer.sprite = value; }
            get { return spriteRenderer.sprite; }
        }

        public int SortingOrder {
            set { spriteRenderer.sortingOrder = value; }
            get { return spriteRenderer.sortingOrder; }
        }

        public bool Draw {
            set { spriteRenderer.enabled = value; }
            get { return spriteRenderer.enabled; }
        }

        public Color Color {
            set { spriteRenderer.color = value; }
            get { return spriteRenderer.color; }
        }

        /// <summary>
        /// The stored alpha picks a point between the two colours captured in Initialize. For
        /// example, 0.5 gives the original RGB at half of its original opacity.
        /// </summary>
        public float Alpha {
            set {
                alpha = value;
                Color = Color.Lerp(colors[0], colors[1], alpha);
            }
            get { return alpha; }
        }

        public Vector3 Position {
            set { transform.position = value; }
            get { return transform.position; }
        }

        public float Angle {
            set { transform.rotation = Quaternion.Euler(0f, 0f, value); }
            get { return transform.rotation.eulerAngles.z; }
        }

        public Texture2D smokeTexture {
            set {
                spriteRenderer.material.SetTexture("_SmokeTex", value);
            }

            get {
                return spriteRenderer.material.GetTexture("_SmokeTex") as Texture2D;
            }
        }

        public float PlasmaSpeed {
            set { spriteRenderer.material.SetFloat("_plasmaSpeed", value); }
            get { return spriteRenderer.material.GetFloat("_plasmaSpeed"); }
        }

        public float PlasmaAlpha {
            set { spriteRenderer.material.SetFloat("_plasmaAlpha", value); }
            get { return spriteRenderer.material.GetFloat("_plasmaAlpha"); }
        }

        public Vector4 SpriteUVs {
            set {
                spriteRenderer.material.SetVector("_texRect", value);
            }
        }

        public void SetSpriteUVs() {
            var s = spriteRenderer.sprite;
            Vector2 min = new Vector2(float.MaxValue, float.MaxValue);
            Vector2 max = new Vector2(float.MinValue, float.MinValue);
            for (int i = 0; i < s.uv.Length; i++) {
                min = Vector2.Min(min, s.uv[i]);
                max = Vector2.Max(max, s.uv[i]);
            }

            SpriteUVs = new Vector4(min.x, min.y, max.x, max.y);
        }

        /// <summary>
        /// The colours are captured from whatever colour the renderer has at this moment, so later
        /// changes to Color move the Alpha blend away from it. The CardSprite is looked up on the
        /// direct parent only.
        /// </summary>
        public void Initialize() {
            spriteRenderer = GetComponent<SpriteRenderer>();
            colors[0] = new Color(Color.r, Color.g, Color.b, 0f);
            colors[1] = Color;

            cardSprite = transform.parent.GetComponent<CardSprite>();
            if (cardSprite != null) {
                // One below the card's order keeps the shadow drawn behind its card.
                SortingOrder = cardSprite.SortingOrder - 1;
            }
            SetSpriteUVs();
        }

        /// <summary>
        /// The sorting order is refreshed every call because the card's order can change while
        /// cards are dragged or dealt.
        /// </summary>
        public void UpdateState() {
            if (cardSprite != null) {
                SortingOrder = cardSprite.SortingOrder - 1;
            }

            // The Lerp uses t = 1.0, so the shadow always sits at the parent's position plus (8,
            // -8, 0).
            transform.position = transform.parent.position + Vector3.Lerp(new Vector3(0, 0, 0), new Vector3(8, -8, 0), 1.0f);
        }
    }
}
