/*
 * Fades a CanvasGroup in at one alpha unit per second until showTime runs out, then fades it out,
 * reports the result dialog as closed and deactivates. SetInfo restarts this with a given starting
 * alpha and time.
 */
using CardGameSystem;
using UnityEngine;

public class MarbleInfoTable : MonoBehaviour
{
	private CanvasGroup canvasGroup;
	private bool isHiding;
	private float timer;
		
	private void Awake()
	{
		canvasGroup = GetComponent<CanvasGroup>();
		isHiding = false;
		timer = 0.0f;			

	}

	public void SetInfo( float alpha, float showTime)
	{
		// Fetches the component here too, so SetInfo works even if Awake has not run yet.
		if (canvasGroup == null)
		{
			canvasGroup = GetComponent<CanvasGroup>();
		}
		canvasGroup.alpha = alpha;
		isHiding = false;
		timer = showTime;
	}

	// Update is called once per frame
	private void Update()
	{
		if (isHiding)
		{
			canvasGroup.alpha -= Time.deltaTime;
			if (canvasGroup.alpha <= 0.0f)
			{
                CardGameSetup.CallOnGameResultDialogClosed(string.Empty, false);
				gameObject.SetActive(false);
			}
		}
		else
		{
			canvasGroup.alpha += Time.deltaTime;
		}

		timer -= Time.deltaTime;
		if (timer < 0.0f)
		{
			isHiding = true;
		}
	}



}
