/*
 * Drives the herding minigame HUD: per-player timers and scores, portraits, timed signs, world
 * markers and combo counters. SetGameMode sets it up for one or two players and shows the
 * second-player elements only in multiplayer. Each sign is shown by a coroutine that hides it
 * again after the given seconds. Combo texts show "xN" only from the second hit on.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HerdingMinigames_GUI : MonoBehaviour
{
    public GameObject gui;
    public HerdingTimer[] timers;
    public HerdingPoints[] points;
    public GameObject[] secondPlayerElements;
    public Image[] playerPortraits;
    public Sprite[] ponyPortraits;

    [Header("Signs")]
    public GameObject goSign;
    public GameObject nextRoundSign;
    public GameObject pumpkinSign;
    public GameObject timeUpSign;

    [Header("Positions")]
    public Transform pumpkinSignMarker;
    public Transform caveMarker;
    public Transform yardMarker;
    public GameObject[] yardArrows;

    [Header("Combos")]
    public TMP_Text bunnyComboText;
    public TMP_Text crabComboText;

    private int bunnyCombo;
    private int crabCombo;

    public void HideGUI()
    {
        gui.SetActive(false);
    }

    public void ShowGUI()
    {
        gui.SetActive(true);
    }

    /// <summary>
    /// Unlike HideGUI, this also turns off all four signs; running sign coroutines are not stopped,
    /// but they only hide their sign again.
    /// </summary>
    public void HideUI()
    {
        HideGUI();
        goSign.SetActive(false);
        nextRoundSign.SetActive(false);
        pumpkinSign.SetActive(false);
        timeUpSign.SetActive(false);
    }

    public void SetGameMode(MinigamePlayersType mode, bool showTimer, List<MinigamePJ> pjs)
    {
        bool multiplayer = mode == MinigamePlayersType.multiplayer;
        for (int i = 0; i < secondPlayerElements.Length; i++)
        {
            secondPlayerElements[i].SetActive(multiplayer);
        }

        for (int i = 0; i < timers.Length; i++)
        {
            // Timer 0 shows whenever showTimer is set; the other timers also require multiplayer.
            timers[i].gameObject.SetActive(showTimer && (i == 0 || multiplayer));
        }

        // Portraits are filled only for as many players as both lists allow. Each pony's numeric
        // value indexes ponyPortraits, so that array must follow MinigamePJ's order.
        for (int i = 0; i < pjs.Count && i < playerPortraits.Length; i++)
        {
            playerPortraits[i].sprite = ponyPortraits[(int)pjs[i]];
        }

        // Hides any time-up sign left from a previous round.
        timeUpSign.SetActive(false);
    }

    public void PauseTimer()
    {
        foreach (HerdingTimer timer in timers)
        {
            timer.Pause();
        }
    }

    public void ResumeTimer()
    {
        foreach (HerdingTimer timer in timers)
        {
            timer.Resume();
        }
    }

    /// <summary>
    /// Pauses every timer and shows the time-up sign, which stays up until SetGameMode or HideUI
    /// turns it off.
    /// </summary>
    public void OnTimerFinished()
    {
        PauseTimer();
        timeUpSign.SetActive(true);
    }

    public void InitializeTimerAnimation(int total, bool fill)
    {
        foreach (HerdingTimer timer in timers)
        {
            timer.InitializeTimerAnimation(total, fill);
        }
    }

    /// <summary>
    /// player indexes the timers and points arrays directly, so an index past either array throws.
    /// </summary>
    public void SetTimer(int player, int seconds)
    {
        timers[player].SetTime(seconds);
    }

    public void SetScore(int player, int score)
    {
        points[player].SetPoints(score);
    }

    public void ShowGoSign(float duration)
    {
        StartCoroutine(ShowSign(goSign, duration));
    }

    public void ShowNextRoundSign(float duration)
    {
        StartCoroutine(ShowSign(nextRoundSign, duration));
    }

    public void ShowPumpkinSign(float duration)
    {
        StartCoroutine(ShowSign(pumpkinSign, duration));
    }

    /// <summary>
    /// Each call runs its own coroutine: if a sign is shown for 2 s and shown again 1 s later, the
    /// first coroutine hides it at 2 s.
    /// </summary>
    private IEnumerator ShowSign(GameObject sign, float duration)
    {
        sign.SetActive(true);
        yield return new WaitForSeconds(duration);
        sign.SetActive(false);
    }

    public void SetPumpkinSignPosition(Vector3 worldPosition, HerdingMinigames_Positions position)
    {
        pumpkinSignMarker.position = worldPosition;
    }

    public void SetCavePosition(Vector3 worldPosition, HerdingMinigames_Positions position)
    {
        caveMarker.position = worldPosition;
    }

    public void SetYardPosition(Vector3 worldPosition, HerdingMinigames_Positions position)
    {
        yardMarker.position = worldPosition;
        for (int i = 0; i < yardArrows.Length; i++)
        {
            // The position value is read as bit flags: arrow i shows when bit i is set, so a value
            // of 5 shows arrows 0 and 2.
            yardArrows[i].SetActive(((int)position & (1 << i)) != 0);
        }
    }

    /// <summary>
    /// A restart sets the count to 0 and clears the text.
    /// </summary>
    public void ComboBunnyRestart()
    {
        bunnyCombo = 0;
        bunnyComboText.text = string.Empty;
    }

    public void ComboBunnyHit()
    {
        bunnyCombo++;
        // The first hit shows nothing, the second shows "x2", the third "x3".
        bunnyComboText.text = bunnyCombo > 1 ? "x" + bunnyCombo : string.Empty;
    }

    public void ComboCrabRestart()
    {
        crabCombo = 0;
        crabComboText.text = string.Empty;
    }

    public void ComboCrabHit()
    {
        crabCombo++;
        // Works the same way as the bunny combo, with its own count and text.
        crabComboText.text = crabCombo > 1 ? "x" + crabCombo : string.Empty;
    }
}
