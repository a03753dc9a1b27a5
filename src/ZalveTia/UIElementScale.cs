/*
 * Scales a UI element evenly in x and y from ScaleStart to ScaleEnd over ScaleTime seconds, after
 * an optional Delay, leaving z at 1.
 */
using UnityEngine;

namespace ZalveTia
{
public class UIElementScale : MonoBehaviour {

	RectTransform rt;

	public float ScaleTime = 1.0f;
	public float ScaleStart = 0.0f;
	public float ScaleEnd = 1.0f;

	public float Delay = 0.0f;
	
	private float time = 0.0f;
	private float time_mul = 0.0f;
	private float scale = 0;

	private bool running = true;
	

	void Awake()
    {
        rt = GetComponent<RectTransform>();

		scale = ScaleStart;

        time_mul = 1.0f / ScaleTime;
		// With a ScaleTime of zero the element jumps to ScaleEnd. A negative ScaleTime starts at
		// ScaleEnd and runs back toward ScaleStart until time hits 0.
		time = ScaleTime > 0 ? 0.0f : 1.0f;
		running = (rt != null);
    }
	
	void Update () {
		if (running)
		{
			if (Delay > 0)
			{
				Delay -= Time.deltaTime;
				if (Delay < 0)
				{
					// Leftover time from the delay counts as progress. With ScaleTime 2, a delay
					// ending 0.02 s early gives time 0.01.
					time = (-Delay) * time_mul;
				}
			}
			else
			{
				time += time_mul * Time.deltaTime;
				if (time >= 1.0f)
				{
					time = 1.0f;
					running = false;
				}

				if (time <= 0.0f)
				{
					time = 0;
					running = false;
				}
			}

			scale = Mathf.Lerp(ScaleStart, ScaleEnd, time);
			rt.localScale = new Vector3(scale, scale, 1);
		}
	}
}
}
