/*
 * Drives one crab through four states (roam, follow, burrow and exit) held in a StateMachine whose
 * current state is ticked from Update and FixedUpdate. Roaming picks random ground points in a
 * ring around the world origin. Crabs form follow chains through SetFollower and
 * SetWhoIAmFollowing, each holding its leader and its direct follower. Touching mud starts a
 * burrow coroutine that blocks state changes until the dig-out animation event calls ExitMud.
 * GoToExit moves the whole chain to physics-driven travel toward an exit, and chains are repaired
 * through CrabLeftTheChain and CrabExitedTheLevel events.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;

public class Crab : MonoBehaviour, IHandles<CrabExitedTheLevel>, IHandles<CrabLeftTheChain>
{
    #region states strings ids
    /// <summary>
    /// These IDs are given to the states at registration and used as keys for every ChangeState and
    /// StateID comparison below.
    /// </summary>
    private const string RoamState = "RoamState";
    private const string FollowState = "FollowState";
    private const string BurrowState = "BurrowState";
    private const string ExitState = "ExitState";
    #endregion

    [SerializeField] NavMeshAgent agent;
    [SerializeField] Rigidbody body;
    [SerializeField] CrabAnimatorController crabAnimController;
    [SerializeField] SkinnedMeshRenderer crabRenderer;
    [SerializeField] Material normalCrab;
    [SerializeField] Material specialCrab;
    BaseSystem baseSystem;
    /// <summary>
    /// Result buffer for the overlap queries in FindPositionWithoutMud, reassigned on each call.
    /// </summary>
    Collider[] collidersToFindPositionWithoutMud;

    #region special stats
    [Header("Special")]
    [SerializeField] bool special;
    /// <summary>
    /// Scales roam and follow speeds when those states are built: 1 for ordinary crabs,
    /// specialSpeedModifier for special ones once Initialize runs.
    /// </summary>
    float speedModifier = 1f;
    [SerializeField] float specialSpeedModifier;
    [SerializeField] float specialSizeModifier;

    public bool Special { get => special; }
    #endregion

    #region roaming stats
    [Header("Roam")]
    [SerializeField] float roamSpeed;
    [SerializeField] float timeToFindNewSpot;
    [SerializeField] float maxMovementDistance = 1f;
    [SerializeField] float minMovementDistance = 1f;
    [SerializeField] float outerRadius;
    [SerializeField] float innerRadius;
    /// <summary>
    /// Created once in Awake so each roam wait reuses the same instance.
    /// </summary>
    WaitForSeconds waitTimeToFindNewSpot;
    Coroutine waitToRoam;
    float originalSpeed;
    #endregion

    #region following stats
    [Header("Follow")]
    public int playerIndex;
    [SerializeField] float followSpeed;
    /// <summary>
    /// The two links of the follow chain: the transform this crab walks toward, and the crab
    /// directly behind it.
    /// </summary>
    [SerializeField] Transform transformIFollow;
    [SerializeField] Crab crabThatIsFollowing;
    
    public Rigidbody Body { get => body; }
    public Transform TransformIFollow { get => transformIFollow; set => transformIFollow = value; }
    public Crab CrabThatIsFollowing { get => crabThatIsFollowing; }
    #endregion

    #region burrow stats
    [Header("Burrow")]
    [SerializeField] float maxBurrowDistance;
    [SerializeField] float minBurrowDistance;
    [SerializeField] float timeToDigOut;
    [SerializeField] float burrowCooldown;
    Transform burrowPoint;
    WaitForSeconds waitTimeToDigOut;

    float crabBurrowUsedTime;
    /// <summary>
    /// True once burrowCooldown seconds have passed since ExitMud last stamped crabBurrowUsedTime;
    /// with the stamp still 0 and a cooldown of 5, it becomes true at Time.time 5.
    /// </summary>
    bool CanBurrow { get => Time.time - crabBurrowUsedTime >= burrowCooldown; }
    Bounds burrowBounds;
    /// <summary>
    /// Point inside the mud bounds that the crab walks to before digging in.
    /// </summary>
    Vector3 deltaBurrowPosition;
    CrabsMud burrowingInThisMud;
    #endregion

    #region audio
    [Header("Audio")]
    [SerializeField] private AudioSource audioSource;
    [SerializeField] private AudioClip holeIn;
    [SerializeField] private AudioClip holeOut;
    #endregion

    #region exit level stats
    [Header("Exiting")]
    [SerializeField] float exitingSpeed;
    Transform exitPoint, auxiliarExitPoint;
    bool ignoreAuxiliarPoint;
    /// <summary>
    /// Measured once in GoToExit; the ratio of current to original distance sets how sharply the
    /// crab turns each step.
    /// </summary>
    float originalDistanceToExit;
    float currentDistanceToExit;
    #endregion

    #region state machine
    /// <summary>
    /// Fired by RoamUpdate on arrival; InitialRoam resets it to a single handler.
    /// </summary>
    private event System.Action OnDestinationReached;
    [SerializeField] StateMachine FSM;
    #endregion

    #region unity methods
    private void Awake()
    {
        baseSystem = Fenmetro.NonPersistentSingleton<BaseSystem>.Get();
        waitTimeToFindNewSpot = new WaitForSeconds(timeToFindNewSpot);
        waitTimeToDigOut = new WaitForSeconds(timeToDigOut);
        FSM = new StateMachine();
        // Roam and follow speeds are baked in here, which is why Initialize registers those two
        // states again.
        FSM.Register(new CrabRoamState(RoamState, agent, body, InitialRoam, RoamUpdate, roamSpeed * speedModifier));
        FSM.Register(new CrabBurrowState(BurrowState, agent, body, StartToBurrow));
        FSM.Register(new CrabFollowState(FollowState, agent, body, Follow, KeepTheFollowChain, followSpeed * speedModifier));
        FSM.Register(new CrabExitState(ExitState, agent, body, MoveToExit));
    }

    private void Start()
    {
        // Unity calls Start before the first Update, so CurrentState is set before any tick reads
        // it.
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
    #endregion

    #region initialize method
    /// <summary>
    /// Resets a crab at pos for reuse: it clears its chain links and auxiliary-point flag and
    /// applies the size, material and speed for its kind.
    /// </summary>
    public void Initialize(Vector3 pos, bool special = false)
    {
        gameObject.layer = LayerMask.NameToLayer("Uncharacter");
        crabAnimController.transform.localPosition = Vector3.zero;
        crabAnimController.transform.localRotation = Quaternion.identity;
        agent.enabled = true;
        body.isKinematic = true;
        body.useGravity = false;
        body.constraints = RigidbodyConstraints.None;
        transformIFollow = null;
        crabThatIsFollowing = null;
        this.special = special;
        ignoreAuxiliarPoint = false;
        deltaBurrowPosition = Vector3.zero;
        if (this.special)
        {
            speedModifier = specialSpeedModifier;
            crabRenderer.material = specialCrab;
            // Special crabs scale to 1.3 × specialSizeModifier, so a modifier of 2 gives 2.6.
            transform.localScale = Vector3.one * 1.3f * specialSizeModifier;
        }
        else
        {
            speedModifier = 1f;
            crabRenderer.material = normalCrab;
            transform.localScale = Vector3.one * 1.3f;
        }
        // Registered again because speedModifier may have changed since Awake; burrow and exit
        // take no speed.
        FSM.Register(new CrabRoamState(RoamState, agent, body, InitialRoam, RoamUpdate, roamSpeed * speedModifier));
        FSM.Register(new CrabFollowState(FollowState, agent, body, Follow, KeepTheFollowChain, followSpeed * speedModifier));
        agent.Warp(pos);
        // Clears any block left by Burrowing or GoToExit before switching to roam.
        FSM.BlockStateChange(false);
        FSM.ChangeState(RoamState);
    }
    #endregion

    #region roam methods
    /// <summary>
    /// Entry action of roam: leaves any chain, keeps SearchForNextDestination as the only arrival
    /// handler so repeated entries don't stack handlers, and picks a first destination after one
    /// frame.
    /// </summary>
    void InitialRoam()
    {
        RaiseEventCrabLefthTheChain();
        OnDestinationReached = null;
        OnDestinationReached += SearchForNextDestination;
        waitToRoam = null;
        StartCoroutine(WaitToRoam(false));
    }

    /// <summary>
    /// Arrival is straight-line distance to agent.destination against stoppingDistance. Once
    /// arrived, the handler fires every frame until a new destination is set; the waitToRoam guard
    /// turns those calls into one pending search.
    /// </summary>
    void RoamUpdate()
    {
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
        crabAnimController.UpdateMotion(agent.velocity.magnitude);
    }

    void SearchForNextDestination()
    {
        if (waitToRoam == null)
        {
            waitToRoam = StartCoroutine(WaitToRoam());
        }
    }

    /// <summary>
    /// Snaps position to the nearest NavMesh point within 6 units in the given area mask, where -1
    /// means all areas.
    /// </summary>
    void SetAgentDestination(Vector3 position, int area)
    {
        // Skipped while the agent is disabled, for example when the crab is dug in.
        if (agent.enabled == true)
        {
            NavMesh.SamplePosition(position, out var navHit, 6f, area);
            agent.SetDestination(navHit.position);
            agent.isStopped = false;
        }
    }

    /// <summary>
    /// On the first entry (waitTime false) it waits one frame; otherwise it waits timeToFindNewSpot
    /// seconds. Clearing waitToRoam at the end lets SearchForNextDestination start the next wait.
    /// </summary>
    IEnumerator WaitToRoam(bool waitTime = true)
    {
        if (waitTime)
        {
            yield return waitTimeToFindNewSpot;
        }
        else
        {
            yield return null;
        }

        SetAgentDestination(FindPosition(maxMovementDistance, minMovementDistance), -1);
        waitToRoam = null;
    }
    #endregion

    #region follow methods
    /// <summary>
    /// Re-targets the agent at the leader's current position every frame and drops back to roam
    /// when the leader is gone. A follower that has left the follow state is unlinked, so this crab
    /// can accept a new one.
    /// </summary>
    void Follow()
    {
        if (transformIFollow == null)
        {
            FSM.ChangeState(RoamState);
            return;
        }
        agent.SetDestination(transformIFollow.position);
        crabAnimController.UpdateMotion(agent.velocity.magnitude);
        if (DoIHaveAFunctionalFollower() == false)
        {
            crabThatIsFollowing = null;
        }
    }

    /// <summary>
    /// Returns false only when a follower exists but is no longer in the follow state.
    /// </summary>
    bool DoIHaveAFunctionalFollower()
    {
        if (crabThatIsFollowing != null && crabThatIsFollowing.FSM.CurrentState.StateID != FollowState)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Adds a crab to the tail of the chain. A following crab with a free slot (or a forced
    /// substitution) links the newcomer itself; otherwise it passes the request to its follower.
    /// For the chain A←B, a request made on A goes to B, and the newcomer ends up behind B.
    /// </summary>
    public void SetFollower(Crab crabThatWantsToFollow, bool substitution = false, int pIndex = 0)
    {
        // A crab cannot follow itself, and only a crab that is already following accepts
        // followers.
        if (crabThatWantsToFollow.transform != transform && FSM.CurrentState.StateID == FollowState)
        {
            if (crabThatIsFollowing == null || substitution)
            {
                // The link is made first and rolled back, including the newcomer's playerIndex, if
                // the newcomer refuses.
                var oldCrabThatWheFollow = crabThatIsFollowing;
                crabThatIsFollowing = crabThatWantsToFollow;
                var previousIndex = crabThatWantsToFollow.playerIndex;
                crabThatWantsToFollow.playerIndex = pIndex;
                if(crabThatIsFollowing != null)
                {
                    if (crabThatIsFollowing.SetWhoIAmFollowing(transform, substitution, pIndex) == false)
                    {
                        crabThatIsFollowing = oldCrabThatWheFollow;
                        crabThatWantsToFollow.playerIndex = previousIndex;
                    }
                }                
            }
            else
            {
                crabThatIsFollowing.SetFollower(crabThatWantsToFollow, false, pIndex);
            }
        }
    }

    /// <summary>
    /// Accepts a leader only while roaming, unless substitution forces it. A substitution swaps
    /// only the target, keeping the state and index, because the crab is already following. The
    /// return value tells SetFollower whether to roll back.
    /// </summary>
    public bool SetWhoIAmFollowing(Transform transformThatIWantToFollow, bool substitution = false, int playerIndex = 0)
    {
        if (FSM.CurrentState.StateID == RoamState || substitution)
        {
            transformIFollow = transformThatIWantToFollow;
            if(substitution == false)
            {
                crabAnimController.FollowSignal();
                FSM.ChangeState(FollowState);
                this.playerIndex = playerIndex;
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Exit action of the follow state. When heading into exit, a crab whose leader's name contains
    /// "Player" drops that leader so MoveToExit steers it to the exit points; crabs led by another
    /// crab keep trailing it. Any other transition announces leaving the chain.
    /// </summary>
    void KeepTheFollowChain()
    {
        if (FSM.TransitionTo.StateID == ExitState)
        {
            if (transformIFollow.name.Contains("Player"))
            {
                transformIFollow = null;
                return;
            }
        }
        else
        {
            RaiseEventCrabLefthTheChain();
        }
    }

    /// <summary>
    /// Raising before clearing leaves crabThatIsFollowing readable by Handle(CrabLeftTheChain) if
    /// handlers run during Raise.
    /// </summary>
    void RaiseEventCrabLefthTheChain()
    {
        baseSystem.eventManager.Raise(new CrabLeftTheChain(this));
        transformIFollow = null;
        crabThatIsFollowing = null;
    }

    /// <summary>
    /// Repairs the chain. If the crab directly behind this one leaves, its own follower is linked
    /// here by substitution and keeps this crab's playerIndex; with A←B←C and B leaving, A links C,
    /// and C retargets to A without changing state.
    /// </summary>
    public void Handle(CrabLeftTheChain args)
    {
        if (args.crab == crabThatIsFollowing && args.crab.crabThatIsFollowing != null)
        {
            SetFollower(args.crab.crabThatIsFollowing, true, playerIndex);
        }
    }
    #endregion

    #region burrow methods
    /// <summary>
    /// Entry action of burrow: leaving the chain first lets neighbours relink before the dig
    /// starts.
    /// </summary>
    public void StartToBurrow()
    {
        RaiseEventCrabLefthTheChain();
        StartCoroutine(Burrowing());
    }

    IEnumerator Burrowing()
    {
        // The block stops OnTriggerStay from re-entering burrow every frame, because the cooldown
        // only restarts in ExitMud. The smaller stopping distance and radius let the agent reach a
        // point deep inside the mud.
        FSM.BlockStateChange(true);
        agent.stoppingDistance = .1f;
        agent.radius = 0.01f;
        yield return StartCoroutine(PositioningToBurrow());
        yield return StartCoroutine(DigIn());
        yield return waitTimeToDigOut;        
        yield return StartCoroutine(DigOut());
    }

    IEnumerator PositioningToBurrow()
    {
        // gap, at most 0.75, shrinks the random offset toward the mud's centre; extents.x 2 and
        // gap 0.5 give an x offset within ±1.
        float gap = Random.Range(0, .75f);
        deltaBurrowPosition.Set(burrowPoint.position.x + Random.Range(-burrowBounds.extents.x, burrowBounds.extents.x) * gap,
            burrowPoint.position.y + 0,
            burrowPoint.position.z + Random.Range(-burrowBounds.extents.z, burrowBounds.extents.z) * gap);
        agent.SetDestination(deltaBurrowPosition);
        // Re-sets the destination each frame until remainingDistance reaches the 0.1 stopping
        // distance.
        while (agent.remainingDistance > agent.stoppingDistance)
        {
            agent.SetDestination(deltaBurrowPosition);
            yield return null;
        }
        agent.velocity = Vector3.zero;
        agent.isStopped = true;


    }

    IEnumerator DigIn()
    {
        agent.velocity = Vector3.zero;
        agent.isStopped = true;
        // The agent is disabled so it no longer places the transform on the NavMesh, which lets
        // the 0.05 drop below stick.
        agent.enabled = false;

        Vector3 pos = transform.position;
        transform.position = new Vector3(pos.x, pos.y - .05f, pos.z);

        crabAnimController.DigIn();
        burrowingInThisMud.PlaySound(crabDigginIn: true);
        yield return null;
    }

    /// <summary>
    /// Moves the crab instantly to a mud-free point, lifts it back 0.05 one frame later and plays
    /// dig-out. The burrow only ends when the "ChangeToRoam" animation event calls ExitMud.
    /// </summary>
    IEnumerator DigOut()
    {
        agent.enabled = true;
        agent.isStopped = false;
        SetAgentDestination(FindPositionWithoutMud(), -1);
        // agent.destination is the NavMesh-snapped point that SetAgentDestination just set.
        agent.Warp(agent.destination);
        yield return null;

        Vector3 pos = transform.position;
        transform.position = new Vector3(pos.x, pos.y + .05f, pos.z);

        crabAnimController.AddEventToAnimation("ChangeToRoam", ExitMud, false);
        crabAnimController.DigOut();
        burrowingInThisMud.PlaySound(crabDigginIn: false);
    }

    /// <summary>
    /// Restores the usual 1 stopping distance and 0.15 radius, starts the burrow cooldown and
    /// unblocks the machine so the change to roam can take place.
    /// </summary>
    void ExitMud()
    {
        agent.stoppingDistance = 1f;
        agent.radius = 0.15f;
        crabBurrowUsedTime = Time.time;
        FSM.BlockStateChange(false);
        FSM.ChangeState(RoamState);
    }
    #endregion

    #region exit methods
    /// <summary>
    /// Sends this crab and, recursively, every crab behind it toward the exit. Entering exit runs
    /// KeepTheFollowChain as the follow state's exit action, and the block is set only after the
    /// change.
    /// </summary>
    public void GoToExit(Transform position, Transform auxiliar)
    {
        gameObject.layer = LayerMask.NameToLayer("UncharacterIgnoreBarrier");
        exitPoint = position;
        auxiliarExitPoint = auxiliar;
        originalDistanceToExit = Vector3.Distance(transform.position,exitPoint.position);
        FSM.ChangeState(ExitState);
        FSM.BlockStateChange(true);
        if(crabThatIsFollowing != null)
        {
            crabThatIsFollowing.GoToExit(position, auxiliar);
        }
    }

    /// <summary>
    /// Runs every physics step in exit. A crab with a leader trails it. A free crab heads for the
    /// auxiliary point until IgnoreAuxiliarPoint is called, then for the final exit point.
    /// </summary>
    void MoveToExit()
    {
        if (transformIFollow == null)
        {
            if(ignoreAuxiliarPoint == false)
            {
                FollowAuxiliarExitPoint();
            }
            else
            {
                FollowExitPoint();
            }
        }
        else
        {
            FollowCrabToExitPoint();
        }
    }

    /// <summary>
    /// Speed grows with the gap to the leader, so a trailer catches up fast and slows as it closes
    /// in. With exitingSpeed 2 and a gap of 3, speed is 6, or 4 when either crab is special
    /// (divisor 1.5).
    /// </summary>
    void FollowCrabToExitPoint()
    {
        // Here crabThatIsFollowing is filled with the leader crab, which supplies the special
        // check below.
        if(crabThatIsFollowing == null)
        {
            crabThatIsFollowing = transformIFollow.GetComponent<Crab>();
        }
        currentDistanceToExit = Vector3.Distance(transform.position, transformIFollow.position);
        body.velocity = (transformIFollow.position - transform.position).normalized * exitingSpeed *
            (Vector3.Distance(transformIFollow.position, transform.position) / ((crabThatIsFollowing.special || special == true) ? 1.5f : 1f));
        // The blend compares the gap to the leader with the distance to the exit taken in
        // GoToExit; an original of 10 and a gap of 2 turn the crab 80% toward its velocity. Lerp
        // clamps t, so a ratio above 1 leaves the facing unchanged.
        transform.forward = Vector3.Lerp(transform.forward, body.velocity.normalized,
            1-(currentDistanceToExit/originalDistanceToExit)).normalized; 
        // Zeroed so the dynamic body does not spin away from the facing set above.
        body.angularVelocity = Vector3.zero;
        crabAnimController.UpdateMotion(body.velocity.magnitude);
    }

    /// <summary>
    /// Steers straight at the auxiliary point at constant speed, turning more sharply as it gets
    /// closer.
    /// </summary>
    void FollowAuxiliarExitPoint()
    {
        currentDistanceToExit = Vector3.Distance(transform.position, auxiliarExitPoint.position);
        body.velocity = (auxiliarExitPoint.position - transform.position).normalized * exitingSpeed;
        transform.forward = Vector3.Lerp(transform.forward, body.velocity.normalized,
            1 - (currentDistanceToExit / originalDistanceToExit)).normalized;
        body.angularVelocity = Vector3.zero;
        crabAnimController.UpdateMotion(body.velocity.magnitude);
    }

    void FollowExitPoint()
    {
        currentDistanceToExit = Vector3.Distance(transform.position, exitPoint.position);
        body.velocity = (exitPoint.position - transform.position).normalized * exitingSpeed;
        transform.forward = Vector3.Lerp(transform.forward, body.velocity.normalized,
            1 - (currentDistanceToExit / originalDistanceToExit)).normalized;
        body.angularVelocity = Vector3.zero;
        crabAnimController.UpdateMotion(body.velocity.magnitude);
    }
    #endregion

    /// <summary>
    /// Only honoured during exit; Initialize resets the flag.
    /// </summary>
    public void IgnoreAuxiliarPoint()
    {
        if(FSM.CurrentState.StateID == ExitState)
        {
            ignoreAuxiliarPoint = true;
        }
    }

    /// <summary>
    /// Samples points within maxBurrowDistance of the world origin at height 0. It retries while a
    /// 1-unit sphere there overlaps any collider, triggers included, whose name contains "Mud", and
    /// returns the last point after at most 21 retries.
    /// </summary>
    Vector3 FindPositionWithoutMud()
    {
        int searchCount = 0;
        collidersToFindPositionWithoutMud = null;
        Vector3 position = Random.insideUnitSphere * Random.Range(minBurrowDistance, maxBurrowDistance);
        position.Set(position.x, 0, position.z);
        collidersToFindPositionWithoutMud = Physics.OverlapSphere(position, 1f, -1,QueryTriggerInteraction.Collide);
        while (searchCount <= 20 && collidersToFindPositionWithoutMud.ToList().Exists(t => t.gameObject.name.Contains("Mud")))
        {
            position = Random.insideUnitSphere * Random.Range(minBurrowDistance, maxBurrowDistance);
            position.Set(position.x, 0, position.z);
            collidersToFindPositionWithoutMud = Physics.OverlapSphere(position, 1f, -1, QueryTriggerInteraction.Collide);
            searchCount++;
        }

        // Draws a red cross at the chosen point for 2 seconds in the Scene view.
        Debug.DrawLine(position + Vector3.left, position + Vector3.right, Color.red, 2f);
        Debug.DrawLine(position + Vector3.back, position + Vector3.forward, Color.red, 2f);
        return position;
    }

    /// <summary>
    /// Picks a random point up to maxDistance from the crab at height 0, retrying up to 201 times
    /// until its distance from the world origin lies between innerRadius and outerRadius. If no try
    /// fits, the last point is returned.
    /// </summary>
    Vector3 FindPosition(float maxDistance, float minDistance)
    {
        Vector3 position = transform.position + Random.insideUnitSphere * Random.Range(minDistance, maxDistance);
        position.Set(position.x, 0, position.z);
        float possibleDistance = Vector3.Distance(position, Vector3.zero);
        int searchCount = 0;
        while((possibleDistance < innerRadius || possibleDistance > outerRadius)  && searchCount <= 200)
        {
            position = transform.position + Random.insideUnitSphere * Random.Range(minDistance, maxDistance);
            position.Set(position.x, 0, position.z);
            possibleDistance = Vector3.Distance(position, Vector3.zero);
            searchCount++;
        }

        return position;
    }

    /// <summary>
    /// When the leader is disabled, this crab drops both links; if it is following, Follow sends it
    /// back to roam on its next update.
    /// </summary>
    public void Handle(CrabExitedTheLevel args)
    {
        if (transformIFollow == args.crab.transform)
        {
            transformIFollow = null;
            crabThatIsFollowing = null;
        }
    }

    /// <summary>
    /// Records the mud and requests burrow once the cooldown has passed. OnTriggerStay does the
    /// same, so a crab already standing in mud burrows when its cooldown ends.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        var crabMud = other.GetComponent<CrabsMud>();
        if (crabMud != null && CanBurrow)
        {
            burrowPoint = other.transform;
            burrowBounds = other.bounds;
            burrowingInThisMud = crabMud;
            FSM.ChangeState(BurrowState);
        }
    }

    private void OnTriggerStay(Collider other)
    {
        var crabMud = other.GetComponent<CrabsMud>();
        if(CanBurrow && crabMud != null)
        {
            burrowPoint = other.transform;
            burrowBounds = other.bounds;
            burrowingInThisMud = crabMud;
            FSM.ChangeState(BurrowState);
        }
    }

    void OnEnable()
    {
        // Relies on baseSystem from Awake, which Unity runs before OnEnable.
        baseSystem.eventManager.Register<CrabExitedTheLevel>(Handle);
        baseSystem.eventManager.Register<CrabLeftTheChain>(Handle);
    }

    void OnDisable()
    {
        // Raised before unregistering so crabs following this one release their link.
        baseSystem.eventManager.Raise(new CrabExitedTheLevel(this));
        baseSystem.eventManager.Unregister<CrabExitedTheLevel>(Handle);
        baseSystem.eventManager.Unregister<CrabLeftTheChain>(Handle);
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.white;
        // Shows the agent's destination and the ring around the origin that FindPosition keeps
        // roaming inside.
        Gizmos.DrawWireCube(agent.destination, Vector3.one * 0.5f);

        Gizmos.DrawWireSphere(Vector3.zero, innerRadius);
        Gizmos.DrawWireSphere(Vector3.zero, outerRadius);
    }
}

/// <summary>
/// Event payload naming the crab that left a chain; other crabs read its follower to relink.
/// </summary>
public class CrabLeftTheChain : IEvent
{
    public Crab crab;

    public CrabLeftTheChain(Crab crab)
    {
        this.crab = crab;
    }
}

/// <summary>
/// Event payload naming a crab being disabled, so any crab following it can let go.
/// </summary>
public class CrabExitedTheLevel : IEvent
{
    public Crab crab;

    public CrabExitedTheLevel(Crab crab)
    {
        this.crab = crab;
    }
}
