/*
 * Tells the mission screen that an element at index was picked from the source transform. It then
 * reports the step done at once, or when the screen's world-to-GUI animation node finishes. The
 * file also declares PickElementData, an asset holding siloutePrefab and iconPrefab.
 */
using UnityEngine;

public class PickElementUINode : GameNode {
    public PickElementsMissionScreenData missionData;
    [Min(0)]
    public int index;
    public Transform source;

    public bool waitForGUIAnimation = true;

    private void OnEnable() {
        // Without missionData or source, nothing is shown and this node never reports done.
        // OnDisable repeats the same check, so it only unhooks what was hooked.
        if(missionData == null || source == null)return;

        var missionScreen = GetResource<MissionScreen>("");
        missionScreen.OnElementPicked(missionData, index, source);
       if(waitForGUIAnimation) {
            missionScreen.worldToGUIAnimationNode.onStepDone += OnWorldToGUIDone;
        }
        else {
            onStepDone( this as GameNode );
        }
    }

    private void OnDisable() {
        if (missionData == null || source == null)return;

        if (waitForGUIAnimation) {
            var missionScreen = GetResource<MissionScreen>("");
            missionScreen.worldToGUIAnimationNode.onStepDone -= OnWorldToGUIDone;
        }
    }

    void OnWorldToGUIDone(GameNode questNode) {
        onStepDone(this);
    }

}

[CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/PickElementData", order = 12)]
public class PickElementData : ScriptableObject {
    public GameObject siloutePrefab;
    public GameObject iconPrefab;
}
