/*
 * Gives a flower particle effect and its shadow the same randomly chosen material. The effect is
 * kept across scene loads and destroyed after timer seconds, or as soon as CardGameSetup.Setup is
 * null.
 */
using System;
using CardGameSystem;
using UnityEngine;

public class FlowerParticles : MonoBehaviour
{
	private void Start()
	{
		// The int overload of Range excludes the maximum, so num is always a valid index; an empty
		// list would throw.
		int num = UnityEngine.Random.Range(0, this.materialList.Length);
		base.GetComponent<ParticleSystemRenderer>().material = this.materialList[num];
		this.shadowRenderer.material = this.materialList[num];
		UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
	}

	private void Update()
	{
		this.timer -= Time.deltaTime;
		if (this.timer < 0f || CardGameSetup.Setup == null)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}

	public Material[] materialList;

	public ParticleSystemRenderer shadowRenderer;

	public float timer = 8f;
}
