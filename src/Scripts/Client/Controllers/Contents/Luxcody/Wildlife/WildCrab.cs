/*
 * Crab character component: keeps the crab's physics, animator and movement settings, records its
 * spawn point, and relays events to its states. Detection-area entries become OnPlayerDetected
 * with the crab itself. Trigger contacts tagged Mud or Boundary become OnMudEntered or
 * OnBoundaryReached. The optional quest nodes and cave trigger call the WildCrabStates handlers
 * directly. DisableCrab halts the crab in place, and ResetDetection and ToggleDetectionArea
 * control the detection area.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Rigidbody), typeof(CrabAnimatorController))]
public class WildCrab : MonoBehaviour
{
    public Rigidbody body;
    public CrabAnimatorController crabAnimController;
    public Vector3 SpawnPoint { get; set; }

    [Header("States properties")]
    public WildCrabStates states;

    [Min(0)]
    public float acceleration = 0.2f;
    [Min(0)]
    public float speed = 3.5f;
    [Min(0)]
    public float angularAcceleration = 10f;

    public Collider groundCollider;

    [SerializeField]
    private CharacterTrigger detectionArea;

    [SerializeField]
    private CharacterTrigger outFromCaveTrigger;

    [Header("Quest properties")]
    public ZoneElementNode elementNode;
    public GameNode startCelebrationNode;

    public Action<Collider> OnMudEntered = (a) => { };
    public Action<Collider> OnBoundaryReached = (a) => { };

    public Action<GameObject, WildCrab> OnPlayerDetected = (a, b) => { };

    private void Awake()
    {
        // Position at Awake; WildCrabBurrow moves the crab back here after digging.
        SpawnPoint = transform.position;
    }

    private void OnEnable()
    {
        detectionArea.onCharacterEnter += OnCharacterEnteredDetectionArea;

        // Each optional link is subscribed only when set, and OnDisable removes it under the same
        // check, so the two must stay paired.
        if (elementNode)
        {
            elementNode.onStepDone += states.OnZoneReached;
        }
        if (startCelebrationNode)
        {
            startCelebrationNode.onStepDone += states.Celebrate;
        }
        if (outFromCaveTrigger)
        {
            outFromCaveTrigger.onCharacterEnter += states.MoveOut;
        }
    }

    private void OnDisable()
    {
        detectionArea.onCharacterEnter -= OnCharacterEnteredDetectionArea;
        
        if (elementNode)
        {
            elementNode.onStepDone -= states.OnZoneReached;
        }
        if (startCelebrationNode)
        {
            startCelebrationNode.onStepDone -= states.Celebrate;
        }
        if (outFromCaveTrigger)
        {
            outFromCaveTrigger.onCharacterEnter -= states.MoveOut;
        }
    }

    void OnCharacterEnteredDetectionArea(GameObject character, GameObject other)
    {
        OnPlayerDetected?.Invoke(character, this);
    }

    private void OnTriggerEnter(Collider other)
    {
        // Other tags are ignored.
        if (other.CompareTag("Mud"))
        {
            OnMudEntered?.Invoke(other);
        }
        else if (other.CompareTag("Boundary"))
        {
            OnBoundaryReached?.Invoke(other);
        }
    }

    internal void DisableCrab()
    {
        // The chained assignment zeroes both linear and angular velocity.
        body.velocity = body.angularVelocity = Vector3.zero;
        body.isKinematic = true;
        crabAnimController.UpdateMotion(0);
        groundCollider.enabled = false;
        // Requires a current state; its GameObject is deactivated.
        states.current.gameObject.SetActive(false);
    }

    internal void ResetDetection()
    {
        // Turning the area off and on lets Unity report characters already inside as new trigger
        // entries.
        detectionArea.gameObject.SetActive(false);
        detectionArea.gameObject.SetActive(true);
    }

    internal void ToggleDetectionArea(bool value)
    {
        detectionArea.gameObject.SetActive(value);
    }
}
