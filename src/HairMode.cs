/// <summary>
/// Lists three hair modes: NONE, HIDE and BLEND.
/// </summary>
public enum HairMode
{
    NONE,
    HIDE,
    BLEND
}
