/*
 * Slides a RectTransform from its start anchored position offset by position back to the start.
 * Each frame keeps 90% of the remaining offset.
 */
using UnityEngine;

public class UiMove : MonoBehaviour
{
	Vector2 posS;
	Vector2 posE;
	float move;
	public Vector2 position;
	RectTransform rt;
	
	void Awake()
	{
		rt = this.GetComponent<RectTransform>();
		this.posS = rt.anchoredPosition;
		posE = posS;
		posE.x += position.x;
		posE.y += position.y;
		this.move = 1.0f;
	}

	void Update ()
	{
		this.move *= 0.9f;
		Vector2 pos = ((posE - posS) * this.move) + posS;
		rt.anchoredPosition = pos;
	}
}
