/*
 * Keeps a look-at target registered with the nearest LevelLookAtTargets above it while enabled,
 * and removes it on disable.
 */
using UnityEngine;

public class LevelLookAtTarget : MonoBehaviour
{
    public Transform target;
    public LookAtTargetType type;
    public int priority;

    private LevelLookAtTargets levelLookAtTargets;

    private void OnEnable()
    {
        // The registry is looked up again on every enable, so reparenting between enables changes
        // where the target registers.
        levelLookAtTargets = gameObject.GetComponentInParent<LevelLookAtTargets>();
        if (levelLookAtTargets)
        {
            levelLookAtTargets.RegisterTarget(this);
        }
    }

    private void OnDisable()
    {
        if (levelLookAtTargets)
        {
            levelLookAtTargets.UnregisterTarget(this);
        }
    }
}
