// The texts of one language, a data asset named by the language under Resources, with the language to fall back on (written from its callers).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EldeTo.Localization
{
    [Serializable]
    public class LanguageData : ScriptableObject
    {
        /// <summary>
        /// The second option language, used for keys this language does not hold.
        /// </summary>
        public string UseOtherLanguage = string.Empty;

        public List<KeyValueItem> Items = new List<KeyValueItem>();

        /// <summary>
        /// Null when the name is empty or no such language asset exists.
        /// </summary>
        public static LanguageData Load(string language)
        {
            if (string.IsNullOrEmpty(language))
                return null;

            return Resources.Load<LanguageData>(language);
        }

        public KeyValueItem FindWithKey(string key)
        {
            foreach (KeyValueItem item in Items)
            {
                if (item.Key == key)
                    return item;
            }

            return null;
        }

        public KeyValueItem FindWithValue(string value)
        {
            foreach (KeyValueItem item in Items)
            {
                if (item.Value == value)
                    return item;
            }

            return null;
        }
    }
}
