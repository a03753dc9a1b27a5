/*
 * Narrows the main camera to a horizontal band of the viewport, from minX to maxX, and sets its
 * aspect to the band width times the screen's width-to-height ratio. The aspect is computed once
 * in Awake and reapplied every frame in Update.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace CyveTix.Game.UI
{
    public class UICameraAspectRatio : MonoBehaviour
    {
		public float minX = 0;				// Minimum X value for the viewport rect
    	public float maxX;				// Maximum X value for the viewport rect
		public float aspect;
			
		private void Awake()
		{
			SetupCamera();			
		}
		
		private void SetupCamera()
		{
			var screenWidth = (float)Screen.width;
			var screenHeight = (float)Screen.height;

			var ar = 1.0f + (1.0f - (maxX - minX)) * 0.5f;
			var aspectRatio = screenWidth / screenHeight;
			Debug.Log("Aspect Ratio: " + aspectRatio);
			// Example: minX 0.25, maxX 0.75 on a 1920×1080 screen gives 0.5 × 1.778 ≈ 0.889.
			var value = (maxX - minX) * aspectRatio;
			aspect = value;
			Camera.main.rect = new Rect(new Vector2(minX, 0), new Vector2(maxX - minX, 1));
			Camera.main.aspect = value;
		}
		
		private void Update()
		{
			Camera.main.aspect = aspect;
		}
    }
}
