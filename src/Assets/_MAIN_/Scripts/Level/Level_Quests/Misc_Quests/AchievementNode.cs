/*
 * Quest step that, on each Update while active, unlocks the configured achievement, sets its name
 * to true in the achievement manager's stored data, saves that data, and reports the step done.
 */
using Fenmetro;
using MiniJSON;
using UnityEngine;
using UnityEngine.AI;

public class AchievementNode : GameNode
{
    [UnityEngine.SerializeField]
    private AchievementManager.Achievements _achivements;
    private BaseSystem baseSystem;

    private void OnEnable()
    {
        baseSystem = BaseSystem.Get();
    }

    private void Update()
    {
        baseSystem.achievementManager.UnlockAchievement((int)_achivements, null);
        var baseInfo = baseSystem.achievementManager.rootDataObject.GetObject();
        Json.Set(baseInfo, _achivements.ToString(), true);
        baseSystem.achievementManager.rootDataObject.Save(() => { });
        onStepDone.Invoke(this);
    }
}
