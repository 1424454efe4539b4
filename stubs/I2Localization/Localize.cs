// Stand-in for I2 Localization's Localize: writes its term's translation into the text (or the clip) of a component on its GameObject.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace I2.Loc
{
    public class Localize : MonoBehaviour
    {
        public string mTerm = string.Empty;
        public List<Object> TranslatedObjects = new List<Object>();

        string _lastLanguage;

        public string Term
        {
            get => mTerm;
            set => SetTerm(value);
        }

        void OnEnable()
        {
            OnLocalize();
        }

        void Start()
        {
            OnLocalize();
        }

        public void SetTerm(string primary)
        {
            if (!string.IsNullOrEmpty(primary))
            {
                mTerm = primary;
            }
            OnLocalize(true);
        }

        public void OnLocalize(bool Force = false)
        {
            if (!Force && (!enabled || !gameObject.activeInHierarchy))
            {
                return;
            }
            string language = LocalizationManager.CurrentLanguageCode;
            if (string.IsNullOrEmpty(mTerm) || (!Force && _lastLanguage == language))
            {
                return;
            }
            _lastLanguage = language;
            string translation = LocalizationManager.GetTranslation(mTerm);
            if (translation == null)
            {
                return;
            }
            // This stub finds the target by reflection: the first other component with a writable
            // string text property gets the translation, and only failing that a clip property. I2
            // Localization instead goes through its registered localize targets for known
            // component types.
            foreach (Component c in GetComponents<Component>())
            {
                PropertyInfo text = Writable(c, "text");
                if (c != this && text != null && text.PropertyType == typeof(string))
                {
                    text.SetValue(c, translation);
                    return;
                }
            }
            foreach (Component c in GetComponents<Component>())
            {
                PropertyInfo clip = Writable(c, "clip");
                if (c != this && clip != null && typeof(Object).IsAssignableFrom(clip.PropertyType))
                {
                    string assetName = translation.Substring(translation.LastIndexOf('/') + 1);
                    clip.SetValue(c, TranslatedObjects.FirstOrDefault(o => o != null && clip.PropertyType.IsInstanceOfType(o) && string.Equals(o.name, assetName, System.StringComparison.OrdinalIgnoreCase)));
                    return;
                }
            }
        }

        static PropertyInfo Writable(Component c, string name)
        {
            return c.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(p => p.Name == name && p.CanWrite);
        }
    }
}
