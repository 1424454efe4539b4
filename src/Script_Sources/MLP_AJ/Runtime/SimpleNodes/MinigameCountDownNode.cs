/*
 * Counts down from total seconds, pushing the rounded-up remainder to the timer display, and ends
 * the step at zero.
 */
using UnityEngine;


public class MinigameCountDownNode : GameNode {
    public HerdingTimer timer;

    public int total = 3;

    float time;

    void OnEnable() {
        time = total;
        timer.gameObject.SetActive(true);
        timer.InitializeTimerAnimation(total);
        timer.SetTime(total);
        timer.Resume();
    }

    private void Update() {
        time -= Time.deltaTime;
        // Rounding up keeps the shown value at 3 until the time falls to 2.0. The step finishes
        // once the display reads 0.
        timer.SetTime(Mathf.CeilToInt(time));
        if (timer.GetTime() <= 0) {
            onStepDone(this);
        }
    }
}
