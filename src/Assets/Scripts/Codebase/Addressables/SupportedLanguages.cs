/*
 * Stores an Inspector-edited list of languages, each pairing a code with an audio flag and an
 * asset reference.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;

[System.Serializable]
public class SupportedLanguageParams
{
    public string code;
    public bool localizedAudio = true;
    public AssetReference assetReference;
}

[CreateAssetMenu(fileName = "SupportedLanguages", menuName = "ScriptableObjects/SupportedLanguages", order = 40)]
public class SupportedLanguages : ScriptableObject
{
    public SupportedLanguageParams[] supportedLanguages;
    public List<SupportedLanguageParams> GetSupportedLanguages()
    {
        // Copies the array into a new list; changing the list leaves the asset's array alone,
        // though entries stay shared.
        return new List<SupportedLanguageParams>(supportedLanguages);
    }
}
