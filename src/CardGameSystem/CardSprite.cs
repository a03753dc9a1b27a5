/*
 * Wraps a card's SpriteRenderer and transform behind properties and keeps a child CardSpriteShadow
 * in step with it. Awake finds the renderer and the shadow and initialises the shadow. Start then
 * sends the sprite's UV bounds and the plasma settings to both materials. Alpha, smokeTexture and
 * the plasma values are forwarded to the shadow so card and shadow fade and animate together.
 * UpdateShadowState is meant to be called each frame: it ramps the plasma alpha while
 * PlasmaEnabled is set, then lets the shadow follow the card.
 */
using UnityEngine;

namespace CardGameSystem {
    public class CardSprite : MonoBehaviour {
        [SerializeField]
        public float plasmaAlpha;
        [SerializeField]
        public float speed = 0.1f;

        public Vector3 Velocity;
        public float Torque;

        private SpriteRenderer spriteRenderer;
        private CardSpriteShadow shadow;

        public Card Card {
            get;
            set;
        }

        public bool PlasmaEnabled {
            get;
            set;
        }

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
        /// Setting Alpha keeps the card's RGB, replaces its alpha, and gives the shadow the same
        /// value. ShadowAlpha below changes only the shadow.
        /// </summary>
        public float Alpha {
            set {
                Color = new Color(Color.r, Color.g, Color.b, value);
                shadow.Alpha = value;
            }
            get { return Color.a; }
        }

        public float ShadowAlpha {
            set { shadow.Alpha = value; }
            get { return shadow.Alpha; }
        }

        public Vector3 Position {
            set { transform.position = value; }
            get { return transform.position; }
        }

        public bool DrawShadow {
            get { return shadow.Draw; }
            set { shadow.Draw = value; }
        }

        /// <summary>
        /// Renderer.material returns this renderer's own material instance, so these shader setters
        /// affect only this card. The smoke texture also goes to the shadow when one was found.
        /// </summary>
        public Texture2D smokeTexture {
            set {
                spriteRenderer.material.SetTexture("_SmokeTex", value);
                if (shadow != null) {
                    shadow.smokeTexture = value;
                }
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

        /// <summary>
        /// Finds the bounding box of the sprite's UVs in its texture and passes it to _texRect as
        /// (minX, minY, maxX, maxY). For example, a sprite filling the lower-left quarter of its
        /// texture gives (0, 0, 0.5, 0.5).
        /// </summary>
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
        /// Builds a greyscale Perlin-noise texture one pixel at a time. Apply uploads the pixels
        /// once all of them are set.
        /// </summary>
        public Texture2D GenerateTexture(int width, int height, float scale) {
            Texture2D texture = new Texture2D(width, height);
            for (int y = 0; y < height; y++) {
                for (int x = 0; x < width; x++) {
                    var color = CalculateColor(x, y, width, height, scale);
                    texture.SetPixel(x, y, color);
                }
            }
            texture.Apply();
            return texture;
        }

        public Color CalculateColor(float x, float y, float width, float height, float scale) {
            // Scale sets the noise frequency. With width 64 and scale 4, x runs from 0 to about
            // 3.94 in noise space.
            float xCoord = x / width * scale;
            float yCoord = y / width * scale;
            float sample = Mathf.PerlinNoise(xCoord, yCoord);
            return new Color(sample, sample, sample);
        }

        public float Angle {
            set { transform.rotation = Quaternion.Euler(0f, 0f, value); }
            get { return transform.rotation.eulerAngles.z; }
        }

        public void SetPositionAndRotation(Vector3 p, float a) {
            transform.SetPositionAndRotation(p, Quaternion.Euler(0f, 0f, a));
        }

        /// <summary>
        /// The renderer must be assigned before the shadow is initialised, because Initialize reads
        /// this card's SortingOrder through it. This component throws if it has no CardSpriteShadow
        /// child.
        /// </summary>
        private void Awake() {
            spriteRenderer = GetComponent<SpriteRenderer>();
            shadow = GetComponentInChildren<CardSpriteShadow>();
            shadow.Initialize();
        }

        private void Start() {
            SetSpriteUVs();
            PlasmaAlpha = plasmaAlpha;
            // One random speed between 0.2 and 0.6 is shared with the shadow, so both plasma
            // animations run at the same rate, while different cards vary.
            PlasmaSpeed = Random.Range(0.2f, 0.6f);
            shadow.PlasmaAlpha = PlasmaAlpha;
            shadow.PlasmaSpeed = PlasmaSpeed;
        }

        public void UpdateShadowState() {
            if (PlasmaEnabled == true) {
                // Clamp01 stops the ramp at 1, so repeated calls while enabled never push the
                // alpha past full.
                plasmaAlpha = Mathf.Clamp01(plasmaAlpha + Time.deltaTime * speed);
                PlasmaAlpha = plasmaAlpha;
                shadow.PlasmaAlpha = plasmaAlpha;
            }
            shadow.UpdateState();
        }
    }
}
