/*
 * Unlocks a Steam achievement chosen by its enum index, using the enum member's name as the
 * achievement id. It calls onDone in every case.
 */
using System;
using Steamworks;
using UnityEngine;

public class AchievementManager : MonoBehaviour
{
    public enum Achievements
    {
        FIRST_MAGIC_BITS,
        MAGIC_BITS_100,
        MAGIC_BITS_250,
        MAGIC_BITS_500,
        MAGIC_MIRROR,
        ROLLERBLADES,
        HERDING_BUNNIES,
        HERDING_CRABS,
        DASH_THROUGH_THE_SKY,
        RUNNER,
        FASHION_SHOW,
        GAME_COMPLETED
    }

    public RootDataObject rootDataObject;

    public void UnlockAchievement(int achievement, Action onDone)
    {
        // When Steam is not initialized, nothing is set but onDone still runs, so callers never
        // stall.
        if (SteamManager.Initialized)
        {
            // For example, index 6 casts to HERDING_BUNNIES and sends "HERDING_BUNNIES". The order
            // of the enum members must match the indices callers use.
            SteamUserStats.SetAchievement(((Achievements)achievement).ToString());
            SteamUserStats.StoreStats();
        }
        onDone?.Invoke();
    }
}
