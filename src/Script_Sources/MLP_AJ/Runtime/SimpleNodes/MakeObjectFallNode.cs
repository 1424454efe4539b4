/*
 * Makes the falling object fall on enable. The step is reported done when onFinishFalling fires,
 * or, when waitForFall is off, from Update on every frame the node stays enabled.
 */
using UnityEngine;

public class MakeObjectFallNode : GameNode {
    public FallingObject fallingObject;
    public bool waitForFall;

    void OnEnable() {
        if (fallingObject)
            fallingObject.Fall();

        if (waitForFall) {
            fallingObject.onFinishFalling += OnFall;
        }
    }

    void OnDisable() {
        if (waitForFall) {
            fallingObject.onFinishFalling -= OnFall;
        }
    }

    void OnFall() {
        onStepDone(this);
    }

    private void Update() {
        if (!waitForFall) {
            onStepDone(this);
        }
    }
}
