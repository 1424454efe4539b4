/*
 * Shows both players' scores, the magic bits earned and up to three stars. It then stores the
 * higher score as the minigame's best under keyId in a saved dictionary. The repeat button
 * forwards to onRepeatClicked.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class ScoreScreen : MonoBehaviour
{
    public TMP_Text scoreP1Text;
    public TMP_Text scoreP2Text;
    public TMP_Text magicBitsText;
    public GameObject[] stars;
    public DataObject scoresDataObject;
    public Action onRepeatClicked = () => { };

    public void Fill(int scoreP1, int scoreP2, MinigameStarScoreInfo starScoreInfo)
    {
        // Stars, magic bits and the saved best all use the better of the two scores.
        int score = Mathf.Max(scoreP1, scoreP2);
        scoreP1Text.text = scoreP1.ToString();
        scoreP2Text.text = scoreP2.ToString();
        magicBitsText.text = starScoreInfo.GetWonMagicBits(score).ToString();

        int wonStars = 0;
        // Thresholds are checked from gold downward. For example, with gold 100, silver 60 and a
        // score of 75, the result is 2 stars.
        if (starScoreInfo.goldScore.score <= score) { wonStars = 3; }
        else if (starScoreInfo.silverScore.score <= score) { wonStars = 2; }
        else if (starScoreInfo.bronzeScore.score <= score) { wonStars = 1; }
        for (int i = 0; i < stars.Length; i++)
        {
            stars[i].SetActive(i < wonStars);
        }

        Dictionary<string, object> scores = scoresDataObject.GetObject();
        // A missing key, or a value that is not a dictionary, gives null and is replaced by a new
        // empty entry.
        Dictionary<string, object> minigameScore = scores.ContainsKey(starScoreInfo.keyId) ? scores[starScoreInfo.keyId] as Dictionary<string, object> : null;
        if (minigameScore == null)
        {
            scores[starScoreInfo.keyId] = minigameScore = new Dictionary<string, object>();
        }

        // Saves only when the score is strictly higher than the stored one; an equal score does
        // not save.
        if (!minigameScore.ContainsKey("score") || MiniJSON.Json.GetInt(minigameScore, "score") < score)
        {
            minigameScore["score"] = score;
            scoresDataObject.Save();
        }
    }

    public void OnRepeatButtonClicked()
    {
        onRepeatClicked();
    }
}
