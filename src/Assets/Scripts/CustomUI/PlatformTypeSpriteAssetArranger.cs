/*
 * A serializable EnumArranger that maps each PlatformType to a TMP_SpriteAsset.
 */
using Fenmetro;
using TMPro;

[System.Serializable]
public class PlatformTypeSpriteAssetArranger : EnumArranger<PlatformType, TMP_SpriteAsset>
{
}
