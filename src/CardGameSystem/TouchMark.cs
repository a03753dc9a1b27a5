/*
 * Plays a one-shot sprite effect over Speed seconds. Progress runs from 0 to 1 and sets the color
 * between Colors[0] and Colors[1] through ColorCurve, and the uniform scale between MinSize and
 * MaxSize through SizeCurve. The object is destroyed when progress ends.
 */
using UnityEngine;

namespace CardGameSystem
{
	public class TouchMark : MonoBehaviour
	{
		public float Speed;
		public float MinSize;
		public float MaxSize;
		public AnimationCurve SizeCurve;
		public AnimationCurve ColorCurve;
		public Color[] Colors = new Color[2];

		private float Progress;
		private SpriteRenderer spriteRenderer;
		private float speed;

		private bool ShowMark;

		void Awake ()
		{
			spriteRenderer = GetComponent<SpriteRenderer>();
			spriteRenderer.sortingOrder = 1100;

			// Speed is floored at 0.1, so progress advances at most 10 per second. Speed 0.5 gives
			// 2 per second, so the effect finishes in 0.5 s.
			if (this.Speed <= 0.1f)
			{
				this.Speed = 0.1f;
			}
			this.speed = 1.0f / this.Speed;

			
			transform.localScale = new Vector3(MinSize, MinSize, MinSize);
		}

		void Update ()
		{
			Progress = Mathf.Clamp(Progress + speed * Time.deltaTime, 0, 1);
			
			float ct = ColorCurve.Evaluate(Progress);

			spriteRenderer.color = Color.Lerp(Colors[0], Colors[1], ct);

			
			float st = SizeCurve.Evaluate(Progress);
			float pt = Mathf.Lerp(MinSize, MaxSize, st);

			transform.localScale = new Vector3(pt, pt, pt);

			// The clamp makes Progress reach exactly 1, which is why this equality check can
			// succeed.
			if (Progress == 1)
			{
				Destroy(gameObject);
			}
		}
	}
}
