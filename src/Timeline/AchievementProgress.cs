/*
 * Serializable pair of an achievement uid and an integer progress amount.
 */
using UnityEngine;

namespace Fenmetro
{
    [System.Serializable]
    public class AchievementProgress
    {
        public string uid;
        public int amount;
    }
}
