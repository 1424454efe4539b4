/*
 * Sets the I2.Loc current language code, then calls onLoaded at once if one is given.
 */
using System;
using UnityEngine;

public class I2LManager : MonoBehaviour
{
    public SupportedLanguages supportedLanguages;

    public void LoadI2L(string code, Action onLoaded)
    {
        I2.Loc.LocalizationManager.CurrentLanguageCode = code;
        onLoaded?.Invoke();
    }
}
