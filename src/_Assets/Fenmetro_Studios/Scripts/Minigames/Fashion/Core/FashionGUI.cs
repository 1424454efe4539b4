/*
 * Fashion minigame HUD. It hides or shows the single-player or multiplayer panel and the timer,
 * sets player portraits, and passes seconds to the timer.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FashionGUI : MonoBehaviour
{
    public HerdingTimer timer;
    public HerdingPoints points;
    public GameObject singlePlayerPanel;
    public GameObject multiplayerPanel;
    public Image[] playerImages;
    public Sprite[] ponySprites;

    public void HideUI()
    {
        singlePlayerPanel.SetActive(false);
        multiplayerPanel.SetActive(false);
        timer.gameObject.SetActive(false);
    }

    public void SetGameMode(MinigamePlayersType mode, List<MinigamePJ> players)
    {
        bool multiplayer = MinigamePlayersType.multiplayer == mode;
        singlePlayerPanel.SetActive(!multiplayer);
        multiplayerPanel.SetActive(multiplayer);
        timer.gameObject.SetActive(true);

        for (int i = 0; i < players.Count && i < playerImages.Length; i++)
        {
            // Players beyond playerImages are ignored. The enum's number indexes the sprites (for
            // example, Pipp is 3), so ponySprites must follow MinigamePJ order.
            playerImages[i].sprite = ponySprites[(int)players[i]];
        }
    }

    public void SetTimer(int seconds)
    {
        timer.SetTime(seconds);
    }
}
