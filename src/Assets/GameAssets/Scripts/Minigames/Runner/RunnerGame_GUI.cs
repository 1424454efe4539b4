using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RunnerGame_GUI : MonoBehaviour
{
    public GameObject gui;
    public HerdingTimer timer;
    public TMP_Text[] scoreTexts;
    public GameObject[] secondPlayerElements;
    public Image[] playerPortraits;
    public Sprite[] ponyPortraits;
    public GameObject timeUpSign;

    public void HideUI()
    {
        gui.SetActive(false);
    }

    public void ShowUI()
    {
        gui.SetActive(true);
    }

    public void PauseTimer()
    {
        timer.Pause();
    }

    public void ResumeTimer()
    {
        timer.Resume();
    }

    public void SetGameMode(MinigamePlayersType mode, List<MinigamePJ> pjs)
    {
        foreach (GameObject element in secondPlayerElements)
        {
            element.SetActive(mode == MinigamePlayersType.multiplayer);
        }

        for (int i = 0; i < pjs.Count && i < playerPortraits.Length; i++)
        {
            playerPortraits[i].sprite = ponyPortraits[(int)pjs[i]];
        }

        timeUpSign.SetActive(false);
    }

    public void SetScore(int player, int score)
    {
        scoreTexts[player].text = score.ToString();
    }

    public void SetTimer(int seconds)
    {
        timer.SetTime(seconds);
    }

    public void InitializeTimerAnimation(int total, bool fill)
    {
        timer.InitializeTimerAnimation(total, fill);
    }

    public void StopTimerAnimation()
    {
        timer.Pause();
    }

    public void OnTimerFinished()
    {
        timer.Pause();
        timeUpSign.SetActive(true);
    }
}
