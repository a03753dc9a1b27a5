using System;
using System.Collections.Generic;
using UnityEngine;

namespace EldeTo.Localization 
{
	/// <summary>
	/// This is a primary localization settings file.
	/// It names the Root language and lists the supported languages.
	/// A locale language file may name a Second Option language.
	/// ( an example you can make selection "Euskara" localization file.
	/// If some of texts did not found on Euskara language file it refer (use)
	/// a value from "Second Option language" What we choose like "Spanish"
	/// and if language missing from "Spanish" it refer to "Root language"
	/// (English in this example) 
	/// 
	/// </summary>

	[Serializable]
	public class LocalizationSettings : ScriptableObject 
	{
		/// <summary>
		/// Language name loaded by Localize at startup and used as the last fallback for every
		/// lookup.
		/// </summary>
		[SerializeField]
		public string RootLanguage;

		[SerializeField]
		public List<string> Languages = new List<string>();

		public static LocalizationSettings LoadSettings()
		{
			// The asset must be named "LocalizationSettings" under a Resources folder; if it is
			// missing, the log line below throws.
			var asset = Resources.Load<LocalizationSettings> ("LocalizationSettings");
			Debug.Log ("LoadSettings() - Root: " + asset.RootLanguage);

			foreach (string lang in asset.Languages)
			    Debug.Log("Language: " + lang);

			return asset;
		}

		/// <summary>
		/// Returns the position of the first exact, case-sensitive match, or -1 when the name is
		/// absent or null.
		/// </summary>
		public int LanguageToIndex (string useOtherLanguage)
		{
			for (int i = 0; i < Languages.Count; i++)
			{
				var lang = Languages[i];
				if (lang == useOtherLanguage)
					return i;
			}

			return -1;
		}

		/// <summary>
		/// Out-of-range indexes, including the -1 from LanguageToIndex, give an empty string
		/// instead of throwing.
		/// </summary>
		public string IndexToLanguage (int index)
		{
			if (index >= 0 && index < Languages.Count)
				return Languages[index];

			return string.Empty;
		}

	}
}
