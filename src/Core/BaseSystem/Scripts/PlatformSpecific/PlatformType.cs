/// <summary>
/// Platform identifiers; def is the last of six, with value five.
/// </summary>
public enum PlatformType
{
    stadia,
    steam,
    nSwitch,
    xbox,
    ps,
    def
}
