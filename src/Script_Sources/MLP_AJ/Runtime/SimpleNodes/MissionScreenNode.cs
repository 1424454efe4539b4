/*
 * Hides the mission screen resource, or shows it with missionData when that is set, and then
 * reports the step done from Update.
 */
using UnityEngine;

public class MissionScreenNode : GameNode {
    public bool enable;
    public MissionScreenData missionData;

    void OnEnable() {
        MissionScreen missionScreen = GetResource<MissionScreen>("");
        if (!enable) {
            missionScreen.Hide();
            return;
        }
        
        if (missionData == null) {
            missionScreen.Show();
        } else {
            missionScreen.Show(missionData);
        }
    }

    void Update() {
        onStepDone(this);
    }
}
