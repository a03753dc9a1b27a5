/*
 * Spins a UI element around z at RotateSpeed degrees per second, without end.
 */
using UnityEngine;

namespace ZalveTia
{
public class UIElementRotation : MonoBehaviour {

	RectTransform rt;
	public float RotateSpeed;

	void Awake()
    {
        rt = GetComponent<RectTransform>();
    }
	

	// Update is called once per frame
	void Update () {
		if (rt != null)
		{
			rt.Rotate(0, 0, RotateSpeed * Time.deltaTime);
		}
	}
}
}
