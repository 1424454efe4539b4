/*
 * Fills the result panel. The Initialize methods show each star's target score in the not-earned
 * look, and SetScoreInfo lights stars and writes the score and reward texts.
 */
using TMPro;
using UnityEngine;

public class SinglePlayerHerdingMinigamesInfo : MonoBehaviour
{
    public StarInfo goldStar;
    public StarInfo silverStar;
    public StarInfo bronzeStar;
    public TextMeshProUGUI magicBitsAmount;
    public TextMeshProUGUI score_NextStar;

    public void InitializeBronzeInfo(int score)
    {
        bronzeStar.SetStarState(false, score);
    }

    public void InitializeSilverInfo(int score)
    {
        silverStar.SetStarState(false, score);
    }

    public void InitializeGoldInfo(int score)
    {
        goldStar.SetStarState(false, score);
    }

    public void SetScoreInfo(int numberOfStarts, int actualScore, int magicBitsgained)
    {
        // Counts are cumulative: 3 lights gold, silver and bronze; 2 lights silver and bronze; 0
        // or less lights none. GainStar never turns a star off, so reset the stars through the
        // Initialize methods first.
        if (numberOfStarts >= 3) { goldStar.GainStar(); }
        if (numberOfStarts >= 2) { silverStar.GainStar(); }
        if (numberOfStarts >= 1) { bronzeStar.GainStar(); }

        score_NextStar.SetText($"Score {actualScore}");
        magicBitsAmount.SetText($"Magic Bits Gained {magicBitsgained}");
    }
}
