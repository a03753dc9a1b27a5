using System;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace EldeTo.Localization 
{
	// Localize make your game to Localization spects using
	// Localization files

	// Two optional way to do this.
	// 1st Using even text
	//
	//		button.text = Localize.Text("anyRandomText")
	//
	//		button.text = Localize.Text(SomeMonoBehaviour.MyText)
	//
	//		The Localize.Text(...) function find the right language match from
	//		data files and change the text value to new local language text
	//
	// 2nd Using key text
	//
	//		button.text = Localize.Key("my key")
	//
	//		The Localize.Key("my key") function find the localization text from
	//		localization dictionary matching key=="my key".
	//
	//		Localize primary diffrence from 1st and 2nd solutin that it take the
	//		localize text direct from localize dictionary no need to Find a text
	//		value - > Same value could have a many more diffrent localize key's

	public class Localize {

		/// <summary>
		/// Created lazily on first use of any static member; settings and root language load once
		/// and are kept.
		/// </summary>
		private static Localize instance;

		private LocalizationSettings settings;
		private LanguageData root;
		private LanguageData curr;
		private LanguageData otherLanguage;

		private static Localize Instance 
		{
			get 
			{
				if (instance == null)
				{
					instance = new Localize();
					// Load settings first
					instance.LoadSettings();
				}

				return instance;
			}
		}


		private void LoadSettings ()
		{
			settings = Resources.Load<LocalizationSettings> ("LocalizationSettings");
			root = LanguageData.Load (settings.RootLanguage);
		}

		private void LoadLanguage (string language)
		{
			curr = LanguageData.Load (language);
			if (curr == null)
			{
				Debug.Log("Localization file [" + language + "] did not found! We are use root language");
				curr = root;
				return;
			}


			// Second-option data is only replaced here, so falling back to root above leaves the
			// previous second option in place.
			otherLanguage = LanguageData.Load (curr.UseOtherLanguage);
		}

		public static bool UseCollector { get; set; }

		public static string RootLanguage ()
		{
			if (Instance.settings != null)
				return Instance.settings.RootLanguage;
			
			return string.Empty;
		}

		public static string GetSystemLanguage ()
		{
			CultureInfo ci = CultureInfo.CurrentCulture;

			return ci.Name;
		}

		public static bool IsLanguageSupported (string language)
		{
			if (language != null && Instance.settings != null)
			{
				foreach (string lang in Instance.settings.Languages)
				{
					if (lang == language)
						return true;
				}
			}

			return false;
        }
        public static bool UseLanguage (string language)
		{
			// Unsupported or null names leave the current language unchanged, yet the method still
			// reports true.
			if (language != null && Instance.settings != null && IsLanguageSupported(language))
				Instance.LoadLanguage (language);
			return true;
		}

		public static string Text(string value)
		{
			return Instance.TranslateValue (value);
		}

		public static string Key (string key)
		{
			if (UseCollector)
				Instance.AddToCollector (key);

			return Instance.TranslateKey (key);
		}

		/// <summary>
		/// Instance member, so a Localize object is needed to call it even though it reads the
		/// shared instance.
		/// </summary>
		public UnityEngine.Object Object (string key)
		{
			return Instance.TranslateObject (key);
		}

		public static string Value(string value)
		{
			return value;
		}

		private UnityEngine.Object TranslateObject (string key)
		{
			if (curr != null)
			{
				KeyValueItem item = curr.FindWithKey (key);
				if (item != null)
					return item.Object;
			}

			if (otherLanguage != null)
			{
				KeyValueItem item = otherLanguage.FindWithKey (key);
				if (item != null)
					return item.Object;
			}

			if (root != null)
			{
				KeyValueItem item = root.FindWithKey (key);
				if (item != null)
					return item.Object;
			}
				
			return null;
		}

		/// <summary>
		/// Lookup order is current, then second option, then root; the first language holding the
		/// key wins.
		/// </summary>
		private string TranslateKey (string value)
		{
			if (curr != null)
			{
				KeyValueItem item = curr.FindWithKey (value);
				if (item != null)
					return item.Value;
			}

			if (otherLanguage != null)
			{
				KeyValueItem item = otherLanguage.FindWithKey (value);
				if (item != null)
					return item.Value;
			}

			if (root != null)
			{
				KeyValueItem item = root.FindWithKey (value);
				if (item != null)
					return item.Value;
			}

			// This fixed text is shown for every key found in no language, so callers cannot tell
			// it from a real translation.
			return "Language is missing";
		}

		/// <summary>
		/// Text is matched against root values, then its key is translated; text absent from root
		/// comes back unchanged.
		/// </summary>
		private string TranslateValue (string value)
		{
			if (root != null)
			{
				KeyValueItem item = root.FindWithValue (value);
				if (item != null)
					return TranslateKey(item.Key);
			}

			return value;
		}

		private void AddToCollector (string value)
		{
			// Opens and appends once per key request, so repeated keys are written repeatedly.
			using (StreamWriter sw = File.AppendText ("C:/Localization/Localization.txt"))
			{
				sw.WriteLine (value);
			}
		}
	}
}
