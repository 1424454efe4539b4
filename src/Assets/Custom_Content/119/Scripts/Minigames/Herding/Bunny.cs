/*
 * Runs one bunny through five registered states: roaming on the NavMesh inside a ring around its
 * parent, traveling between holes, being herded, slowing after release, and heading to an exit.
 * Update and FixedUpdate forward to the current state. Hole triggers and outside calls
 * (StartHerding, StopHerding, GoToExit) switch states. Hole travel and exiting block state
 * changes, and Initialize unblocks them and restarts roaming. The agent moves the bunny while
 * roaming; herding, post-herding and exiting set Rigidbody velocity, and the jump into a hole
 * moves the transform.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

public class Bunny : MonoBehaviour
{
    //States
    private const string RoamState = "RoamState";
    /// <summary>
    /// These IDs both register the states in Awake and are compared against CurrentState.StateID,
    /// so each must stay the same in both uses.
    /// </summary>
    private const string HoleState = "HoleState";
    private const string HerdingState = "HerdingState";
    private const string PostHerdingState = "PostHerdingState";
    private const string ExitingState = "ExitingState";

    [SerializeField] private Rigidbody body;
    [SerializeField] private Collider collider;
    [SerializeField] private NavMeshAgent agent;
    [SerializeField] private BunnyAnimatorController bunnyAnimController;
    [SerializeField] private SkinnedMeshRenderer bunnyRenderer;
    [SerializeField] private Material normalBunny;
    [SerializeField] private Material specialBunny;

    //Coroutines and Speed Modifiers
    [Header("Special Bunny Modifiers")]
    [SerializeField] private float specialSpeedModifier = 1;
    [SerializeField] private float timeToFindNewSpotSpecial;
    /// <summary>
    /// Chance that a special bunny skips its roam wait and picks its next spot one frame later; for
    /// example, 0.3 makes about three picks in ten immediate.
    /// </summary>
    [SerializeField, Range(0f, 1f)] private float percentageOfNotWaiting;

    /// <summary>
    /// Upper limit on how far a new roam target may be from the bunny; targets closer than 1 unit
    /// are rejected as well.
    /// </summary>
    [SerializeField] private float movementDistance = 1;

    private WaitForSeconds waitTimeToFindNewSpotSpecial;
    private bool special;

    //State Roaming
    [Header("Roam")]
    [SerializeField] private float timeToFindNewSpot;
    /// <summary>
    /// Roam targets lie in a ring around the parent's position, spanning innerRadius to
    /// outerRadius.
    /// </summary>
    [SerializeField] private float innerRadius;
    [SerializeField] private float outerRadius;

    private WaitForSeconds waitTimeToFindNewSpot;
    /// <summary>
    /// Non-null while a roam wait is pending. RoamUpdate raises the arrival event every frame, and
    /// this check keeps that to a single coroutine.
    /// </summary>
    private Coroutine waitToRoam;
    private float originalSpeed;

    //State Hole
    [Header("Hole")]
    [SerializeField] private float bunnyHoleCooldown;
    [SerializeField] private float travelTimeBetweenHoles = 1f;
    [SerializeField] private float minVarianceTravelTime = .5f;
    [SerializeField] private float maxVarianceTravelTime = 1.5f;
    [SerializeField, Range(0f, 1f)] private float timeToEnterHole;
    [SerializeField] private float minVarianceTimeToEnter = .5f;
    [SerializeField] private float maxVarianceTimeToEnter = 1.5f;

    private WaitForSeconds waitTimeToTravelBetweenHoles;
    private WaitForSeconds waitTimeToLeftTheHole;
    /// <summary>
    /// Starts at 0, so at first CanUseHole needs Time.time to reach bunnyHoleCooldown. For example,
    /// with a cooldown of 5 and an exit at 12 s, the next hole is allowed at 17 s.
    /// </summary>
    private float bunnyHoleUsedTime;
    private BunnyHole holeToUse;

    //State Exit
    [Header("Exiting")]
    [SerializeField] private float exitingSpeed;

    //State Herding
    [Header("Herding")]
    public int herder;
    private Vector3 herdingDirection;
    private float herdingSpeed;
    private float herdingdAngularSpeed;

    //State Post Herding
    [Header("PostHerding")]
    [SerializeField] private float postHerdingTime;
    /// <summary>
    /// Speed at the moment of release, used as the fixed base for the linear slowdown in
    /// PostHerding.
    /// </summary>
    private float originalHerdingSpeed;
    private Vector3 exitDestination;
    public StateMachine FSM;

    public bool CanUseHole => Time.time - bunnyHoleUsedTime >= bunnyHoleCooldown;

    public event System.Action OnDestinationReached;

    public Rigidbody Body => body;
    public bool Special => special;

    private void Awake()
    {
        // The variance is drawn once here, so each bunny keeps one travel time for its lifetime;
        // for example, 1 s times 1.2 gives 1.2 s in every hole.
        waitTimeToTravelBetweenHoles = new WaitForSeconds(travelTimeBetweenHoles * Random.Range(minVarianceTravelTime, maxVarianceTravelTime));
        waitTimeToLeftTheHole = new WaitForSeconds(.25f);
        waitTimeToFindNewSpot = new WaitForSeconds(timeToFindNewSpot);
        waitTimeToFindNewSpotSpecial = new WaitForSeconds(timeToFindNewSpotSpecial);
        originalSpeed = agent.speed;

        FSM = new StateMachine();
        // The hole state's lambda reads holeToUse when it runs, not now; OnTriggerEnter sets it
        // just before changing state.
        FSM.Register(new BunnyRoamState(RoamState, agent, body, InitialRoam, RoamUpdate));
        FSM.Register(new BunnyHoleState(HoleState, agent, body, () => UseHole(holeToUse)));
        FSM.Register(new BunnyHerdingState(HerdingState, agent, body, () => { }));
        FSM.Register(new BunnyPostHerdingState(PostHerdingState, PostHerding));
        FSM.Register(new BunnyExitingState(ExitingState, agent, body, MoveToExit));
    }

    public void Initialize(Vector3 pos, bool special = false)
    {
        // Undoes what other states leave behind: the layer from GoToExit, the Rigidbody hand-over
        // from herding and exiting, and the blocked machine from GoToExit or an unfinished hole
        // trip. The animated child's local pose is zeroed too.
        gameObject.layer = LayerMask.NameToLayer("Uncharacter");
        bunnyAnimController.transform.localPosition = Vector3.zero;
        bunnyAnimController.transform.localRotation = Quaternion.identity;
        agent.enabled = true;
        body.isKinematic = true;
        body.useGravity = false;
        body.constraints = RigidbodyConstraints.None;

        this.special = special;
        if (this.special)
        {
            // For example, a base speed of 3.5 with modifier 1.5 gives 5.25. The base is read once
            // in Awake, so repeated calls don't compound.
            agent.speed = originalSpeed * specialSpeedModifier;
            bunnyRenderer.material = specialBunny;
        }
        else
        {
            agent.speed = originalSpeed;
            bunnyRenderer.material = normalBunny;
        }

        // Warp places the agent on the point without pathing there. The machine is unblocked
        // before ChangeState, the same order ExitHole uses.
        agent.Warp(pos);
        FSM.BlockStateChange(false);
        FSM.ChangeState(RoamState);
    }

    private void Update()
    {
        FSM.CurrentState.UpdateState();
    }

    private void FixedUpdate()
    {
        FSM.CurrentState.FixedUpdateState();
    }

    #region ROAM_METHODS

    //Roam State Functions
    public void InitialRoam()
    {
        // Clears every earlier subscriber, so repeated entries into roam don't stack handlers. The
        // first pick waits only one frame instead of the roam delay.
        OnDestinationReached = null;
        OnDestinationReached += SearchForNextDestination;
        waitToRoam = null;
        StartCoroutine(WaitToRoam(false));
    }

    public void RoamUpdate()
    {
        // Arrival is judged against the agent's stopping distance, which the hole trip lowers to
        // 0.1 and ExitHole resets to 1.
        if (Vector3.Distance(agent.transform.position, agent.destination) <= agent.stoppingDistance)
        {
            agent.velocity = Vector3.zero;
            agent.isStopped = true;
            OnDestinationReached?.Invoke();
        }
        else
        {
            agent.isStopped = false;
        }

        bunnyAnimController.UpdateMotion(agent.velocity.magnitude);
    }

    private void SetAgentDestination(Vector3 position, int area)
    {
        if (agent.enabled)
        {
            NavMeshHit hit;
            // Snaps the point onto the NavMesh within 6 units; area -1 means all areas. Nothing
            // happens while the agent is disabled, as during herding, exiting and the jump into a
            // hole.
            NavMesh.SamplePosition(position, out hit, 6f, area);
            agent.SetDestination(hit.position);
            agent.isStopped = false;
        }
    }

    private void SearchForNextDestination()
    {
        if (waitToRoam == null)
        {
            waitToRoam = StartCoroutine(WaitToRoam());
        }
    }

    private IEnumerator WaitToRoam(bool waitTime = true)
    {
        if (waitTime)
        {
            if (special)
            {
                yield return Random.Range(0f, 1f) < percentageOfNotWaiting ? null : waitTimeToFindNewSpotSpecial;
            }
            else
            {
                yield return waitTimeToFindNewSpot;
            }
        }

        else
        {
            yield return null;
        }

        // The state is checked after the wait because the bunny may have been herded or entered a
        // hole meanwhile; in that case no destination is set.
        if (FSM.CurrentState.StateID == RoamState)
        {
            int tries = 0;
            // For example, inner 2 and outer 6 give a wall of 2 and a ring of 4, so candidates lie
            // about 2 to 6 units from the parent.
            var wallRadius = (outerRadius - innerRadius) * .5f;
            var ringRadius = wallRadius + innerRadius;
            Vector3 point;
            do
            {
                point = GetRandomPositionInTorus(transform.parent.position, ringRadius, wallRadius);
                tries++;
            } while ((Vector3.Distance(transform.position, point) > movementDistance || Vector3.Distance(transform.position, point) < 1f) && tries <= 20);

            SetAgentDestination(point, -1);
        }

        waitToRoam = null;
    }

    private Vector3 GetRandomPositionInTorus(Vector3 origin, float ringRadius, float wallRadius)
    {
        // 6.28 is about a full turn in radians. The sphere offset also shifts y, which
        // SetAgentDestination projects back onto the NavMesh.
        var randomAngle = Random.value * 6.28f;
        float sin = Mathf.Sin(randomAngle);
        float cos = Mathf.Cos(randomAngle);
        var localPositionAtRing = new Vector3(sin, 0, cos);
        localPositionAtRing *= ringRadius;
        var localPositionAtWall = Random.insideUnitSphere * wallRadius;

        return origin + (localPositionAtRing + localPositionAtWall);
    }

    #endregion ROAM_METHODS

    #region HOLE_METHODS

    //Hole State Functions
    public void UseHole(BunnyHole hole)
    {
        StartCoroutine(InteractWithHole(hole));
    }

    private IEnumerator InteractWithHole(BunnyHole hole)
    {
        // Blocking keeps triggers and herding from switching state mid-trip, and the smaller
        // stopping distance and radius let the agent reach the hole point closely; ExitHole undoes
        // all three. The exit hole is picked at random only after the travel wait.
        FSM.BlockStateChange(true);
        agent.stoppingDistance = .1f;
        agent.radius = 0.01f;
        yield return StartCoroutine(JumpInsideTheHole(hole));
        yield return waitTimeToTravelBetweenHoles;
        yield return StartCoroutine(JumpOutsideTheHole(hole.Target));
    }

    private IEnumerator JumpInsideTheHole(BunnyHole hole)
    {
        agent.velocity = Vector3.zero;
        agent.isStopped = true;
        // The agent is disabled so it stops overriding transform.position while the slide moves
        // the bunny.
        agent.enabled = false;

        bunnyAnimController.JumpToHole(() => hole.PlayParticlesAndSound(true));

        // For example, timeToEnterHole 0.5 times a draw of 1.2 gives 0.6 s. A result of 0 puts the
        // bunny straight onto the hole in one frame.
        float maxTime = timeToEnterHole * Random.Range(minVarianceTimeToEnter, maxVarianceTimeToEnter);
        float currentTime = 0f;
        Vector3 originalPosition = transform.position;

        if (maxTime == 0)
        {
            transform.position = hole.transform.position;
            yield return null;
        }
        else
        {
            while (currentTime < maxTime)
            {
                transform.position = Vector3.Lerp(originalPosition, hole.transform.position, currentTime / maxTime);
                // The turn factor reaches 1 halfway through, so from then on the bunny faces
                // straight along the jump direction.
                transform.forward = Vector3.Lerp(transform.forward, hole.transform.position - originalPosition, 2 * (currentTime / maxTime));
                currentTime += Time.deltaTime;
                yield return null;
            }
        }
    }

    private IEnumerator JumpOutsideTheHole(BunnyHole hole)
    {
        agent.enabled = true;
        agent.isStopped = false;
        agent.Warp(hole.transform.position);
        yield return null; //As the agent does not warp in the instant. 
        // ExitHole, which unblocks the machine and returns to roam, runs only when the animation
        // raises ChangeToRoam.
        bunnyAnimController.AddEventToAnimation("ChangeToRoam", ExitHole);
        bunnyAnimController.ExitHole(() => hole.PlayParticlesAndSound(false));

        yield return waitTimeToLeftTheHole;
    }

    private void ExitHole()
    {
        // Restores the roam stopping distance and radius that InteractWithHole lowered, and starts
        // the hole cooldown.
        agent.stoppingDistance = 1f;
        agent.radius = 0.15f;
        bunnyHoleUsedTime = Time.time;

        FSM.BlockStateChange(false);
        FSM.ChangeState(RoamState);
    }

    #endregion HOLE_METHODS

    #region HERDING_METHODS

    //Herding State Functions
    public void BeingHerd()
    {
        // Ignored outside herding, so calls from a herder cannot move a bunny that has entered
        // another state.
        if (FSM.CurrentState.StateID == HerdingState)
        {
            transform.forward = herdingDirection.normalized;
            // herdingDirection already carries the turn factor as its length. For example, herder
            // speed 4 and factor 0.5 give 4 × 1.1 × 0.5 = 2.2 units/s, while facing uses the
            // normalized direction.
            body.velocity = herdingSpeed * 1.10f * herdingDirection;
            bunnyAnimController.UpdateMotion(body.velocity.magnitude);
        }
    }

    public void PostHerding()
    {
        // Slows linearly to zero over postHerdingTime. For example, release speed 4,
        // postHerdingTime 2 and a 0.02 s step remove 0.04 per step, reaching 0 after 100 steps and
        // switching to roam.
        herdingSpeed -= originalHerdingSpeed / postHerdingTime * Time.fixedDeltaTime;

        if (herdingSpeed <= 0f)
        {
            FSM.ChangeState(RoamState);
        }
        else
        {
            // This speed lacks the 1.10 and turn factor used while herded, and the direction is
            // the bunny's last facing.
            body.velocity = transform.forward * herdingSpeed;
            bunnyAnimController.UpdateMotion(body.velocity.magnitude);
        }
    }

    public bool StartHerding()
    {
        // Roaming, herding and post-herding bunnies can be captured. It returns false in hole or
        // exiting, so the caller does not collect those.
        if (FSM.CurrentState.StateID != HoleState && FSM.CurrentState.StateID != ExitingState)
        {
            FSM.ChangeState(HerdingState);
            return true;
        }

        return false;
    }

    public void StopHerding()
    {
        // Snapshots the speed before changing state so PostHerding has a fixed base.
        originalHerdingSpeed = herdingSpeed;
        FSM.ChangeState(PostHerdingState);
    }

    public void SetHerdingDirectionAndSpeed(Transform destination, float speed, float angularModifier = 1)
    {
        // The direction is normalized first, then scaled by the turn factor, and BeingHerd applies
        // it at once.
        herdingDirection = (destination.position - transform.position).normalized * angularModifier;
        herdingSpeed = speed;
        herdingdAngularSpeed = angularModifier;
        BeingHerd();
    }

    #endregion HERDING_METHODS

    #region EXITING

    //Exiting State

    public void GoToExit(Vector3 positionToExit)
    {
        // Only herded or just-released bunnies are sent out. The state changes first and then
        // further changes are blocked; here only Initialize unblocks them.
        if (FSM.CurrentState.StateID == HerdingState || FSM.CurrentState.StateID == PostHerdingState)
        {
            gameObject.layer = LayerMask.NameToLayer("UncharacterIgnoreBarrier");
            exitDestination = positionToExit;
            FSM.ChangeState(ExitingState);
            FSM.BlockStateChange(true);
        }
    }

    private void MoveToExit()
    {
        // Moves in a straight line to the exit each physics step with the agent off, so no NavMesh
        // path is used.
        transform.forward = (exitDestination - transform.position).normalized;
        body.velocity = transform.forward * exitingSpeed;
        bunnyAnimController.UpdateMotion(body.velocity.magnitude);
    }

    #endregion EXITING

    private void OnTriggerEnter(Collider other)
    {
        if (other.GetComponent<BunnyHole>() is { } hole)
        {
            // holeToUse is set before ChangeState so the hole state's entry lambda reads this
            // hole. During the cooldown the hole is ignored.
            if (CanUseHole)
            {
                holeToUse = hole;
                FSM.ChangeState(HoleState);
            }
            else
            {
                hole = null;
            }
        }
    }

    private void OnDrawGizmos()
    {
        // The cube marks the agent's destination. Both spheres are centered at the world origin,
        // not at the parent position that roam uses.
        Gizmos.color = Color.white;
        //Draw target
        Gizmos.DrawWireCube(agent.destination, Vector3.one * .5f);
        //Draw spawning area
        Gizmos.DrawWireSphere(Vector3.zero, innerRadius);
        Gizmos.DrawWireSphere(Vector3.zero, outerRadius);
    }
}
