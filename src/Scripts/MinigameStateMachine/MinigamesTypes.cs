/// <summary>
/// Names the five minigames.
/// </summary>
public enum MinigamesTypes
{
    HerdingBunnies,
    HerdingCrabs,
    DashThroughTheSky,
    Runner,
    FashionShow
}
