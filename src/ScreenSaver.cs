/*
 * Counts down idle time and turns on the screen-saver effect when it runs out; holding the left
 * mouse button resets the timer and starts the fade out.
 */
using UnityEngine;

public class ScreenSaver : MonoBehaviour
{
	public PostProcessScreenSaver pps;

	float timing;

	float maxTime = 180; //(3 minutes)

	void Awake()
	{
		timing = maxTime;
	}

	// Update is called once per frame
	void Update()
	{
		timing -= Time.deltaTime;

		if (timing < 0)
		{
			pps.SetActive(true);
		}

		if (Input.GetMouseButton(0))
		{
			timing = maxTime;

			if (pps.isEnabled)
			{
				// Clears the flag directly rather than through SetActive, so the effect's own
				// Update fades it and then disables it.
				pps.isEnabled = false;
			}
		}
	}
}
