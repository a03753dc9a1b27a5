/*
 * Copies parentImage's alpha onto this object's Image every frame, keeping its own RGB, so it
 * fades in step with the parent.
 */
using UnityEngine;
using UnityEngine.UI;

public class WinLineColor : MonoBehaviour 
{
public Image parentImage;

Image basicImage;
		
		void Awake()
		{
			basicImage = GetComponent<Image>();
		}
		
		void Update()
		{
	 		Color c1 = parentImage.color;
			Color c2 = basicImage.color;

			c2.a = c1.a;
			basicImage.color = c2;
		}
}
