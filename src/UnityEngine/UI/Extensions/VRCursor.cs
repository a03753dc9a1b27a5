using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions
{
	[AddComponentMenu("UI/Extensions/VR Cursor")]
	public class VRCursor : MonoBehaviour
	{
		/// <summary>
		/// Sensitivity of the cursor on the X axis.
		/// </summary>
		public float xSens;
		
		/// <summary>
		/// Sensitivity of the cursor on the Y axis.
		/// </summary>
		public float ySens;

		/// <summary>
		/// The current collider that the cursor is in contact with.
		/// </summary>
		Collider currentCollider;

		/// <summary>
		/// In the update function, the position of the VR cursor is found by taking the mouse position,
		/// multiplying it by a senstivity variable, then setting it to the x, y transform of the game object.
		/// This allows the cursor to be easily altered for any sized monitor.
		/// </summary>
		void Update()
		{
			Vector3 _tempCursorPos;
			// Mouse position is in screen pixels, so xSens scales it into world units; with xSens
			// 0.01, an x of 800 gives 8.
			_tempCursorPos.x = Input.mousePosition.x * xSens;
			// Y is also shifted down one unit after scaling. With ySens 0.01, a y of 300 gives 2.
			_tempCursorPos.y = Input.mousePosition.y * ySens - 1;
			// Z is kept so the cursor stays in its own depth plane while only x and y follow the
			// mouse.
			_tempCursorPos.z = transform.position.z;
			transform.position = _tempCursorPos;
			//since we adjust the GameObject, let's store the position the InputModule should use for it's calculations
			VRInputModule.cursorPosition = transform.position;
			if (Input.GetMouseButtonDown(0))
			{
				// Without this check, a click while over nothing would submit nothing and throw.
				if(currentCollider)
				{
					VRInputModule.PointerSubmit(currentCollider.gameObject);
				}
			}
		}

		/// <summary>
		/// Only one collider is tracked. Entering another replaces it, and leaving any one clears
		/// it.
		/// </summary>
		void OnTriggerEnter(Collider other)
		{
			VRInputModule.PointerEnter(other.gameObject);
			currentCollider = other;
		}

		void OnTriggerExit(Collider other)
		{
			VRInputModule.PointerExit(other.gameObject);
			currentCollider = null;
		}
	}
}
