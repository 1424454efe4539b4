/*
 * One star widget: two objects toggled as opposites for earned and not-earned, plus a score label.
 * The int overloads convert the score and forward to the string ones.
 */
using TMPro;
using UnityEngine;

public class StarInfo : MonoBehaviour
{
    public GameObject starEarned;
    public GameObject starNotEarned;

    public TextMeshProUGUI scoreLabel;

    public void SetStarState(bool starGained, string score)
    {
        starEarned.SetActive(starGained);
        starNotEarned.SetActive(!starGained);

        SetScore(score);
    }

    public void SetStarState(bool starGained, int score)
    {
        starEarned.SetActive(starGained);
        starNotEarned.SetActive(!starGained);

        SetScore(score);
    }

    public void SetScore(string score)
    {
        scoreLabel.SetText(score);
    }

    public void SetScore(int score)
    {
        SetScore(score.ToString());
    }

    /// <summary>
    /// Only switches to the earned look and leaves the label as it was set.
    /// </summary>
    public void GainStar()
    {
        starEarned.SetActive(true);
        starNotEarned.SetActive(false);
    }
}
