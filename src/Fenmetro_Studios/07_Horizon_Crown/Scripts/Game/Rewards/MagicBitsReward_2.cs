/*
 * Spawns `magicBitsAmount` magic bits at `origin` and gives each a random upward burst velocity
 * and spin. Each bit is then made to follow the character's body after a staggered delay.
 * Collisions between bits, and between bits and the character's spine colliders, are disabled.
 * Event_MagicBitCollected is used to remove collected bits from a tracking list, and `finished`
 * becomes true once the list is empty.
 */
using System;
using System.Collections.Generic;
using Fenmetro;
using UnityEngine;

public class MagicBitsReward_2 : MonoBehaviour 
{
    private List<MagicBit> magicBits = new List<MagicBit>();

    public int magicBitsAmount;
    public float radius;
    public GameObject magicBitPrefab;

    [SerializeField]
    private float timeToFollowSunny = 0.25f;
    [SerializeField]
    private float heightToSpawnMagicBits = 1f;
    [SerializeField]
    private float incrementalDelayToFollowSunny;

    [SerializeField]
    private Transform origin;
    [SerializeField]
    private float upVelocity = 1f;
    [SerializeField]
    private float sideSpeed = 2f;
    [SerializeField]
    private float angularSpeed = 2f;

    public GameNode gameNode;

    private List<MagicBit> instantiatedMagicBits;

    private bool eventRegistered;
    public bool finished = false;

    void OnEnable()
    {
        finished = false;
        magicBits.Clear();
        // The owning GameNode supplies the character, so this component must sit under one.
        gameNode = gameObject.GetComponentInParent<GameNode>();

        instantiatedMagicBits = new List<MagicBit>();

        MLPCharacter character = gameNode.GetCharacter();
        // GetComponentsInChildren already includes the spine's own collider if it has one; the Add
        // below may list it twice, which only repeats an IgnoreCollision call.
        List<Collider> mlpColliders = new List<Collider>(character.bodyController.spineCollider.GetComponentsInChildren<Collider>());
        mlpColliders.Add(character.bodyController.spineCollider.GetComponent<Collider>());

        // Setup
        for (int i = 0; i < magicBitsAmount; i++)
        {
            // This spawn point above the character is overwritten by the move to `origin` further
            // down.
            GameObject obj = Instantiate(magicBitPrefab, character.transform.position + Vector3.up * heightToSpawnMagicBits, Quaternion.identity);

            MagicBit magicBit = obj.GetComponent<MagicBit>();
            instantiatedMagicBits.Add(magicBit);


            magicBit.SetMagicBitStatus(false);
            magicBit.Collider.isTrigger = false;
            magicBit.Body.isKinematic = false;
            // Each bit starts following later than the one before. With 0.25 and an increment of
            // 0.1, the third bit (i = 2) waits 0.45.
            magicBit.ForceFollowTarget(character.bodyController.body, timeToFollowSunny + i * incrementalDelayToFollowSunny);

            magicBit.collectionTrigger.GetComponent<Collider>().enabled = false;
            magicBit.GetComponent<Collider>().enabled = false;

            SubscribeToMagicBits(magicBit);

            // Each random factor lies in [-1, 1], so each side component lies in [-sideSpeed,
            // sideSpeed].
            float x_speed = sideSpeed * (2.0f * UnityEngine.Random.value - 1);
            float z_speed = sideSpeed * (2.0f * UnityEngine.Random.value - 1);
            Vector3 sideVelocity = x_speed * Vector3.right + z_speed * Vector3.forward;

            magicBit.transform.position = origin.position;
            // Normalizing makes the speed always equal upVelocity. The direction leans upward by
            // upVelocity relative to the side part. With upVelocity 1 and a side of (2, 0, 0), the
            // direction is (2, 1, 0)/√5.
            magicBit.Body.velocity = upVelocity * (upVelocity * Vector3.up + sideVelocity).normalized;

            float x_torque = angularSpeed * (2.0f * UnityEngine.Random.value - 1);
            float y_torque = angularSpeed * (2.0f * UnityEngine.Random.value - 1);
            float z_torque = angularSpeed * (2.0f * UnityEngine.Random.value - 1);
            Vector3 torqueVelocity = x_torque * Vector3.right + y_torque * Vector3.up + z_torque * Vector3.forward;
            magicBit.Body.angularVelocity = torqueVelocity;
        }

        for (int i = 0; i < magicBitsAmount; i++)
        {
            // Starting j at i + 1 handles each bit pair once.
            for (int j = i + 1; j < magicBitsAmount; ++j)
            {
                Physics.IgnoreCollision(instantiatedMagicBits[i].Collider, instantiatedMagicBits[j].Collider);
            }

            for (int j = 0; j < mlpColliders.Count; ++j)
            {
                Physics.IgnoreCollision(instantiatedMagicBits[i].Collider, mlpColliders[j]);
            }
        }
    }

    void OnDisable()
    {
        // Unregisters only when a handler was registered, and tolerates the BaseSystem singleton
        // already being gone.
        if (eventRegistered)
        {
            BaseSystem game = Fenmetro.NonPersistentSingleton<BaseSystem>.Get();

            if (null != game)
            {
                game.eventManager.Unregister<Event_MagicBitCollected>(Handle);
            }
            eventRegistered = false;
        }
    }

    public void SubscribeToMagicBits(MagicBit magicBit)
    {
        // One event handler serves all bits, so it is registered only for the first subscribed
        // bit.
        if (!eventRegistered)
        {
            NonPersistentSingleton<BaseSystem>.Get().eventManager.Register<Event_MagicBitCollected>(Handle);
            eventRegistered = true;
        }

        magicBits.Add(magicBit);
    }

    public void Handle(Event_MagicBitCollected args)
    {
        for (int i = 0; i < magicBits.Count; ++i)
        {
            // Removes only the first bit with a matching ID. An unknown ID leaves the list
            // unchanged, but the emptiness check below still runs.
            if (magicBits[i].ID == args.ID)
            {
                magicBits.RemoveAt(i);
                break;
            }
        }

        if (magicBits.Count <= 0)
        {
            finished = true;
        }
    }
}
