/*
 * Moves a bunny under one of three states. In the field it wanders to random nearby NavMesh points
 * on a timer. While herded it is pushed along a direction set from outside. While exiting,
 * FixedUpdate drives its Rigidbody velocity toward PhysicsMovementDestination. Initialize must run
 * first, because it resets state, enables the agent and sets maxSpeed, which every motion update
 * divides by to normalise the animation value. Trigger contacts with MLPCharacter components pause
 * wandering until the last one leaves. Hole jumps turn off obstacle avoidance and the detection
 * sphere until the exit animation's callback turns them back on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;

public class Bunny_OLD : MonoBehaviour
{
    [SerializeField] private Rigidbody body;
    [SerializeField] private Collider collider;
    [SerializeField] private NavMeshAgent agent;
    [SerializeField] private BunnyAnimatorController bunnyAnimController;
    [SerializeField] private SkinnedMeshRenderer bunnyRenderer;

    [Header("Avoidance")]
    [SerializeField] private SphereCollider detectionSphere;
    [SerializeField] private AnimationCurve avoidanceSpeedPerDistance;
    [SerializeField] private float bunnyHoleCooldown;
    [SerializeField, Range(0.01f, 10.0f)] private float speedMultiplier = 1.0f;
    private float bunnyHoleUsedTime;
    private readonly List<MLPCharacter> nearCharacters = new List<MLPCharacter>();
    /// <summary>
    /// True only once strictly more than bunnyHoleCooldown seconds have passed since JumpToHole
    /// stamped the time; for example, used at 10 s with a cooldown of 5 gives true after 15 s.
    /// </summary>
    public bool CanUseHole => Time.time > bunnyHoleUsedTime + bunnyHoleCooldown;
    [SerializeField] private float fleeRadius;
    private float specialMultiplier = 1.0f;

    private BunnyYard yard;  

    public NavMeshAgent Agent => agent;
    public Rigidbody Body => body;
    public Collider Collider => collider;

    private float maxSpeed = 0;

    private Coroutine avoidanceCoroutine;
    /// <summary>
    /// Set when a trigger starts the coroutine and stays non-null until Restart clears it, even
    /// after the coroutine has finished.
    /// </summary>
    private bool UsingAvoidance => avoidanceCoroutine != null;

    private const float defaultSpeed = 2.0f;
    private float timer;

    private static readonly int colorID = Shader.PropertyToID("_BaseColor");
    private static readonly Color specialColor = new Color(1.0f, 0.0f, 1.0f);
    private static readonly WaitForSeconds avoidanceIntervalUpdate = new WaitForSeconds(0.25f);

    [SerializeField] private Vector3 physicsMovementDestination;
    public Vector3 PhysicsMovementDestination { get => physicsMovementDestination; set => physicsMovementDestination = value; }

    public enum BunnyState
    {
        InTheField,
        BeingHerd,
        ExitingField
    }

    private Vector3 herdingDirection;
    public BunnyState state = BunnyState.InTheField;
    
    public void Initialize(Vector3 pos, BunnyYard yard, bool special = false)
    {
        state = BunnyState.InTheField;

        bunnyAnimController.transform.localPosition = Vector3.zero;
        bunnyAnimController.transform.localRotation = Quaternion.identity;

        agent.enabled = true;
        body.isKinematic = true;
        body.useGravity = false;
        body.constraints = RigidbodyConstraints.None;

        Warp(pos);
        this.yard = yard;

        if (special)
        {
            // Special bunnies get double the inspector multiplier, so 1.5 becomes 3.
            specialMultiplier = speedMultiplier * 2.0f;
            bunnyRenderer.material.SetColor(colorID, specialColor);
        }
        else
        {
            specialMultiplier = speedMultiplier;
            bunnyRenderer.material.SetColor(colorID, Color.white);
        }
        // maxSpeed is the curve's value at 1 scaled by the multiplier; a curve value of 4 with
        // multiplier 2 gives 8, so an agent speed of 4 animates at 0.5.
        maxSpeed = avoidanceSpeedPerDistance.Evaluate(1) * specialMultiplier;
        SetNextMovementTime();
    }

    private void Update()
    {
        AgentMovementUpdate();
        HerdingMovement();
    }

    private void FixedUpdate()
    {
        PhysicsMovementUpdate();
    }

    private void AgentMovementUpdate()
    {
        if (state == BunnyState.InTheField)
        {
            // RANDOM BASIC MOVEMENT

            if (!UsingAvoidance)
            {
                timer -= Time.deltaTime;
                if (timer < 0.0f)
                {
                    // Restart resets speed to defaultSpeed and draws a new 3–8 s wait before the
                    // next target is picked.
                    Restart();
                    // The normalised random direction scaled by 1–3 puts the target on a ring 1 to
                    // 3 units away in the XZ plane.
                    Vector2 circle = UnityEngine.Random.insideUnitCircle.normalized * UnityEngine.Random.Range(1.0f, 3.0f);
                    GoTo(transform.position + new Vector3(circle.x, 0.0f, circle.y));
                }
            }

            bunnyAnimController.UpdateMotion(agent.velocity.magnitude / maxSpeed);
        }
    }

    private void HerdingMovement()
    {
        if (state == BunnyState.BeingHerd)
        {
            // agent.Move shifts the agent without pathfinding, so each frame moves speed ×
            // deltaTime along herdingDirection, and that vector's length scales the step.
            agent.Move(agent.speed * Time.deltaTime * herdingDirection);
            bunnyAnimController.UpdateMotion(agent.speed / maxSpeed);
        }
        
    }

    private void PhysicsMovementUpdate()
    {
        if (state == BunnyState.ExitingField)
        {
            // Recomputed every physics step toward the destination; at the destination itself the
            // normalised zero vector gives zero velocity.
            body.velocity = (physicsMovementDestination - transform.position).normalized * agent.speed;
            bunnyAnimController.UpdateMotion(body.velocity.magnitude / maxSpeed);
        }
    }

    private void Restart()
    {
        nearCharacters.Clear();
        // Nulling the reference makes UsingAvoidance false, so the wander timer runs again on the
        // next Update.
        avoidanceCoroutine = null;
        agent.speed = defaultSpeed;
        SetNextMovementTime();
    }

    public void SetDirectionAndSpeed(Vector3 direction)
    {
        herdingDirection = direction;
    }
    public void StartHerding() => state = BunnyState.BeingHerd;
    public void StopHerding() => state = BunnyState.InTheField;

    private void SetNextMovementTime()
    {
        timer = UnityEngine.Random.Range(3.0f, 8.0f);
    }

    private void GoTo(Vector3 pos)
    {
        agent.destination = pos;
    }

    private void Warp(Vector3 pos)
    {
        agent.Warp(pos);
    }

    public void JumpToHole(Vector3 holePos, UnityAction onHole)
    {   
        // The destination is set before Restart, which changes only speed and timer, so the agent
        // keeps heading to the hole while the cooldown is stamped.
        GoTo(holePos);
        agent.obstacleAvoidanceType = ObstacleAvoidanceType.NoObstacleAvoidance;
        detectionSphere.enabled = false;

        Restart();
        bunnyHoleUsedTime = Time.time;
        bunnyAnimController.JumpToHole(onHole);
    }
    
    public void JumpFromHole(Vector3 holePos, Vector3 offsetFromHole, UnityAction onAir)
    {
        Warp(holePos);
        GoTo(holePos + offsetFromHole);
        
        // The added handler runs when the animator invokes onAir, restoring high-quality avoidance
        // and trigger detection after the bunny has left the hole.
        onAir += () =>
        {
            agent.obstacleAvoidanceType = ObstacleAvoidanceType.HighQualityObstacleAvoidance;
            detectionSphere.enabled = true;
        };
        bunnyAnimController.ExitHole(onAir);
     }

    private System.Collections.IEnumerator TriggerAvoidance()
    {
        yield return null;
    }
    private void OnTriggerEnter(Collider other)
    {
        MLPCharacter chara = other.GetComponent<MLPCharacter>();

        if (chara != null) {
            // The guard keeps each character listed once even if it enters the trigger repeatedly.
            if (!nearCharacters.Contains(chara))
            {
                nearCharacters.Add(chara);
            }
            if (!UsingAvoidance)
            {
                avoidanceCoroutine = StartCoroutine(TriggerAvoidance());
            }
        }
    }
    private void OnTriggerExit(Collider other)
    {
        MLPCharacter chara = other.GetComponent<MLPCharacter>();

        if (chara != null) {
            // Remove returns false for characters that were never tracked, so only removing the
            // last tracked one restarts wandering.
            if (nearCharacters.Remove(chara))
            {
                if (nearCharacters.Count == 0)
                {
                    Restart();
                }
            }
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        // Marks the agent's current destination in the editor view.
        Gizmos.DrawSphere(agent.destination, 0.25f);
    }
}
