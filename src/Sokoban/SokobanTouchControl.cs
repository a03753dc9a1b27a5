/*
 * Turns a mouse or touch drag into a four-way direction, which GameController reads each frame
 * while in Play. A press in Play anchors the control at the pointer and shows its four arrow
 * images. While the button is held, the larger axis of the drag beyond Threshold sets Direction.
 * Release hides the arrows, and Direction returns to None on the next frame.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Sokoban
{
	public class SokobanTouchControl : MonoBehaviour
	{
	
		/// <summary>
		/// Ordered Left, Up, Right, Down, matching MoveL..MoveD and UpdateColors.
		/// </summary>
		public Image[] images;

		public Color disabledColor;

		public Color enabledColor;

		public float Threshold = 2.0f;

		public float MaxDistance = 25.0f;

		private bool touched;

		private RectTransform rectTransform;

		public TouchDirection Direction;

		private Vector3 touchBegan;

		private Vector3 touchMoved;

		public const int MoveL = 0;

		public const int MoveU = 1;

		public const int MoveR = 2;

		public const int MoveD = 3;

		public static SokobanTouchControl Instance {
			get ; private set;
		}

		void Awake ()
		{
			Instance = this;
		}

		void Start ()
		{
			rectTransform = GetComponent<RectTransform> (); 
			Direction = TouchDirection.None;
		}

		private void EnableDirections ()
		{
			images [0].enabled = true;
			images [1].enabled = true;
			images [2].enabled = true;
			images [3].enabled = true;
		}

		private void DisableDirections ()
		{
			images [0].enabled = false;
			images [1].enabled = false;
			images [2].enabled = false;
			images [3].enabled = false;
		}

		private void UpdateColors ()
		{
			images [0].color = (Direction == TouchDirection.Left ? enabledColor : disabledColor);
			images [1].color = (Direction == TouchDirection.Up ? enabledColor : disabledColor);
			images [2].color = (Direction == TouchDirection.Right ? enabledColor : disabledColor);
			images [3].color = (Direction == TouchDirection.Down ? enabledColor : disabledColor);
		}

		/// <summary>
		/// Moving the anchor to the last pointer position zeroes the drag, so no direction is
		/// reported until the pointer moves past Threshold again.
		/// </summary>
		public void ResetTouch ()
		{
			touchBegan = touchMoved;
			Direction = TouchDirection.None;
		}

		// Update is called once per frame
		void Update ()
		{
			if (touched) {
				touchMoved = Input.mousePosition;

				float dx = Mathf.Abs (touchMoved.x - touchBegan.x);
				float dy = Mathf.Abs (touchBegan.y - touchMoved.y);

				// Pulls the anchor along so it stays within MaxDistance of the pointer: with
				// MaxDistance 25 and dx 40, rel is 0.625 and the anchor lands 25 units from the
				// pointer.
				if (dx > MaxDistance) {
					float rel = MaxDistance / dx;
					touchBegan.x = Mathf.Lerp (touchMoved.x, touchBegan.x, rel);
					rectTransform.position = touchBegan;
				}

				if (dy > MaxDistance) {
					float rel = MaxDistance / dy;
					touchBegan.y = Mathf.Lerp (touchMoved.y, touchBegan.y, rel);
					rectTransform.position = touchBegan;
				}

				if (dx > dy && dx > Threshold) {
					Direction = (touchMoved.x - touchBegan.x < 0) ? TouchDirection.Left : TouchDirection.Right;
					// Slowly pulls the anchor's other axis toward the pointer, by 2% per frame.
					touchBegan.y = Mathf.Lerp (touchBegan.y, touchMoved.y, 0.02f);
					rectTransform.position = touchBegan;
				} else if (dy > dx && dy > Threshold) {
					// Screen y grows upward, so a pointer above the anchor gives Up.
					Direction = (touchBegan.y - touchMoved.y < 0) ? TouchDirection.Up : TouchDirection.Down;
					touchBegan.x = Mathf.Lerp (touchBegan.x, touchMoved.x, 0.02f);
					rectTransform.position = touchBegan;
				} else {
					Direction = TouchDirection.None;
				}
				UpdateColors ();
			} else {
				Direction = TouchDirection.None;
			}
			if (GameController.Instance.mode == GameMode.Play && Input.GetMouseButtonDown (0)) {
				touched = true;
				touchBegan = Input.mousePosition;
				rectTransform.position = touchBegan;
				EnableDirections ();
			}

			if (Input.GetMouseButtonUp (0)) {
				touchMoved = touchBegan;
				touched = false;
				DisableDirections ();
			}
		}

	}

}
