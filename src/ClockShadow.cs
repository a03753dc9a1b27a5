/*
 * Each frame, keeps this shadow object 0.035 units below its parent object in world Y, with the
 * same local rotation.
 */
using UnityEngine;

public class ClockShadow : MonoBehaviour
{
	public GameObject parentObj;

	private void Start()
	{
	}

	private void Update()
	{
		Vector3 position = this.parentObj.transform.position;
		Vector3 localEulerAngles = this.parentObj.transform.localEulerAngles;
		position.y -= 0.035f;
		base.transform.position = position;
		base.transform.localEulerAngles = localEulerAngles;
	}
}
