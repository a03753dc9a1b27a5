/*
 * Turns a transform from its start angles plus rotation back to its start angles. Awake applies
 * the full offset, and each frame keeps 95% of it.
 */
using UnityEngine;

public class UiRotate : MonoBehaviour
{
	float move;
	public Vector3 rotation;
	RectTransform rt;
	Vector3 start;

	void Awake()
	{
		rt = this.GetComponent<RectTransform>();
		this.start = this.transform.localEulerAngles;
		this.transform.localEulerAngles =  start + rotation;
		this.move = 1.0f;
	}

	void Update ()
	{
		this.move *= 0.95f;
		Vector3 pos = start + (this.rotation * this.move);
		this.transform.localEulerAngles = pos;
	}
}
