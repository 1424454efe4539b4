/*
 * Asset that holds three star tiers, each a score threshold with a magic-bits reward, and turns a
 * final score into the bits earned.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewStarScoreInfo", menuName = "ScriptableObjects/MinigameStarScoreInfo")]
public class MinigameStarScoreInfo : ScriptableObject
{
    [System.Serializable]
    public struct StarScoreInfo
    {
        public int score;
        public int magicBitsReward;
        public StarScoreInfo(StarScoreInfo info)
        {
            this.score = info.score;
            this.magicBitsReward = info.magicBitsReward;
        }
    }
    public StarScoreInfo bronzeScore;
    public StarScoreInfo silverScore;
    public StarScoreInfo goldScore;
    public string keyId = "";

    public int GetWonMagicBits(int score)
    {
        int wonMagicBits = 0;

        // Rewards add up: reaching a tier also pays every lower tier. With bronze 10/5, silver
        // 20/10 and gold 30/20, a score of 25 gets 10 + 5 = 15, and a score below 10 gets 0. Tiers
        // are checked from gold down, so the first threshold met wins.
        if (goldScore.score <= score)
        {
            wonMagicBits = goldScore.magicBitsReward;
            wonMagicBits += silverScore.magicBitsReward;
            wonMagicBits += bronzeScore.magicBitsReward;
        }
        else if(silverScore.score <= score)
        {
            wonMagicBits = silverScore.magicBitsReward;
            wonMagicBits += bronzeScore.magicBitsReward;
        }
        else if (bronzeScore.score <= score)
            wonMagicBits = bronzeScore.magicBitsReward;

        return wonMagicBits;
    }
}
