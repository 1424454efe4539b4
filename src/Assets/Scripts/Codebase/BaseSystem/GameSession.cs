/*
 * Holds play-session state as fields on a component: the minigame player count, the characters for
 * players one and two, the chosen minigame scene, the previous scene name and display flags.
 * Values are written through setters and read through matching getters, with players addressed as
 * 1 or 2.
 */
using UnityEngine;

/// <summary>
/// Part of BaseSystem which save data while play
/// </summary>
public class GameSession : MonoBehaviour
{
    public int numPlayersMinigame = 1;
    public MinigamePJ minigameP1;
    public MinigamePJ minigameP2;
    public MinigameSession minigameSession;
    public bool wearRollers;
    public string previousScene = "MenuScene";
    public bool showCollectedBits = true;
    string minigameScene;
    public void SetMinigameNumPlayers(int nPlyaers)
    {
        numPlayersMinigame = nPlyaers;
    }
    public int GetNumPlayers()
    {
        return numPlayersMinigame;
    }
    /// <summary>
    /// Only the element's scene name is kept.
    /// </summary>
    public void SetMinigame(MinigameListElement minigameElement)
    {
        minigameScene = minigameElement.sceneName;
    }
    public string GetMinigame()
    {
        return minigameScene;
    }
    public void SetMinigamePlayer(int nPlayer, MinigamePJ pj)
    {
        // Player numbers other than 1 and 2 are ignored.
        if (nPlayer == 1)
        {
            minigameP1 = pj;
        }
        else if (nPlayer == 2)
        {
            minigameP2 = pj;
        }
    }
    public MinigamePJ GetPjFromPlayer(int nPlayer)
    {
        if (nPlayer == 1)
        {
            return minigameP1;
        }
        else if (nPlayer == 2)
        {
            return minigameP2;
        }
        // Any number but 2 yields player one, so 0 or 3 returns minigameP1.
        return minigameP1;
    }
}
