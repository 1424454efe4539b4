/*
 * Lets a player gather bunnies that enter its trigger colliders while it is moving, steer them
 * toward a convergence point on every physics step, and lead a chain of crabs that follow it.
 * Bunnies are kept in a list: each new bunny grows both side colliders, and once the list is empty
 * the colliders shrink back to base scale. The crab chain is linked through the crabs, so this
 * object holds only the head and passes later crabs down to it with SetFollower. CrabLeftTheChain
 * events are handled between OnEnable and OnDisable, using the BaseSystem fetched in Awake. Two
 * random timers limit how often herding sounds play.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using TMPro;

public class HerdingCrabsCharacter : MonoBehaviour, IHandles<CrabLeftTheChain>
{
	public HerdingCrabsMinigame herdingCrabsMinigame;
	public BodyController bodyController;
	public Transform convergencePoint;
	public Transform minimalPoint;
	[SerializeField] private Collider leftCollider;
	[SerializeField] private Collider rightCollider;
    private float distanceToMinimalPoint;
    public float minSpeed = 0.25f;
    public float maxSpeed = 4.8f;
    public float forwardDistance = 1f;
    public float sideDistance = 0.5f;
	public AnimationCurve turnForce;

	[SerializeField] private List<Bunny> bunnies;
	[SerializeField] public Crab crabFollower;

	[Header("Audio")]
	[SerializeField] AudioSource audioSource;
	public AudioSource AudioSource { get { return audioSource; } }
	[SerializeField] List<AudioClip> herdingCrab;
	[SerializeField] List<AudioClip> herdingBunny;

	/// <summary>
	/// Seconds left before another bunny sound may play; FixedUpdate counts it down and stops at
	/// zero. crabInTimer works the same way for crab sounds.
	/// </summary>
	float bunnyInTimer;
	float crabInTimer;

	BaseSystem baseSystem;

	public int playerIndex = 0;

    void Awake()
    {
		baseSystem = Fenmetro.NonPersistentSingleton<BaseSystem>.Get();

		bunnies = new List<Bunny>();
		distanceToMinimalPoint = Vector3.Distance(minimalPoint.position, transform.position);
    }

    void FixedUpdate()
    {
		bunnyInTimer -= Time.deltaTime;
		if (bunnyInTimer < 0f)
			bunnyInTimer = 0f;

		crabInTimer -= Time.deltaTime;
		if (crabInTimer < 0f)
			crabInTimer = 0f;

		for (int i = 0; i < bunnies.Count; i++)
        {
            // The force comes from the curve at the absolute yaw rate, so turning left or right
            // gives the same force; every bunny gets the same force and the body's current speed.
            float force = turnForce.Evaluate(Mathf.Abs(bodyController.body.angularVelocity.y));
			bunnies[i].SetHerdingDirectionAndSpeed(convergencePoint, bodyController.body.velocity.magnitude, force);
        }
    }

    void ChangeColliderSize(float size)
    {
		// Each axis grows by size and is clamped to [1, 2]. At 0.125 per bunny, a collider at
		// scale 1 reaches 2 after eight bunnies, and more bunnies change nothing.
		leftCollider.gameObject.transform.localScale = new Vector3(Mathf.Clamp(leftCollider.gameObject.transform.localScale.x + size, 1f, 2f),
		 Mathf.Clamp(leftCollider.gameObject.transform.localScale.y + size, 1f, 2f), Mathf.Clamp(leftCollider.gameObject.transform.localScale.z + size, 1f, 2f));
		rightCollider.gameObject.transform.localScale = new Vector3(Mathf.Clamp(rightCollider.gameObject.transform.localScale.x + size, 1f, 2f), Mathf.Clamp(rightCollider.gameObject.transform.localScale.y + size, 1f, 2f),
		Mathf.Clamp(rightCollider.gameObject.transform.localScale.z + size, 1f, 2f));
	}

    public void SendCrabsToLair(Transform position, Transform auxiliar)
    {
		// Only the head crab is sent away, and the reference is cleared so the next crab touched
		// starts a new chain.
		if (crabFollower != null)
		{
			crabFollower.GoToExit(position, auxiliar);
			crabFollower = null;
		}
    }

	public void SetFollower(Crab crab)
	{
		// If there is already a head, the new crab goes to the head to be attached further down
		// the chain. Otherwise it becomes the head, and it is dropped again if it refuses to
		// follow this transform.
		if (crabFollower != null)
		{
			crabFollower.SetFollower(crab, false, playerIndex);
		}
		else
		{
			crabFollower = crab;
			if (!crab.SetWhoIAmFollowing(transform, false, playerIndex))
			{
				crabFollower = null;
			}
		}
	}

	public void CleanCrab()
	{
		crabFollower = null;
	}

	public void Handle(CrabLeftTheChain args)
	{
		// When the head leaves, the crab that followed it becomes the new head and is pointed at
		// this transform with the true flag. If it refuses, the chain reference is cleared.
		if (args.crab == crabFollower)
		{
			crabFollower = crabFollower.CrabThatIsFollowing;
			if (crabFollower != null && !crabFollower.SetWhoIAmFollowing(transform, true, playerIndex))
			{
				crabFollower = null;
			}
		}
	}

    public void OnTriggerEnter(Collider other)
    {
        // Bunnies are only picked up above a speed of 1. Crabs below are picked up at any speed.
        if (bodyController.body.velocity.magnitude > 1f)
		{
			Bunny bunny = other.GetComponent<Bunny>();
			// The Contains check keeps a bunny that is already herded from being added again and
			// growing the colliders a second time.
			if (bunny != null && !bunnies.Contains(bunny))
			{
				bunny.StartHerding();
				bunnies.Add(bunny);
				bunny.herder = playerIndex;
				ChangeColliderSize(0.125f);
				// The sound plays only after the timer has run out, and then the timer is set to a
				// random wait of 1 to 6 seconds.
				if(bunnyInTimer <= 0f)
				{
					bunnyInTimer = Random.Range(1f, 6f);
					audioSource.PlayOneShot(herdingBunny[Random.Range(0, herdingBunny.Count)]);
				}
			}
		}
		Crab crab = other.GetComponent<Crab>();
		if (crab != null)
		{
			if (crabInTimer <= 0f)
			{
				// Crab sounds use a shorter random wait of 1 to 4 seconds.
				crabInTimer = Random.Range(1f, 4f);
				audioSource.PlayOneShot(herdingCrab[Random.Range(0, herdingCrab.Count)]);
			}
			SetFollower(crab);
		}
    }

    public void OnTriggerExit(Collider other)
    {
		Bunny bunny = other.GetComponent<Bunny>();
		if (bunny != null && bunnies.Contains(bunny))
		{
			bunny.StopHerding();
			bunnies.Remove(bunny);
			if (bunnies.Count <= 0)
				ChangeColliderSize(-1f * float.PositiveInfinity);
		}
    }

    private void OnEnable()
    {
		// Registration needs baseSystem to be set already; Awake does this before OnEnable runs.
		baseSystem.eventManager.Register<CrabLeftTheChain>(Handle);
    }

	private void OnDisable()
	{
		baseSystem.eventManager.Unregister<CrabLeftTheChain>(Handle);
	}
}
