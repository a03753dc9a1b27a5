/*
 * Draws a card's drop shadow from a child sprite of that card. Each UpdateState call feeds the
 * card's turn angle to the shadow material. As the card's selection scale grows, the shadow slides
 * toward (12, -12) and grows up to 5 %.
 */
using UnityEngine;

namespace CardGameSystem
{
	public class Shadow : MonoBehaviour
	{
		// Properties
		public float Turn
		{
			get { return turn; }
			set
			{
				if (value != turn)
				{
					turn = value;
					material.SetFloat("_Turn", value);
				}
			}
		}

		public bool Draw
		{
			get { return draw; }
			set { draw = value; }
		}

		// Fields
		Card card;

		SpriteRenderer[] renderers = new SpriteRenderer[2]; // Front, Shadow
		Material material;

		float turn;
		bool draw = true;

		// Unity methods
		private void Awake()
		{
			// Needs a Card on the parent object; Awake takes its renderer as the front.
			card = transform.parent.gameObject.GetComponent<Card>();

			renderers[0] = card.GetComponent<SpriteRenderer>();
			renderers[1] = GetComponent<SpriteRenderer>();

			material = renderers[1].material;
		}

		// Helpers
		float ClampAngle(float a)
		{
			// Brings angles into range, e.g. 370 gives 10 and -30 gives 330; 360 itself is kept.
			for (; a > 360.0f; a -= 360.0f) { }
			for (; a < 0.0f; a += 360.0f) { }

			return a;
		}

		// API
		public void UpdateState(float deltaTime)
		{
			Turn = ClampAngle(card.Turn);

			float m = 1.0f - Mathf.Abs(Mathf.Cos(Mathf.Deg2Rad * (1.0f * Turn)));
			float i = card.SelectScale;
			m = i;

			// Almost-zero selection or a disabled draw flag hides the shadow.
			if (m > 0.005f && draw)
			{
				renderers[1].enabled = true;
				// Sorted one step behind the card so it renders underneath.
				renderers[1].sortingOrder = renderers[0].sortingOrder - 1;

				transform.position = transform.parent.position + Vector3.Lerp(new Vector3(0.0f, 0.0f, 0.0f), new Vector3(12.0f, -12.0f, 0.0f), m);
				transform.localScale = Vector3.Lerp(Vector3.one, new Vector3(1.05f, 1.05f, 1.05f), m);
			}
			else
			{
				renderers[1].enabled = false;
			}
		}
	}
}
