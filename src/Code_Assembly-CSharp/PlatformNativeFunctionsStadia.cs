/// <summary>
/// An empty subclass of PlatformNativeFunctions that adds no members.
/// </summary>
public class PlatformNativeFunctionsStadia : PlatformNativeFunctions
{
}
