/*
 * Cross-fades a material to a new texture over about one second: SetTexture puts the target in
 * _BlendTex and starts the fade, Update raises _FadeValue by elapsed time, then swaps the two
 * texture slots, resets the fade and passes the new texture to each CanvasRenderer in objectList.
 */
using UnityEngine;
using UnityEngine.UI;

public class ThemeDoubleTexture : MonoBehaviour 
{
	public Texture2D mainTexture1;
	public Texture2D mainTexture2;
	
	public Material material;
	
	Image image;
	
	float changeValue;
    
	public bool changeTexture = false;

    public GameObject[] objectList;

    // Use this for initialization
    void Start () 
	{
		changeValue = 0;
		material.SetTexture ("_MainTex", mainTexture1);
		material.SetTexture ("_BlendTex", mainTexture2);
	}

    public void SetTexture(Texture2D tex)
    {
        // Calling again mid-fade replaces the target without resetting changeValue.
        mainTexture2 = tex;
        material.SetTexture("_BlendTex", tex);
        changeTexture = true;
    }

	// Update is called once per frame
	void Update () 
	{
		if (changeTexture) 
		{
			changeValue += Time.deltaTime;
			// Past one second the slots swap and _FadeValue returns to 0, so _MainTex holds the
			// texture that was fading in.
			if (changeValue > 1.0f) 
			{
				changeTexture = false;
				changeValue = 0;
				
				var t1 = material.GetTexture("_MainTex");
				var t2 = material.GetTexture("_BlendTex");
				material.SetTexture("_MainTex", t2);
				material.SetFloat("_FadeValue", changeValue);
				material.SetTexture("_BlendTex", t1);

                for (var i = 0; i < objectList.Length; i++)
                {
                   objectList[i].GetComponent<CanvasRenderer>().SetTexture(t2);
                }
			} 
			else 
			{
				if (material != null)
					material.SetFloat("_FadeValue", changeValue);
			}
		}
	}
}
