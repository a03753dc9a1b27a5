/*
 * Spins its RectTransform about the Z axis at RotateSpeed degrees per second, scaled by frame
 * time. A negative speed spins the other way.
 */
using UnityEngine;

namespace CyveTix.Game.UI
{
	public class UIElementRotation : MonoBehaviour
    {
		private RectTransform rt;
		public float RotateSpeed = 0;
		
		private void Awake()
		{
			rt = GetComponent<RectTransform>();
		}
		
		private void Update()
		{
			if (rt != null)
			{
				rt.Rotate(0, 0, RotateSpeed * Time.deltaTime);
			}
		}
	}
}
