using System;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Data.Localization;
using GalraLio.MyGym.DataProcessing.CSV;
using UnityEngine;

namespace GalraLio.MyGym.Data
{
    /// <summary>
    /// The game's texts in the player's language. The language list and the texts come from an
    /// ILocalizationDataProvider: first the small built-in set (Initial), then the full
    /// balance-table set (DataTables). The text table has a key column ("id") and one column per
    /// language, named by the language's localizationId. The chosen language is kept in
    /// PlayerPrefs under "LocalizationLanguage"; without one, the device language is used, then
    /// English, then the first language of the list.
    /// </summary>
    public class Loc
    {
        public const string LanguagePrefsKey = "LocalizationLanguage";
        private const string KeyColumn = "id";
        private const string DefaultLanguageId = "English";

        public static Loc instance { get; } = new Loc();

        private readonly Dictionary<string, string> texts = new Dictionary<string, string>();
        private List<LocalizationLanguageItem> languages = new List<LocalizationLanguageItem>();

        public LocalizationLanguageItem currentLanguageInfo { get; private set; }

        public IEnumerable<LocalizationLanguageItem> allSupportedLanguages => languages;

        /// <summary>Loads the language list and the texts of the chosen language.</summary>
        public void Init(ILocalizationDataProvider provider)
        {
            string savedId = PlayerPrefs.HasKey(LanguagePrefsKey) ? PlayerPrefs.GetString(LanguagePrefsKey) : null;
            Load(provider, savedId);
        }

        /// <summary>Switches to another language and remembers the choice.</summary>
        public void SetLanguage(string localizationId, ILocalizationDataProvider provider)
        {
            PlayerPrefs.SetString(LanguagePrefsKey, localizationId);
            PlayerPrefs.Save();
            Load(provider, localizationId);
        }

        public string GetLocalisationLanguageName(LocalizationLanguageItem language)
        {
            if (language == null)
                return string.Empty;
            return string.IsNullOrEmpty(language.name) ? language.languageId : language.name;
        }

        /// <summary>
        /// The text for a key in the current language, formatted with the arguments if any. A key
        /// with no text gives the key itself.
        /// </summary>
        public static string Get(string key, params object[] args)
        {
            if (key == null)
                return string.Empty;
            if (!instance.texts.TryGetValue(key, out var text) || text == null)
                return key;
            if (args == null || args.Length == 0)
                return text;
            try
            {
                return string.Format(text, args);
            }
            catch (FormatException)
            {
                Debug.LogWarningFormat("Localization text '{0}' does not fit its {1} arguments.", key, args.Length);
                return text;
            }
        }

        /// <summary>How many texts have the keys prefix0, prefix1, ... without a gap.</summary>
        public static int CountWithPrefix(string prefix)
        {
            int count = 0;
            while (instance.texts.ContainsKey(prefix + count))
                count++;
            return count;
        }

        /// <summary>The text with the key prefix + index.</summary>
        public static string GetWithPrefix(string prefix, int index) => Get(prefix + index);

        private void Load(ILocalizationDataProvider provider, string wantedLocalizationId)
        {
            var parser = new Parser();

            string languagesData = provider?.LanguagesData;
            if (!string.IsNullOrEmpty(languagesData))
                languages = parser.ParseStringToObjects<LocalizationLanguageItem>(languagesData).ToList();

            currentLanguageInfo =
                languages.FirstOrDefault(l => wantedLocalizationId != null && l.localizationId == wantedLocalizationId)
                ?? languages.FirstOrDefault(l => l.languageId == Application.systemLanguage.ToString())
                ?? languages.FirstOrDefault(l => l.languageId == DefaultLanguageId)
                ?? languages.FirstOrDefault()
                ?? currentLanguageInfo;

            string localizationData = provider?.LocalizationData;
            if (string.IsNullOrEmpty(localizationData) || currentLanguageInfo == null)
                return;

            texts.Clear();
            foreach (var row in parser.ParseString(localizationData))
            {
                string key = row.ContainsKey(KeyColumn) ? row[KeyColumn] : row[0];
                if (string.IsNullOrEmpty(key) || !row.ContainsKey(currentLanguageInfo.localizationId))
                    continue;
                texts[key] = row[currentLanguageInfo.localizationId];
            }
        }
    }
}
