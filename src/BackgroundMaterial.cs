/*
 * At start, chooses a material by shader level and sets its _BorderX from borderX divided by
 * screen aspect.
 */
using UnityEngine;
using UnityEngine.UI;

public class BackgroundMaterial : MonoBehaviour 
{
	public Material bMat;
	public Material normal;
	public float borderX;
	// Start is called before the first frame update
	void Start()
	{
		
		if(SystemInfo.graphicsShaderLevel >= 30)
		{
			// Example: borderX 0.2 at aspect 2 gives 0.1.
			bMat.SetFloat("_BorderX", borderX / Camera.main.aspect);
		}
		else
		{
			GetComponent<Image>().material = normal;
			normal.SetFloat("_BorderX", borderX / Camera.main.aspect);
		}
	}
}
