/*
 * Screen-saver overlay: Update scrolls a line value and eases a blend toward 1 while active or
 * toward 0 while inactive, and disables the component once fully faded out. OnRenderImage passes
 * both values to the material.
 */
using UnityEngine;

public class PostProcessScreenSaver : MonoBehaviour
{
	public Material material;

	public bool isEnabled;

	public float fade;

	float line;

	/// <summary>
	/// Re-enables the component only on a real change; turning off just clears isEnabled so Update
	/// can fade out first.
	/// </summary>
	public void SetActive(bool isActive)
	{
		if (isEnabled != isActive)
		{
			isEnabled = isActive;
			GetComponent<PostProcessScreenSaver>().enabled = isActive;
		}
	}

	void OnRenderImage(RenderTexture source, RenderTexture destination)
	{
		material.SetFloat("_Blend", fade);
		material.SetFloat("_Line", line);
		Graphics.Blit(source, destination, material);
	}

	public void Update()
	{
		// At 0.05 per second, the line wraps from 1 back into range every 20 seconds.
		line += Time.deltaTime * 0.05f;

		while(line > 1)
		{
			line--;
		}

		if (isEnabled)
		{
			fade += Time.deltaTime;

			if(fade > 1)
			{
				fade = 1;
			}
		}
		else
		{
			fade -= Time.deltaTime;

			if (fade < 0)
			{
				fade = 0;
				GetComponent<PostProcessScreenSaver>().enabled = false;
			}
		}
	}
}
