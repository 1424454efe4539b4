/// <summary>
/// Four customization slots, HEAD through BODY, with values zero to three.
/// </summary>
public enum CustomizationSlot
{
    HEAD,
    GLASSES,
    NECK,
    BODY
}
