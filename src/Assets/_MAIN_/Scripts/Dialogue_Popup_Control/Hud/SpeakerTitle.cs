/// <summary>
/// Dialogue speaker identifiers. NONE is zero and the rest count up from one.
/// </summary>
public enum SpeakerTitle
{
    NONE = 0,
    SUNNY,
    HITCH,
    IZZY,
    PIPP,
    ZIPP,
    NEUTRAL
}
