using System;
using System.Collections.Generic;
using UnityEngine;

namespace Mvvm
{
    /// <summary>
    /// The game's texts in the chosen language, read from Resources/Localization/&lt;Language&gt;.txt
    /// (one "key=text" a line; "#" starts a comment line; "\n" in a text is a line break). English
    /// is read first, so a key the chosen language lacks keeps its English text, and a key no file
    /// has comes back as itself. The chosen language is kept in PlayerPrefs; setting it publishes
    /// the service, so OnLocalization handlers and [Localized] members update.
    /// </summary>
    public class LocalizationService
    {
        private const string LanguageKey = "Language";
        private const string Folder = "Localization/";

        private static LocalizationService _instance;

        private readonly Dictionary<string, string> _texts = new Dictionary<string, string>();
        private SystemLanguage _language;

        static LocalizationService()
        {
            FrameworkState.Cleared += () => _instance = null;
        }

        public static LocalizationService Instance
        {
            get
            {
                FrameworkState.Check();
                if (_instance == null)
                {
                    _instance = new LocalizationService();
                    _instance.Load(StoredLanguage());
                }
                return _instance;
            }
        }

        public SystemLanguage Language
        {
            get { return _language; }
            set
            {
                Load(value);
                PlayerPrefs.SetString(LanguageKey, value.ToString());
                Messenger<LocalizationService>.Publish(this);
            }
        }

        public string Get(string key)
        {
            string text;
            if (key != null && _texts.TryGetValue(key, out text))
            {
                return text;
            }
            return key;
        }

        private static SystemLanguage StoredLanguage()
        {
            string stored = PlayerPrefs.GetString(LanguageKey, string.Empty);
            foreach (SystemLanguage language in Enum.GetValues(typeof(SystemLanguage)))
            {
                if (language.ToString() == stored)
                {
                    return language;
                }
            }
            return Application.systemLanguage;
        }

        private void Load(SystemLanguage language)
        {
            _language = language;
            _texts.Clear();
            Read(SystemLanguage.English.ToString());
            if (language != SystemLanguage.English)
            {
                Read(language.ToString());
            }
        }

        private void Read(string file)
        {
            TextAsset asset = Resources.Load<TextAsset>(Folder + file);
            if (asset == null)
            {
                return;
            }

            foreach (string raw in asset.text.Split('\n'))
            {
                string line = raw.TrimEnd('\r');
                int split = line.IndexOf('=');
                if (line.TrimStart().StartsWith("#") || split <= 0)
                {
                    continue;
                }
                _texts[line.Substring(0, split).Trim()] = line.Substring(split + 1).Replace("\\n", "\n");
            }
        }
    }
}
