/*
 * A serializable pony entry: an addressable prefab plus a localization term picked for its name.
 */
using System;
using UnityEngine.AddressableAssets;
using I2.Loc;

[Serializable]
public class MinigamePony
{
    public AssetReference ponyPrefab;
    [TermsPopup] public string ponyName;
}
