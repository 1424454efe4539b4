/*
 * Pauses the Unity editor through Debug.Break when enabled, then reports the step done from
 * Update.
 */
using UnityEngine;

public class PauseNode : GameNode {
    void OnEnable() {
        Debug.Break();
    }

    void Update() {
        onStepDone(this);
    }
}
