/*
 * Cycles through the supported languages to preview a language name and, on confirmation, saves
 * the chosen code in the menu's data object. It then loads the new localization behind the shot
 * screen and restores focus. The index field links the steps: OnEnable sets it to the active
 * language, Move shifts it, and OnSelected reads it. The language list is fetched again on each
 * call rather than cached.
 */
using System.Collections.Generic;
using Fenmetro;
using UnityEngine;

public class LanguageSelector : MonoBehaviour
{
    public AudioMenu audioMenu;
    public SetShotScreen setShotScreen;
    public Transform langNames;
    int index;

    void OnEnable() {
        var cur = I2.Loc.LocalizationManager.CurrentLanguageCode;
        BaseSystem baseSystem = BaseSystem.Get();
        var langs = GetSupportedLanguageParams();

        SupportedLanguageParams currentLang = langs.Find(x => x.code == I2.Loc.LocalizationManager.CurrentLanguageCode);
        // Keeps index at the list position of the active code, so Move and OnSelected start from
        // it.
        index = langs.FindIndex(x => x.code == I2.Loc.LocalizationManager.CurrentLanguageCode);

        ShowLangname(currentLang.code);
    }

    public void OnValueUp() {
        Move(1);
    }

    public void OnValueDown() {
        Move(-1);
    }

    void ShowLangname(string langName) {
        
        foreach (Transform t in langNames) {
            // Only the child whose object name equals the code stays active, so child names must
            // match language codes exactly.
            t.gameObject.SetActive(langName == t.name);     
        }
    }

    public void OnSelected() {
        BaseSystem baseSystem = BaseSystem.Get();
        var langs = GetSupportedLanguageParams();
        SupportedLanguageParams langData = langs[index];
        // Picking the language that is already active does nothing.
        if (langData.code != I2.Loc.LocalizationManager.CurrentLanguageCode) {
            var langsI2 = I2.Loc.LocalizationManager.GetAllLanguagesCode();
            Focusable.Blur();
            var data = audioMenu.dataObject.GetObject();
            if (data.ContainsKey("lang")) {
                data["lang"] = langData.code;
            } else {
                data.Add("lang", langData.code);
            }
            // The language is saved first, then the shot screen goes in, and only then is the
            // localization loaded; OnLanguageLoaded takes the screen out again.
            audioMenu.dataObject.Save(() => {
                Debug.Log("<<<<<<<<<<<<<<<<<<<<<<<<<<< Save lang: " + langData.code);
                setShotScreen.GoIn(() => {
                    baseSystem.i2LManager.LoadI2L(langData.code, OnLanguageLoaded);
                }, SpeakerTitle.NONE);
            });
            
        }
    }

    void OnLanguageLoaded() {
        setShotScreen.GoOut(null);

        // Focus returns to the enclosing Selectables, because OnSelected blurred all focus before
        // saving.
        var selectables = GetComponentInParent<Selectables>();
        if (selectables != null) {
            selectables.Focus();
        }

    }

    void Move(int direction) {
        BaseSystem baseSystem = BaseSystem.Get();
        var langs = GetSupportedLanguageParams();
        
        index = Fenmetro.Math3d.Mod(index + direction, langs.Count);

        SupportedLanguageParams langData = langs[index];

        ShowLangname(langData.code);
    }

    List<SupportedLanguageParams> GetSupportedLanguageParams() {
        return BaseSystem.Get().i2LManager.supportedLanguages.GetSupportedLanguages(); 
    }
}
