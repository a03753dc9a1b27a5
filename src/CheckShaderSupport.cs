/*
 * On Awake, writes the device's shader level into showText when it is assigned.
 */
using UnityEngine;

public class CheckShaderSupport : MonoBehaviour 
{
    public UnityEngine.UI.Text showText;
    void Awake()
    {
        if(showText != null)
		{
			showText.text = "Supported shader version is: " + SystemInfo.graphicsShaderLevel.ToString();
		}
    }
}
