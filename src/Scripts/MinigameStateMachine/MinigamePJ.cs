/// <summary>
/// Six playable ponies. FashionGUI uses each value's number as a sprite index.
/// </summary>
public enum MinigamePJ
{
    Sunny,
    Hitch,
    Izzy,
    Pipp,
    Zipp,
    Sprout
}
