// Stand-in for I2 Localization's I2.Loc.LocalizationManager and LanguageSourceData: languages and terms
// come from Resources/I2Languages.json; the chosen language is kept in PlayerPrefs under "I2 Language".
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace I2.Loc
{
    public class LanguageSourceData
    {
        internal readonly List<string> languageNames = new List<string>();
        internal readonly List<string> languageCodes = new List<string>();
        // Language code -> (term -> text).
        internal readonly Dictionary<string, Dictionary<string, string>> terms = new Dictionary<string, Dictionary<string, string>>();

        // Reads {"languages": [{"name", "code"}], "terms": {"<code>": {"<term>": "<text>"}}}.
        internal static LanguageSourceData Parse(string json)
        {
            var source = new LanguageSourceData();
            using (JsonDocument document = JsonDocument.Parse(json))
            {
                JsonElement root = document.RootElement;
                foreach (JsonElement language in root.GetProperty("languages").EnumerateArray())
                {
                    source.languageNames.Add(language.GetProperty("name").GetString());
                    source.languageCodes.Add(language.GetProperty("code").GetString());
                }
                JsonElement termsByCode;
                if (root.TryGetProperty("terms", out termsByCode))
                {
                    foreach (JsonProperty code in termsByCode.EnumerateObject())
                    {
                        var texts = new Dictionary<string, string>();
                        foreach (JsonProperty term in code.Value.EnumerateObject())
                            texts[term.Name] = term.Value.GetString();
                        source.terms[code.Name] = texts;
                    }
                }
            }
            return source;
        }

        internal string GetText(string code, string term)
        {
            Dictionary<string, string> texts;
            string text;
            if (code != null && terms.TryGetValue(code, out texts) && texts.TryGetValue(term, out text))
                return text;
            return null;
        }
    }

    public static class LocalizationManager
    {
        const string PrefsKey = "I2 Language";
        const string DataPath = "I2Languages";

        static readonly List<LanguageSourceData> sources = new List<LanguageSourceData>();

        public static List<LanguageSourceData> Sources
        {
            get { return sources; }
        }

        // The remembered language if the data still has it, else the first language of the data.
        public static string CurrentLanguage
        {
            get
            {
                string language = FindLanguage(PlayerPrefs.GetString(PrefsKey, ""), true);
                if (language == null)
                {
                    List<string> all = GetAllLanguages();
                    language = all.Count > 0 ? all[0] : "";
                }
                return language;
            }
            set
            {
                SetLanguageAndCode(value, GetLanguageCode(value));
            }
        }

        public static string CurrentLanguageCode
        {
            get { return GetLanguageCode(CurrentLanguage); }
        }

        public static void UpdateSources()
        {
            sources.Clear();
            TextAsset data = Resources.Load<TextAsset>(DataPath);
            if (data != null)
                sources.Add(LanguageSourceData.Parse(data.text));
            else
                Debug.LogWarning("I2 Localization: Resources/" + DataPath + " not found");
        }

        /// <summary>
        /// SkipDisabled is not read: every language in the data is listed, whereas I2 leaves out
        /// languages marked disabled when it is true.
        /// </summary>
        public static List<string> GetAllLanguages(bool SkipDisabled = true)
        {
            InitializeIfNeeded();
            var languages = new List<string>();
            foreach (LanguageSourceData source in sources)
            {
                foreach (string name in source.languageNames)
                {
                    if (!languages.Contains(name))
                        languages.Add(name);
                }
            }
            return languages;
        }

        // The code of a language of the data ("" if there is none); a name with a region such as
        // "English (Canada)" also finds "English".
        public static string GetLanguageCode(string Language)
        {
            InitializeIfNeeded();
            string name = FindLanguage(Language, true);
            foreach (LanguageSourceData source in sources)
            {
                int index = source.languageNames.IndexOf(name);
                if (index >= 0)
                    return source.languageCodes[index];
            }
            return "";
        }

        /// <summary>
        /// SkipDisabled is ignored here as well, so a language that I2 would treat as disabled
        /// still counts as present.
        /// </summary>
        public static bool HasLanguage(string Language, bool AllowDiscartingRegion = true, bool Initialize = true, bool SkipDisabled = true)
        {
            if (Initialize)
                InitializeIfNeeded();
            return FindLanguage(Language, AllowDiscartingRegion) != null;
        }

        // Switches to a language of the data and remembers it; an unknown name changes nothing. The code
        // kept is the data's code for that language.
        public static void SetLanguageAndCode(string LanguageName, string LanguageCode)
        {
            string name = FindLanguage(LanguageName, true);
            if (name == null)
            {
                Debug.LogWarning("I2 Localization: unknown language " + LanguageName + " (" + LanguageCode + ")");
                return;
            }
            // Only the remembered name changes. I2 also relocalizes its loaded localized
            // components and raises OnLocalizeEvent, so here text already on screen keeps its old
            // language until it is read again.
            PlayerPrefs.SetString(PrefsKey, name);
        }

        // The term's text in the current (or the given) language, else in the first language that has
        // it, else the term itself. RTL fixing and parameters are not needed by the callers' languages.
        public static string GetTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true,
            bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null)
        {
            if (string.IsNullOrEmpty(Term))
                return Term ?? "";
            InitializeIfNeeded();
            string code = GetLanguageCode(string.IsNullOrEmpty(overrideLanguage) ? CurrentLanguage : overrideLanguage);
            foreach (LanguageSourceData source in sources)
            {
                string text = source.GetText(code, Term);
                if (text != null)
                    return text;
            }
            foreach (LanguageSourceData source in sources)
            {
                foreach (string otherCode in source.languageCodes)
                {
                    string text = source.GetText(otherCode, Term);
                    if (text != null)
                        return text;
                }
            }
            return Term;
        }

        static void InitializeIfNeeded()
        {
            if (sources.Count == 0)
                UpdateSources();
        }

        static string FindLanguage(string language, bool allowDiscardingRegion)
        {
            if (string.IsNullOrEmpty(language))
                return null;
            List<string> all = GetAllLanguages();
            foreach (string name in all)
            {
                if (string.Equals(name, language, System.StringComparison.OrdinalIgnoreCase))
                    return name;
            }
            if (allowDiscardingRegion)
            {
                string bare = WithoutRegion(language);
                foreach (string name in all)
                {
                    if (string.Equals(WithoutRegion(name), bare, System.StringComparison.OrdinalIgnoreCase))
                        return name;
                }
            }
            return null;
        }

        static string WithoutRegion(string language)
        {
            int index = language.IndexOf('(');
            return (index > 0 ? language.Substring(0, index) : language).Trim();
        }
    }
}
