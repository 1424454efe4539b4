/*
 * A game node step that moves a given transform from a source's world position to a pivot over
 * duration seconds, eased by the curve. It then snaps the transform onto the pivot and reports
 * completion through onStepDone.
 */
using UnityEngine;

public class WorldToGUIAnimationNode : GameNode
{
    public float duration = 0.5f;
    public AnimationCurve curve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

    private Vector3 start;
    private Transform pivot;
    private Transform instance;
    private float time;

    public void Show(Transform source, Transform pivot, Transform instance)
    {
        // Any instance still moving from an earlier Show is first snapped onto its old pivot
        // before being replaced.
        Land();

        this.pivot = pivot;
        this.instance = instance;
        start = source.position;
        time = 0f;

        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    void Update()
    {
        // With no instance (not shown yet, or already landed), Update does nothing, so onStepDone
        // fires once per Show.
        if (null == instance)
        {
            return;
        }

        time += Time.deltaTime;
        // A zero or negative duration finishes on the first frame. For example, duration 0.5 with
        // time 0.25 gives t 0.5.
        float t = duration > 0f ? Mathf.Clamp01(time / duration) : 1f;
        // The pivot position is read every frame, so a moving pivot is followed.
        instance.position = Vector3.Lerp(start, pivot.position, curve.Evaluate(t));

        if (t >= 1f)
        {
            Land();
            onStepDone(this);
        }
    }

    private void Land()
    {
        if (null != instance)
        {
            instance.position = pivot.position;
        }
        instance = null;
    }
}
