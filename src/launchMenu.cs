/*
 * Fades the launch screen in over one second. After time seconds it checks every half second
 * whether themes are ready, then loads the main scene if a language was chosen, or the language
 * selection scene otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
using CardGameSystem.Theme;

public class launchMenu : MonoBehaviour
{
	public float time;
	public string mainScene = "mainScene";

	CanvasGroup canvasGroup;

	float alpha = 0;

	void Start()
    {
		canvasGroup = GetComponent<CanvasGroup>();
		canvasGroup.alpha = alpha;

		ThemeManager manager = ThemeManager.Instance;

		InvokeRepeating("LoadScene", time, 0.5f);
	}

	void LoadScene()
	{
		// Both branches wait for ThemesAreReady and cancel the repeat before loading, so only one
		// scene load starts.
		if (GameSettings.LanguageSelected)
		{
			if (ThemeManager.Instance.ThemesAreReady)
			{
				CancelInvoke("LoadScene");
				CyveTix.Game.UI.UIScene.LoadScene(mainScene);
			}
		}
		else
		{
			if (ThemeManager.Instance.ThemesAreReady)
			{
				CancelInvoke("LoadScene");
				CyveTix.Game.UI.UIScene.LoadScene("SelectLanguage");
			}
			
		}
	}

	void Update()
    {
		alpha = Mathf.Clamp01(alpha + Time.deltaTime);

		canvasGroup.alpha = alpha;
    }
}
