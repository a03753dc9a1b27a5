/*
 * Each rendered frame, passes Fade into the material's _FadeScale and draws the camera image
 * through that material.
 */
using UnityEngine;

public class PostProcessFading : MonoBehaviour
{
    public Material material;

	[Range(0, 1)]
	public float Fade = 1;


	void OnRenderImage(RenderTexture source, RenderTexture destination)
	{
		material.SetFloat("_FadeScale", Fade);
		Graphics.Blit(source, destination, material);
	}
}
