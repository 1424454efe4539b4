/*
 * A breakable container that spawns a ring of magic bits, which home in on a rigidbody, and tracks
 * them until all are collected. Collision breaks it; when characterOnly is set, the character
 * entering collectionTrigger breaks it instead. BreakPinata plays a sound, spawns the bits, hides
 * itself and spawns an effect. The first bit subscribed registers Handle for
 * Event_MagicBitCollected. Handle removes the bit with the matching ID, and when none remain it
 * raises Event_PinataCollected once and sets selfDestroy. Update checks selfDestroy, then
 * unregisters and destroys the object.
 */
using UnityEngine;
using System;
using Fenmetro;
using System.Collections.Generic;

public class Pinata : MonoBehaviour, IHandles<Event_MagicBitCollected>
{
  [Header("Save Values")]
  public int ID = -1;

  bool eventRegistered;

  bool selfDestroy;

  [Space]
  [SerializeField] Rigidbody body;

  [SerializeField] GameObject magicBitsPrefab;

  [SerializeField] GameObject fxPrefab;

  [SerializeField] CharacterTrigger collectionTrigger;

  [SerializeField] AutoDestroyAudioSource autoDestroyAudioSource;

  List<MagicBit> magicBits = new List<MagicBit>();

  [Space]
  [SerializeField] Rigidbody followingObject;

  public bool collected;

  [Header("Pinata Configuration Values")]
  [SerializeField] bool characterOnly;
  [SerializeField] int howManyMagicBits;

  public int HowManyMagicBits => howManyMagicBits;

  [Header("Spawn Configuration Values")]
  public float radius;

  public float maxUpVelocity;
  public float minUpVelocity;

  public float maxPlanarSpeed;
  public float minPlanarSpeed;

  public float timeToFollow = 0.75f;
  public float followOffset = 0.05f;

  public float forwardOffset = 0.1f;

  public float characterSpeedMultiplier = 1.2f;

  bool done;


  Collider[] playerColliders;
  public void SetPinataStatus(bool collected)
  {
    this.collected = collected;

    if (collected)
    {
      gameObject.SetActive(false);
    }
  }

  public void BreakPinata(Rigidbody followingObject)
  {
    this.followingObject = followingObject;
    // This overload sets followingObject first; the private BreakPinata needs it to be assigned
    // already.
    BreakPinata();
  }


  void BreakPinata()
  {
    // Set first, so collision enter, collision stay or trigger callbacks that follow cannot break
    // the pinata a second time.
    done = true;

    var aud = Instantiate(autoDestroyAudioSource);
    aud.transform.position = transform.position;
    aud.PlaySound();

    SpawnMagicBits();

    gameObject.SetActive(false);
    Instantiate(fxPrefab).transform.position = transform.position;
  }

  void SpawnMagicBits()
  {
    // followingObject must carry an MLPCharacter. Each bit ignores collisions with every collider
    // under the character's spine collider, so the body it flies toward does not knock it away.
    playerColliders = followingObject.GetComponent<MLPCharacter>().bodyController.spineCollider.GetComponentsInChildren<Collider>();

    // The bits are spread evenly. With 4 bits the step is pi/2, giving angles of 0, 90, 180 and
    // 270 degrees.
    float angleStep = (2 * Mathf.PI) / howManyMagicBits;

    for (int i = 0; i < howManyMagicBits; i++)
    {
      var magicBit = Instantiate(magicBitsPrefab, transform.position, Quaternion.identity).GetComponent<MagicBit>();

      magicBit.Collider.isTrigger = false;
      foreach (var playerCol in playerColliders)
      {
        Physics.IgnoreCollision(playerCol, magicBit.Collider);
      }

      magicBit.Body.isKinematic = false;

      magicBit.SetMagicBitStatus(collected);

      // The delays are staggered. With timeToFollow 0.75 and followOffset 0.05, bit 0 waits 0.8 s,
      // bit 1 waits 0.85 s, and so on.
      magicBit.ForceFollowTarget(followingObject, timeToFollow + (followOffset * (i + 1)));

      SubscribeToMagicBits(magicBit);

      var a = i * angleStep;

      // The ring lies in the plane spanned by the pinata's forward and the target's right, at
      // distance radius from the centre.
      var pos = radius * (Mathf.Cos(a) * transform.forward + Mathf.Sin(a) * followingObject.transform.right);

      var radialDirection = Vector3.ProjectOnPlane(pos, Vector3.up).normalized;

      magicBit.transform.position = transform.position + forwardOffset * transform.forward + pos;

      Vector3 verticalVel = UnityEngine.Random.Range(minUpVelocity, maxUpVelocity) * Vector3.up;
      Vector3 planarVel = UnityEngine.Random.Range(minPlanarSpeed, maxPlanarSpeed) * radialDirection;

      // body is the pinata's own rigidbody, so each bit inherits its horizontal velocity scaled by
      // characterSpeedMultiplier.
      Vector3 characterVelProj = Vector3.ProjectOnPlane(body.velocity, Vector3.up);

      magicBit.Body.velocity = planarVel + (verticalVel) + characterSpeedMultiplier * characterVelProj;
      // Random spin, with each axis component between -5 and 5 radians per second.
      magicBit.Body.angularVelocity = 5 * ((UnityEngine.Random.Range(-1f, 1f) * Vector3.up) + (UnityEngine.Random.Range(-1f, 1f) * Vector3.right) + (UnityEngine.Random.Range(-1f, 1f) * Vector3.forward));
    }
  }
  void OnCharacterCollecting(GameObject characterObject, GameObject other)
  {
    if (!done && characterOnly)
    {
      followingObject = characterObject.GetComponent<Rigidbody>();
      BreakPinata();
    }

  }

  void OnCollisionEnter(Collision collision)
  {
    if (!done && !characterOnly)
    {
      BreakPinata();
    }
  }

  void OnCollisionStay(Collision collision)
  {
    if (!done && !characterOnly)
    {
      BreakPinata();
    }
  }

  void OnEnable()
  {
    collectionTrigger.onCharacterEnter += OnCharacterCollecting;
    // The trigger object is active only for characterOnly pinatas, which matches the collision
    // handlers acting only when characterOnly is off.
    collectionTrigger.gameObject.SetActive(characterOnly);
  }

  void OnDisable()
  {
    collectionTrigger.onCharacterEnter -= OnCharacterCollecting;
    collectionTrigger.gameObject.SetActive(characterOnly);
  }

  public void SubscribeToMagicBits(MagicBit magicBit)
  {
    if (!eventRegistered)
    {
      var baseSystem = Fenmetro.NonPersistentSingleton<BaseSystem>.Get();
      baseSystem.eventManager.Register<Event_MagicBitCollected>(Handle);
      eventRegistered = true;
    }

    magicBits.Add(magicBit);
  }

  public void Handle(Event_MagicBitCollected args)
  {
    for (int i = 0; i < magicBits.Count; i++)
    {
      // Only the first bit with a matching ID is removed per event, so bits sharing an ID, such as
      // the default -1, each need their own event.
      if (magicBits[i].ID == args.ID)
      {
        magicBits.RemoveAt(i);
        break;
      }
    }

    // This also holds when no ID matched but the list was already empty.
    if (magicBits.Count <= 0)
    {
      if (!collected)
      {
        var baseSystem = Fenmetro.NonPersistentSingleton<BaseSystem>.Get();

        collected = true;
        baseSystem.eventManager.Raise(new Event_PinataCollected(ID, collected));
      }

      // The actual unregistering and destruction happen in Update once this flag is set.
      selfDestroy = true;
    }
  }

  void Update()
  {
    if (selfDestroy)
    {
      if (eventRegistered)
      {
        var baseSystem = Fenmetro.NonPersistentSingleton<BaseSystem>.Get();
        baseSystem.eventManager.Unregister<Event_MagicBitCollected>(Handle);
      }

      Destroy(gameObject);
    }
  }
}
