/*
 * Fills a UI Dropdown on this object with every available language each time it is enabled and
 * selects the current language. Picking an option makes that option's text the current language.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace I2.Loc
{
	[AddComponentMenu("I2/Localization/SetLanguage Dropdown")]
	public class SetLanguageDropdown : MonoBehaviour
	{
		//--[ MonoBehaviour Functions ]-----------
		void OnEnable()
		{
			Dropdown dropdown = GetComponent<Dropdown>();
			if (dropdown == null)
				return;
			
			var ActiveLanguage     = LocalizationManager.CurrentLanguage;
			// When no sources are registered yet, sources are updated before the language list is
			// read.
			if (LocalizationManager.Sources.Count==0)
				LocalizationManager.UpdateSources();

			List<string> Languages = LocalizationManager.GetAllLanguages(true);

			dropdown.ClearOptions();
			dropdown.AddOptions(Languages);
			dropdown.value = Languages.IndexOf(ActiveLanguage);

			// Removing the listener before adding it means repeated enables do not stack duplicate
			// listeners.
			dropdown.onValueChanged.RemoveListener(OnValueChanged);
			dropdown.onValueChanged.AddListener(OnValueChanged);
		}
		
		void OnValueChanged(int index)
		{
			Dropdown dropdown = GetComponent<Dropdown>();
			// A negative index is reset to the first option before its text is read.
			if (index<0)
			{
				index = 0;
				dropdown.value = index;
			}

			LocalizationManager.CurrentLanguage = dropdown.options[index].text;


		}
	}
}
