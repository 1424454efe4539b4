/*
 * Spawns a ring of magic bits around the node, launches them outward and upward with random speeds
 * plus a share of the character's planar velocity, and makes each follow the character's
 * Rigidbody. Spawned bits are tracked in a list; collected events remove a bit by ID, and once the
 * list empties Update reports the step done. The event registration is undone in OnDisable.
 */
using Fenmetro;
using System.Collections.Generic;
using UnityEngine;

public class SpawnMagicBitsNode : GameNode, IHandles<Event_MagicBitCollected>
{
    /// <summary>
    /// Follow time passed per bit, with followOffset times the bit's 1-based index added: with
    /// defaults bit 0 gets 0.8 and bit 2 gets 0.9.
    /// </summary>
    public float timeToFollow = 0.75f;
    public float followOffset = 0.05f;
    public float forwardOffset = 0.1f;
    public float characterSpeedMultiplier = 1.2f;

    [SerializeField] private GameObject magicBitsPrefab;
    [SerializeField] private Rigidbody followingObject;
    [Header("Spawn Configuration Values")]
    [SerializeField] private int howManyMagicBits;
    public float radius;
    public float maxUpVelocity, minUpVelocity;
    public float maxPlanarSpeed, minPlanarSpeed;

    private Collider[] playerColliders;
    private List<MagicBit> magicBits = new List<MagicBit>();

    private bool eventRegistered = false;
    private bool canEnd = false;

    public int HowManyMagicBits => howManyMagicBits;

    private void OnEnable()
    {        
        canEnd = false;
        eventRegistered = false;
        followingObject = GetCharacter().GetComponent<Rigidbody>();
        playerColliders = GetCharacter().bodyController.spineCollider.GetComponentsInChildren<Collider>();
        SpawnMagicBits();
    }

    private void OnDisable()
    {
        if (eventRegistered)
        {
            BaseSystem baseSystem = NonPersistentSingleton<BaseSystem>.Get();
            baseSystem.eventManager.Unregister<Event_MagicBitCollected>(Handle);
        }
    }

    private void SpawnMagicBits()
    {
        // Bits are spaced evenly by angle; with 4 bits the step is pi/2, placing them at 0, 90,
        // 180 and 270 degrees.
        float stepAngle = 2 * Mathf.PI / howManyMagicBits;
        bool isCollected = false;
        // Bits take the collected state of a MagicPlant on the parent if there is one, otherwise
        // they start uncollected.
        MagicPlant magicPlant = parent.GetComponent<MagicPlant>();
        if (magicPlant != null)
            isCollected = magicPlant.collected;
        for (var i = 0; i < howManyMagicBits; i++)
        {
            var spawnedObject = Instantiate(magicBitsPrefab, transform.position, Quaternion.identity);
            MagicBit magicBit = spawnedObject.GetComponent<MagicBit>();
            magicBit.SetMagicBitStatus(isCollected);
            magicBit.Collider.isTrigger = false;
            // Bits are solid rather than triggers, so collision with each of the character's spine
            // colliders is turned off per bit.
            foreach (var c in playerColliders)
            {
                Physics.IgnoreCollision(c, magicBit.Collider); 
            }
            magicBit.Body.isKinematic = false;
            magicBit.ForceFollowTarget(followingObject, timeToFollow + (followOffset * (i + 1)));
            SubscribeToMagicBits(magicBit);

            // last bit pos is a displacement from the node and it's forward vector
            // this is also the horizontal vector
            float step = i * stepAngle;
            // Point on a circle of the given radius built from this node's forward and the
            // character's right vector.
            Vector3 lastBitPos = radius * (Mathf.Cos(step) * transform.forward + Mathf.Sin(step) * followingObject.transform.right);
            Vector3 horizontalDirVector =
                Vector3.ProjectOnPlane(lastBitPos, Vector3.up).normalized;

            spawnedObject.transform.position = transform.position + forwardOffset * transform.forward + lastBitPos;

            // forces
            Vector3 upForce = Random.Range(minUpVelocity, maxUpVelocity) * Vector3.up;
            Vector3 horizontalForce = Random.Range(minPlanarSpeed, maxPlanarSpeed) * horizontalDirVector;
            // character speed offset force
            Vector3 planarCharacterSpeed = Vector3.ProjectOnPlane(followingObject.velocity, Vector3.up);

            // With outward speed 2, up speed 3 and the character moving 1 along x, the bit gets 2
            // outward, 3 up and 1.2 along x.
            magicBit.Body.velocity = horizontalForce + upForce + characterSpeedMultiplier * planarCharacterSpeed;
            magicBit.Body.angularVelocity = 5 * (Random.Range(-1f, 1f) * Vector3.up +
                                           Random.Range(-1f, 1f) * Vector3.right +
                                           Random.Range(-1f, 1f) * Vector3.forward);
        }
    }

    private void Update()
    {
        if (canEnd)
        {
            onStepDone(this);
        }
    }

    public void SubscribeToMagicBits(MagicBit magicBit)
    {
        // Only the first bit registers the handler, so Handle is subscribed once per enable.
        if (!eventRegistered)
        {
            BaseSystem baseSystem = NonPersistentSingleton<BaseSystem>.Get();
            baseSystem.eventManager.Register<Event_MagicBitCollected>(Handle);
            eventRegistered = true;
        }
        magicBits.Add(magicBit);
    }

    public void Handle(Event_MagicBitCollected args)
    {
        for (int i = 0; i < magicBits.Count; i++)
        {
            // Only the first bit with a matching ID is removed; IDs of bits not spawned here
            // change nothing.
            if (magicBits[i].ID == args.ID)
            {
                magicBits.RemoveAt(i);
                break;
            }
        }

        if (magicBits.Count <= 0)
        {
            canEnd = true;
        }
    }
}
