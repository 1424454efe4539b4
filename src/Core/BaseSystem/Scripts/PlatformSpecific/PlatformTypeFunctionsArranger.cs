/*
 * A serializable EnumArranger for PlatformType and PlatformNativeFunctions that adds no members.
 */
using Fenmetro;

[System.Serializable]
public class PlatformTypeFunctionsArranger : EnumArranger<PlatformType, PlatformNativeFunctions>
{
}
