using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AutoLocalization
{
    /// <summary>
    /// The game's texts, loaded once from the tab-separated text asset Resources/Localization: a key
    /// column, then a column per language named as in AvailableLanguage.
    /// </summary>
    public class LocalizationData
    {
        private static LocalizationData _entity;

        public static LocalizationData Entity
        {
            get
            {
                if (_entity == null)
                {
                    _entity = new LocalizationData(Resources.Load<TextAsset>("Localization").text);
                }

                return _entity;
            }
        }

        public AvailableLanguage CurrentLanguage { get; private set; }

        private readonly Dictionary<string, Dictionary<AvailableLanguage, string>> _texts = new Dictionary<string, Dictionary<AvailableLanguage, string>>();

        private LocalizationData(string table)
        {
            var rows = table.Split('\n').Select(line => line.TrimEnd('\r').Split('\t')).ToList();
            var languages = rows[0].Skip(1).Select(Enum.Parse<AvailableLanguage>).ToList();

            foreach (var row in rows.Skip(1).Where(r => r[0] != string.Empty))
            {
                _texts[row[0]] = Enumerable.Range(0, Math.Min(languages.Count, row.Length - 1))
                    .Where(i => row[i + 1] != string.Empty)
                    .ToDictionary(i => languages[i], i => row[i + 1]);
            }
        }

        public void ChangeLanguage(AvailableLanguage language)
        {
            CurrentLanguage = language;
        }

        /// <summary>
        /// The text in the current language, else in English; an unknown key gives itself back.
        /// </summary>
        public string GetLocalizedText(string key)
        {
            if (!_texts.TryGetValue(key, out var texts))
            {
                return key;
            }

            return texts.TryGetValue(CurrentLanguage, out var text) ? text : texts.GetValueOrDefault(AvailableLanguage.English, key);
        }
    }
}
