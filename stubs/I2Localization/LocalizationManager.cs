// Stand-in for I2 Localization's LocalizationManager: the game's terms read from Resources/I2Languages.json beside the running assembly, and the current language.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        public delegate void OnLocalizeCallback();

        class LanguageData
        {
            public string name;
            public string code;
        }

        class SourceData
        {
            public List<LanguageData> languages = new List<LanguageData>();
            public Dictionary<string, string[]> terms = new Dictionary<string, string[]>();
        }

        static string _sourcePath;
        static SourceData _source;
        static int _current = -1;

        public static event OnLocalizeCallback OnLocalizeEvent;

        public static string sourcePath
        {
            // Real I2 Localization loads its I2Languages source asset through Unity's Resources,
            // while this stub reads a JSON file, beside the running assembly unless this setter
            // names another path, and falls back to an empty source with a warning when the file
            // is missing.
            get => _sourcePath ?? Path.Combine(AppContext.BaseDirectory, "Resources", "I2Languages.json");
            set
            {
                _sourcePath = value;
                _source = null;
                _current = -1;
            }
        }

        public static string CurrentLanguageCode
        {
            get
            {
                InitializeIfNeeded();
                return _current >= 0 ? _source.languages[_current].code : string.Empty;
            }
            set
            {
                InitializeIfNeeded();
                int index = _source.languages.FindIndex(l => string.Equals(l.code, value, StringComparison.OrdinalIgnoreCase));
                if (index >= 0 && index != _current)
                {
                    _current = index;
                    PlayerPrefs.SetString("I2 Language", _source.languages[index].name);
                    LocalizeAll();
                }
            }
        }

        public static void InitializeIfNeeded()
        {
            if (_source != null)
            {
                return;
            }
            if (File.Exists(sourcePath))
            {
                _source = JsonConvert.DeserializeObject<SourceData>(File.ReadAllText(sourcePath)) ?? new SourceData();
            }
            else
            {
                Debug.LogWarning("I2 Localization: no language source at " + sourcePath);
                _source = new SourceData();
            }
            string saved = PlayerPrefs.GetString("I2 Language", string.Empty);
            _current = Math.Max(_source.languages.FindIndex(l => l.name == saved), 0);
            if (_source.languages.Count == 0)
            {
                _current = -1;
            }
        }

        public static string GetTranslation(string Term)
        {
            InitializeIfNeeded();
            if (string.IsNullOrEmpty(Term) || _current < 0 || !_source.terms.TryGetValue(Term, out string[] texts) || texts == null)
            {
                return null;
            }
            string text = _current < texts.Length ? texts[_current] : null;
            return string.IsNullOrEmpty(text) ? texts.FirstOrDefault(t => !string.IsNullOrEmpty(t)) : text;
        }

        public static string GetTermTranslation(string Term)
        {
            return GetTranslation(Term);
        }

        public static List<string> GetAllLanguagesCode()
        {
            InitializeIfNeeded();
            return _source.languages.Select(l => l.code).ToList();
        }

        static void LocalizeAll()
        {
            foreach (Localize localize in UnityEngine.Object.FindObjectsOfType<Localize>())
            {
                localize.OnLocalize();
            }
            if (OnLocalizeEvent != null)
            {
                OnLocalizeEvent();
            }
        }
    }
}
