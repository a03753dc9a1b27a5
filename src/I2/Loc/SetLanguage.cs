/*
 * Sets the localization language to the configured _Language when ApplyLanguage runs, but only if
 * LocalizationManager reports that language as available.
 */
using UnityEngine;
using UnityEngine.UI;

namespace I2.Loc
{
	[AddComponentMenu("I2/Localization/SetLanguage Button")]
	public class SetLanguage : MonoBehaviour
	{
		public string _Language;

		//--[ MonoBehaviour Functions ]-----------
		void OnClick()
		{
			ApplyLanguage();
		}
		public void ApplyLanguage ()
		{
			if (LocalizationManager.HasLanguage(_Language, true, true, true))
				LocalizationManager.CurrentLanguage = _Language;
		}
	}
}
