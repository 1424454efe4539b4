/// <summary>
/// Who plays a minigame: adventure, multiplayer or single player.
/// </summary>
public enum MinigamePlayersType
{
    adventure,
    multiplayer,
    singlePlayer
}
