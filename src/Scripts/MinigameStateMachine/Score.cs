/*
 * Score records. The base keeps an integer value that Restart sets to zero and formats as a total
 * line; the fashion-show score adds correct and total action counts shown as a ratio.
 */
using UnityEngine;

public class Score
{
    public int Value { get; set; }

    public virtual void Restart()
    {
        Value = 0;
    }

    public virtual string GetFormattedScore()
    {
        return string.Format("Total Score: {0}\n", Value);
    }

    public enum Category
    {
        NONE,
        BRONZE,
        SILVER,
        GOLD
    }
}

public class FashionShowScore : Score
{
    public int CorrectActions { get; set; }
    public int TotalActions { get; set; }

    public override void Restart()
    {
        // Only the correct count is cleared; TotalActions keeps its value.
        base.Restart();
        CorrectActions = 0;
    }

    public override string GetFormattedScore()
    {
        string totalScore = base.GetFormattedScore();

        totalScore += string.Format("Score {0}/{1}", CorrectActions, TotalActions);
        return totalScore;
    }
}
