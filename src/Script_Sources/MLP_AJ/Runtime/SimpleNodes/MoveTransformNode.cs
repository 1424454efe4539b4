/*
 * Snaps target to the destination's position and rotation on enable, if target is set, and reports
 * the step done from Update.
 */
using UnityEngine;

public class MoveTransformNode : GameNode {
    public Transform destination;
    public Transform target;

    void OnEnable() {
        if (target) {
            target.position = destination.position;
            target.rotation = destination.rotation;
        }
    }

    private void Update() {
        onStepDone(this);
    }
}
