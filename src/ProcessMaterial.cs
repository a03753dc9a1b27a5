/*
 * Passes each rendered camera image through mat with Graphics.Blit in OnRenderImage.
 */
using UnityEngine;

public class ProcessMaterial : MonoBehaviour {

  public Material mat;

  void OnRenderImage(RenderTexture src, RenderTexture dest)
  {
    Graphics.Blit(src, dest, mat);
  }
}
