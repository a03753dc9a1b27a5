/*
 * Moves a UI element in a straight line from StartPosition to EndPosition over MoveTime seconds,
 * then stops updating.
 */
using UnityEngine;

namespace ZalveTia
{
public class UIElementMove : MonoBehaviour {

	RectTransform rt;

	public float MoveTime = 1.0f;
	public Vector2 StartPosition;
	public Vector2 EndPosition;
	
	private float time = 0.0f;
	private float time_mul = 0.0f;

	private bool running = true;
	

	void Awake()
    {
        rt = GetComponent<RectTransform>();
        rt.anchoredPosition = new Vector2(StartPosition.x, StartPosition.y);

        // Converts the duration into progress per second: a MoveTime of 0.5 gives 2, so time
        // reaches 1 after half a second.
        time_mul = 1.0f / MoveTime;

    }
	
	void Update () {
		
		if (rt != null && running)
		{
			time += time_mul * Time.deltaTime;
			if (time >= 1.0f)
			{
				running = false;
				time = 1.0f;
			}
			rt.anchoredPosition = Vector2.Lerp(StartPosition, EndPosition, time);
		}
	}
}
}
