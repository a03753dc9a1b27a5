/*
 * Animates a hint sprite on a card. Each frame it pins itself to its parent's origin and keeps its
 * sorting order one below the card's, or at 0 with no card. It also advances a progress value from
 * 0 to 1, which drives the scale through sizeCurve and the alpha through colorCurve. When progress
 * reaches 1 the object destroys itself.
 */
using UnityEngine;

namespace CardGameSystem
{
    public class HintMark : MonoBehaviour
    {
        public Card card;
        SpriteRenderer spriteRenderer;

        public int SortingOrder
        {
            get { return spriteRenderer.sortingOrder; }
            set { spriteRenderer.sortingOrder = value; }
        }
        public Color Color
        {
            get {
                return spriteRenderer.color;
            }
            set {
                spriteRenderer.color = value; }
        }

        private void Awake()
        {
            this.spriteRenderer = GetComponent<SpriteRenderer>();
            this.scale = CardGameSetup.Setup.GameScale;
            // Starts fully transparent; colorCurve supplies the real alpha from the first Update
            // onward.
            this.Color = new Color(Color.r, Color.g, Color.b, 0.0f);
        }
        float scale;
        public void Setup(Card card, float scale)
        {
            // Multiplies rather than assigns, so with scale 0.5 the 0.9–1.0 range becomes
            // 0.45–0.5, and each further call to this overload scales the range again.
            this.minScale *= scale;
            this.maxScale *= scale;

            this.card = card;
            // One below the card's order so the mark draws behind the card.
            this.SortingOrder = card.SortingOrder - 1;
            float scaleValue = Mathf.Lerp(minScale, maxScale, sizeCurve.Evaluate(progress));
            transform.localScale = new Vector3(scaleValue, scaleValue, scaleValue);

            UpdateTransform();
        }

        public void Setup(float scale)
        {
            float scaleValue = Mathf.Lerp(minScale, maxScale, sizeCurve.Evaluate(progress));
            transform.localScale = new Vector3(scaleValue, scaleValue, scaleValue);
            
        }

        float speed = 0.25f;
        float minScale = 0.9f;
        float maxScale = 1.0f;
        float progress = 0.0f;

        public AnimationCurve sizeCurve;
        public AnimationCurve colorCurve;

        void UpdateTransform()
        {
            // Resetting local position and rotation every frame keeps the mark centred on its
            // parent even if something moves it.
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
        }
        void Update()
        {
            UpdateTransform();

            if (card != null)SortingOrder = card.SortingOrder - 1;
            else SortingOrder = 0;
            // At speed 0.25 progress grows by 0.25 per second, so the mark lasts about four
            // seconds; Clamp01 makes progress land exactly on 1.0, so the destroy check below
            // fires.
            progress = Mathf.Clamp01(progress + Time.deltaTime * speed);

            float scaleValue = Mathf.Lerp(minScale, maxScale, sizeCurve.Evaluate(progress));
            transform.localScale = new Vector3(scaleValue, scaleValue, scaleValue);

            float colorValue = colorCurve.Evaluate(progress);
            this.Color = new Color( Color.r, Color.g, Color.b, colorValue );
            if (progress == 1.0f)
            {
                Destroy(gameObject);
            }
        }
    }
}
