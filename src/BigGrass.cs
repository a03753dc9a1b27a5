/*
 * Sways the object around its starting local Z rotation along a sine wave. Each instance picks its
 * own random amplitude and speed, so nearby blades don't move in step.
 */
using System;
using UnityEngine;

public class BigGrass : MonoBehaviour
{
	private void Awake()
	{
		this.angle = base.transform.localEulerAngles;
		this.size = UnityEngine.Random.Range(2f, 5f);
		this.speed = UnityEngine.Random.Range(30f, 45f);
	}

	private void Update()
	{
		this.rotate += Time.deltaTime * this.speed;
		// rotate counts degrees, and 0.017453292 converts it to radians, so at a speed of 30 one
		// full sway takes 12 seconds.
		float d = Mathf.Sin(this.rotate * 0.017453292f) * this.size;
		Vector3 b = this.angle;
		b.z += d;
		base.transform.localEulerAngles = b;
	}

	private Vector3 angle;

	private float rotate;

	public float size = 10f;

	public float speed = 45f;
}
