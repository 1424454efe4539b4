/// <summary>
/// Two look-at target kinds: CHARACTER and ENVIRONMENTAL.
/// </summary>
public enum LookAtTargetType
{
    CHARACTER,
    ENVIRONMENTAL
}
