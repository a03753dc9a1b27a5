/*
 * Animates a UI element from the position, pivot, rotation and scale of StartRT to those of EndRT
 * over MoveTime seconds. Each property can be switched off, and the start can be delayed. The
 * target values are captured once in Start, while StartRT is read again every frame. System picks
 * linear progress or an ease-out that slows near the end.
 */
using UnityEngine;

namespace ZalveTia
{
public class UIElementMoveRT : MonoBehaviour {

	RectTransform rt;

	public float MoveTime = 1.0f;
	public RectTransform StartRT;
	public RectTransform EndRT;

	public bool AnimatePosition = true;
    public bool AnimateAngles = true;
	public bool AnimateScale = true;
	public bool AnimatePivot = true;

    public float Delay = 0;

    public TimeSystem System = TimeSystem.Time;
    
	private Vector3 targetPosition;
    private Vector3 targetAngles;
	private Vector3 targetScale;
	private Vector2 targetPivot;


	private float time = 0.0f;
	private float time_mul = 0.0f;

	private bool running = true;


	// Use this for initialization
	void Start () {
		rt = GetComponent<RectTransform>();
		// Without EndRT the element animates from StartRT back to its own starting transform.
		if (EndRT == null)
		{
			targetPosition = rt.position;
            targetAngles = rt.eulerAngles;
            targetScale = rt.localScale;
			targetPivot = rt.pivot;
		}
		else
		{
			targetPosition = EndRT.position;
            targetAngles = EndRT.eulerAngles;
            targetScale = EndRT.localScale;
			targetPivot = EndRT.pivot;
		}

		time_mul = 1.0f / MoveTime;

		// The animation never runs without a StartRT.
		running = rt != null && StartRT != null;
	}
	
	// Update is called once per frame
	void Update () {
		if (running)
		{
            if (Delay > 0)
            {
                Delay -= Time.deltaTime;
                if (Delay < 0)
                {
                    // The part of the last frame that went past the delay counts as progress, so
                    // no time is lost. A delay ending 0.01 s early with MoveTime 1 starts time at
                    // 0.01.
                    time += time_mul * (-Delay);
                }
            }
            else
            {
                switch(System)
                {
                    case TimeSystem.Time:
                        time += time_mul * Time.deltaTime;
                        break;
                    case TimeSystem.Multiplier:
                        // Each step is scaled by the distance left, which gives an ease-out.
                        // Because the end would only be reached in the limit, time snaps to 1 once
                        // it is within 0.00025.
                        time += time_mul * Time.deltaTime * (1.0f - time);
                        if ((1.0f - time) < 0.00025f)
                        {
                            time = 1.0f;
                        }
                        break;
                }
                
                if (time >= 1.0f)
                {
                    running = false;
                    time = 1.0f;
                }
            }
			

			if (AnimatePosition)
			{
				rt.position = Vector2.Lerp(StartRT.position, targetPosition, time);
			}

			if (AnimatePivot)
			{
				rt.pivot = Vector2.Lerp(StartRT.pivot, targetPivot, time);
			}

            if (AnimateAngles)
            {
                rt.eulerAngles = Vector3.Lerp(StartRT.eulerAngles, targetAngles, time); 
            }

            if (AnimateScale)
            {
                rt.localScale = Vector3.Lerp(StartRT.localScale, targetScale, time);
            }
		}
	}
}
}
