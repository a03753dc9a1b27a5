/*
 * Raises particle emission during the first second, then lowers it back to zero and holds it
 * there.
 */
using UnityEngine;

public class HeadParticle : MonoBehaviour
{
	private void Awake()
	{
		this.timer = 1f;
		this.rate = 0f;
	}

	private void Update()
	{
		this.timer -= Time.deltaTime;
		if (this.timer < 0f)
		{
			this.rate -= Time.deltaTime * 25f;
			if (this.rate < 0f)
			{
				// The clamp keeps the emission rate at zero instead of going negative.
				this.rate = 0f;
			}
			ParticleSystem component = base.GetComponent<ParticleSystem>();
			ParticleSystem.EmissionModule emission = component.emission;
			emission.rateOverTime = this.rate;
			return;
		}
		// Rising at 50 per second for one second peaks near 50 particles per second. Falling at 25
		// per second then takes about two seconds to reach zero.
		this.rate += Time.deltaTime * 50f;
		ParticleSystem component2 = base.GetComponent<ParticleSystem>();
		ParticleSystem.EmissionModule emission2 = component2.emission;
		emission2.rateOverTime = this.rate;
	}

	private float timer;

	private float rate;
}
