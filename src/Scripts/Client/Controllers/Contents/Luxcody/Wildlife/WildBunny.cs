/*
 * Holds a bunny's physics, animator and movement settings for its states, and turns hole-detection
 * trigger hits on a BunnyHole into OnBunnyDetectHole.
 */
using System;
using UnityEngine;

public class WildBunny : MonoBehaviour
{
    public BunnyAnimatorController bunnyAnimator;
    public Rigidbody body;
    public Collider bunnyCollider;

    public float detectionRadius { get; private set; }

    [Header("States")]
    public CharacterTrigger detectionArea;
    public ChildTrigger holeDetectionArea;

    [Header("Movement")]
    public float movementSpeed = 3.5f;
    public float acceleration = 0.4f;
    public float rotationSpeed = 20f;

    /// <summary>
    /// These start as empty handlers so they can be invoked without a null check.
    /// </summary>
    public Action<BunnyHole> OnBunnyDetectHole = (a) => { };
    public Action<Transform> SpookBunny = (a) => { };

    private void Awake()
    {
        // detectionRadius stays 0 when the detection area has no SphereCollider; otherwise it is
        // the collider's unscaled radius.
        var sphereCollider = detectionArea.GetComponent<SphereCollider>();
        if (sphereCollider)
        {
            detectionRadius = sphereCollider.radius;
        }
    }

    protected virtual void OnEnable()
    {
        // Hole detection is optional; the matching unsubscribe uses the same check.
        if (holeDetectionArea)
            holeDetectionArea.onTriggerEnter += OnDetectedHole;
    }

    protected virtual void OnDisable()
    {
        if (holeDetectionArea)
            holeDetectionArea.onTriggerEnter -= OnDetectedHole;
    }

    void OnDetectedHole(GameObject childTrigger, Collider other)
    {
        var hole = other.GetComponent<BunnyHole>();
        if (hole)
        {
            OnBunnyDetectHole.Invoke(hole);
        }
    }
}
