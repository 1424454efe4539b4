/*
 * Moves the object from its starting local position toward finalLocalPosition, shaped by
 * animationCurve, over timeAnimation seconds of physics time, then snaps back and repeats. Each
 * instance starts at a random point in the cycle.
 */
using UnityEngine;

public class TriggerMovingObstacle : MonoBehaviour
{
    public AnimationCurve animationCurve;
    public float timeAnimation;
    public Vector3 finalLocalPosition;
    Vector3 startLocalPosition;
    float timer;
    float evaluateValue;

    void Start()
    {
        startLocalPosition = transform.localPosition;

        timer = Random.Range(0, timeAnimation);
        // The clamp keeps the random start below the end of the cycle; timeAnimation must be
        // positive for the fraction in FixedUpdate to be meaningful.
        timer = Mathf.Clamp(timer, 0, timeAnimation - Time.deltaTime);
    }

    void FixedUpdate()
    {
        timer += Time.fixedDeltaTime;
        if (timer > timeAnimation)
            timer = timeAnimation;

        evaluateValue = timer / timeAnimation;
        evaluateValue = animationCurve.Evaluate(evaluateValue);
        evaluateValue = Mathf.Clamp01(evaluateValue);

        transform.localPosition = Vector3.Lerp(startLocalPosition, finalLocalPosition, evaluateValue);

        // The last step lands exactly on the curve's end, and then the reset restarts the cycle.
        // Example: with timeAnimation 2 and a step of 0.02, timer 1.99 caps to 2, the curve is
        // read at 1, and then timer resets to 0.
        if (timer >= timeAnimation)
            timer = 0;
    }
}
