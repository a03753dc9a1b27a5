/*
 * Blits each camera frame through mat while driving _FadeValue down from 4 toward 0.
 */
using UnityEngine;

public class CameraShader : MonoBehaviour
{
    public Material mat;
    public bool isUsed;
    public float fadeValue;
    private float timer;
    void Start()
    {
        fadeValue = 4;
        timer = 1;
        mat.SetFloat("_FadeValue", fadeValue);
    }
    private void OnRenderImage(RenderTexture src, RenderTexture dest)
    {
        if (mat != null)
        {
            Graphics.Blit(src, dest, mat);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // The decay is per frame: fade reads 3.9 after one frame and snaps to 0 from frame 182 on.
        timer *= 0.975f;
        fadeValue = timer * 4;
        if (timer < 0.01f) fadeValue = 0;
        mat.SetFloat("_FadeValue", fadeValue);
    }
}
