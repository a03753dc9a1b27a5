/*
 * Turns a UI element around its z axis at RotateSpeed degrees per second until it has turned about
 * RotateAngle degrees in either direction.
 */
using UnityEngine;

namespace ZalveTia
{
public class UIElementRotate : MonoBehaviour {
	RectTransform rt;
	public float RotateSpeed = 0.0f;

	private float rotate = 0;
	public float RotateAngle = 90.0f;
	

	void Awake()
    {
        rt = GetComponent<RectTransform>();
    }

	public void Start() {
		rotate = 0.0f;
	}

	// Update is called once per frame
	void Update () {
		if (rt != null)
		{
			rotate += RotateSpeed * Time.deltaTime;

			// The counter includes this frame's step, so the last step that would reach
			// RotateAngle is skipped. At 30°/s and 90° the element stops just under 90°.
			if (Mathf.Abs(rotate) < RotateAngle)
			{
				rt.Rotate(0, 0, RotateSpeed * Time.deltaTime);
			}
		}
	}
}
}
