/// <summary>
/// Two multiplayer modes for a minigame: cooperative or versus.
/// </summary>
public enum MinigameMultiplayerType
{
    cooperative,
    versus
}
