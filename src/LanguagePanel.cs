/*
 * Lists each language the localization manager returns as a button and highlights the current one.
 * Picking a button switches the language, and Continue records that a language was chosen and
 * loads the next scene. LanguageButton reaches the panel through the static Instance, which is set
 * in the panel's Start.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using I2.Loc;

public class LanguageButton : MonoBehaviour
{
	public Image selectionImage;
	public TextMeshProUGUI textTitle;

	public string Code { get; set; }

	public string Language
	{
		get { return textTitle.text; }
		set { textTitle.text = value; }
	}

	/// <summary>
	/// Selection is shown only by whether the highlight image is enabled.
	/// </summary>
	public bool Selected
	{
		get { return selectionImage.enabled; }
		set { selectionImage.enabled = value; }
	}

	public void Select()
	{
		// Needs LanguagePanel.Instance, which is set once the panel's Start has run.
		LanguagePanel.Instance.SelectButton(this);
	}
}

public class LanguagePanel : MonoBehaviour
{
	public static LanguagePanel Instance { get; private set; }

	public LanguageButton buttonPrefab;
	public Transform content;

	public List<LanguageButton> buttons = new List<LanguageButton>();

	public string continueToScene = "mainScene2";


	void Start()
	{
		Instance = this;

		CreateButtons();
		DeselectAll();
		// Deselects first so only the button whose display name equals the current language ends
		// up highlighted; if none matches, none is marked.
		SelectLanguage();
	}

	public void CreateButtons()
	{
		List<string> languages = LocalizationManager.GetAllLanguages();

		foreach(string lang in languages)
		{
			LanguageButton button = Instantiate<LanguageButton>(buttonPrefab, content);
			button.Language = lang;
			button.Code = LocalizationManager.GetLanguageCode(lang);
			buttons.Add(button);
		}
	}

	void DeselectAll()
	{
		foreach(LanguageButton button in buttons)
		{
			button.Selected = false;
		}
	}

	void SelectLanguage()
	{
		foreach (LanguageButton button in buttons)
		{
			if(string.Equals(button.Language, LocalizationManager.CurrentLanguage))
			{
				button.Selected = true;
				break;
			}
		}
	}

	/// <summary>
	/// Keeps a single highlighted button, then applies both the display name and the code stored
	/// when the button was created.
	/// </summary>
	public void SelectButton(LanguageButton button)
	{
		DeselectAll();
		button.Selected = true;
		LocalizationManager.SetLanguageAndCode(button.Language, button.Code);
	}

	public void Continue()
	{
		// The launch menu reads this flag to choose between the main scene and the language
		// screen.
		GameSettings.LanguageSelected = true;

		CyveTix.Game.UI.UIScene.LoadScene(continueToScene);
	}
}
