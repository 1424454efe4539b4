/*
 * Unlocks one bits-threshold achievement once the level's bit count reaches it, then reports this
 * step as done. Bit changes reported by the level UI start a delayed check. A newer change cancels
 * the pending check, and the check also waits while the character is in its waiting state. The
 * first met entry, scanning from the end of the list, is unlocked and saved, and the node stops
 * listening.
 */
using Fenmetro;
using MiniJSON;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AchievementBitsNode : GameNode
{
    [System.Serializable]
    public struct BitAchievement
    {
        public AchievementManager.Achievements achievement;
        public int bitsValue;
    }

    private BaseSystem baseSystem;
    /// <summary>
    /// Holds the pending delayed check so that a newer bits change can cancel it.
    /// </summary>
    private Coroutine bitUnlockCoroutine;
    private LevelUI desktopPlayLayout;

    private WaitForSeconds waitToCheck = new WaitForSeconds(1.5f);
    private Character.ExplorationStates characterStates;
    public List<BitAchievement> bitAchievements;

    private void Start()
    {
        baseSystem = BaseSystem.Get();

        desktopPlayLayout = this.GetResource<LevelUI>("");
        if (!desktopPlayLayout)
            return;
        desktopPlayLayout.OnBitsChanged += OnBitsChanged;

        var character = GetCharacter();
        characterStates = (Character.ExplorationStates)character.bodyController.states;
    }

    private void OnEnable()
    {
        if (desktopPlayLayout)
            desktopPlayLayout.OnBitsChanged += OnBitsChanged;
    }

    private void OnDisable()
    {
        if (desktopPlayLayout)
            desktopPlayLayout.OnBitsChanged -= OnBitsChanged;
    }

    private void OnBitsChanged(int currentBits)
    {
        // Restarting here means only the latest bits value is checked, so a burst of changes
        // within 1.5 seconds ends in a single check.
        if (bitUnlockCoroutine != null)
            StopCoroutine(bitUnlockCoroutine);

        bitUnlockCoroutine = StartCoroutine(WaitToCheckBitsUnlock(currentBits));
    }

    IEnumerator WaitToCheckBitsUnlock(int currentBits)
    {
       
        yield return waitToCheck;
        // Polls every 1.5 seconds while the character's current exploration state is its waiting
        // state, so the check runs only after that state is left.
        while (characterStates.current == characterStates.waiting)
        {
            yield return waitToCheck;
        }
      
        CheckForBitsUnlocks(currentBits);
    }

    public void CheckForBitsUnlocks(int currentBits)
    {
        // Scanning from the last entry means the highest-index met threshold wins. For example,
        // with thresholds [10, 50] and 60 bits, only the 50 entry is unlocked before returning.
        for (int i = bitAchievements.Count - 1; i >= 0; i--)
        {
            if (currentBits >= bitAchievements[i].bitsValue)
            {
                var baseInfo = baseSystem.achievementManager.rootDataObject.GetObject();
                var bitAchivement = bitAchievements[i];
                // Marks the achievement as true under its enum name before the data is saved.
                Json.Set(baseInfo, bitAchivement.achievement.ToString(), true);
                baseSystem.achievementManager.rootDataObject.Save(() => { });
                baseSystem.achievementManager.UnlockAchievement((int)bitAchievements[i].achievement, () => { this.GetResource<DataObject>("LevelExploration").Save(); });
                // Unsubscribing stops further checks, so this event unlocks at most one entry.
                if (desktopPlayLayout)
                    desktopPlayLayout.OnBitsChanged -= OnBitsChanged;
                onStepDone.Invoke(this);
                return;
            }
        }
    }
}
