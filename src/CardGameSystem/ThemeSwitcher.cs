/*
 * Cross-fades a shader material from its current game-theme texture to the next one and keeps a
 * set of UI images on the current theme sprite. Start zeroes the fade and loads the texture and
 * sprites from ThemeManager by the assets' item name. SwitchTexture puts the new texture in the
 * blend slot and starts the fade, and Update advances it until it completes, then promotes the
 * blend texture to main.
 */
using CardGameSystem.Theme;
using UnityEngine;
using UnityEngine.UI;

namespace CardGameSystem
{
	public class ThemeSwitcher : MonoBehaviour
	{
		public Material						material;
		public float                        fadeSpeed = 1.0f;
		public ThemeAssets                  themeAssets;
		public Image[]						images;
		
		private int							fadeDirection;
		private float						fadeValue;

		void Start()
		{
			if (material != null)
			{
				FadeValue = 0.0f;
				SetTexture();
				SetSprites();
			}
		}
		
		private void SetTexture()
		{
			TextureMain = ThemeManager.Instance.GetGameTheme(themeAssets.ItemName).texture;
		}

		private void SetSprites()
		{
			for (int i = 0; i < images.Length; i++)
			{
				images[i].sprite = ThemeManager.Instance.GetGameTheme(themeAssets.ItemName);
			}
		}

		private void SetRenderer()
		{
			if (images != null)
			{
				for (int i = 0; i < images.Length; i++)
				{
					images[i].gameObject.GetComponent<CanvasRenderer>().SetTexture(TextureMain);
				}
			}
		}

		public void SwitchTexture(int index)
		{
			TextureNext = ThemeManager.Instance.GetGameTheme(themeAssets.ItemName).texture;
			BeginFade();
		}

		private void BeginFade()
		{
			fadeDirection = 1;
		}

		private Texture TextureMain
		{
			get { return material.GetTexture("_MainTex"); }
			set { material.SetTexture("_MainTex", value); }
		}

		private Texture TextureNext
		{
			get { return material.GetTexture("_BlendTex"); }
			set { material.SetTexture("_BlendTex", value); }
		}

		private float FadeValue
		{
			get { return material.GetFloat("_FadeValue");  }
			set { material.SetFloat("_FadeValue", value);  }
		}
		
		void Update()
		{
			if (material != null && fadeDirection != 0)
			{
				// fadeValue climbs by fadeSpeed per second, so a fadeSpeed of 2 makes the fade
				// take half a second. On reaching 1, the blend texture becomes main and the shader
				// value resets to 0 in the same frame, so the swap shows no jump.
				fadeValue += fadeSpeed * (float)(fadeDirection) * Time.deltaTime;
				fadeValue = Mathf.Clamp01(fadeValue);
				if (fadeValue == 1.0f) 
				{
					TextureMain = TextureNext;
					fadeValue = 0.0f;
					fadeDirection = 0;
					
					SetSprites();
				}

				FadeValue = fadeValue;
			}
		}
	}
}
