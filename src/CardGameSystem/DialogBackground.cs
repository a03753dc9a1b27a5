/*
 * Tints the attached Image black at startup, using the shared Opaque value (0–255) scaled to an
 * alpha between 0 and 1.
 */
using UnityEngine;
using CyveTix.Game.UI;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CardGameSystem
{
	public class DialogBackground : MonoBehaviour
	{
        public static int Opaque = 180;
        private Image image;

		private void Awake()
		{
            this.image = base.GetComponent<Image>();
            this.image.color = new Color(0, 0, 0, Opaque / 255.0f);
		}
	}
}
