/*
 * Explodes once into child PoppingCollectible objects. Awake collects them, deactivates them,
 * moves them to the origin and turns off each one's CharacterTriggerSphere child. Explode runs
 * once, on collision or on the character entering the trigger when characterOnly is set. It lays
 * the collectibles on a ring, gives each a random outward, upward and spin velocity plus the
 * bomb's horizontal velocity, and moves each under the bomb's parent. It then activates each one
 * and calls Init with the follow target. Finally it plays the clip, disables and destroys itself
 * and spawns an effect.
 */
using Fenmetro;
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;


public class PoppingBombTEST : MonoBehaviour
{
  public Action onCaptured = () => { };

  public Rigidbody body;

  public float radius = 0.2f;

  public GameObject fxPrefab;

  public CharacterTrigger characterTrigger;

  public float maxUpVelocity;
  public float minUpVelocity;

  public float maxPlanarSpeed;
  public float minPlanarSpeed;

  public float timeToFollow = 0.75f;
  public float followOffset = 0.05f;

  public float characterSpeedMultiplier = 1.2f;

  public float forwardOffset = 0.1f;

  List<PoppingCollectible> collectibles;

  public Rigidbody followingObject;

  public AudioClip clip;

  bool done;
  public bool characterOnly;

  void Awake()
  {
    // Inactive children are included, so collectibles that are hidden in the prefab are still
    // found.
    collectibles = GetComponentsInChildren<PoppingCollectible>(true).ToList();

    for (int i = 0; i < collectibles.Count; i++)
    {
      collectibles[i].gameObject.SetActive(false);
      // The world pose is reset here and set again in Explode before each collectible is shown.
      collectibles[i].transform.SetPositionAndRotation(Vector3.zero, Quaternion.identity);

      foreach (Transform child in collectibles[i].transform)
      {
        if (child.name == "CharacterTriggerSphere")
        {
          child.gameObject.SetActive(false);
        }
      }
    }
  }

  void OnCharacterEnter(GameObject characterObject, GameObject other)
  {
    if (!done && characterOnly)
    {
      Explode();
    }
  }

  public void Explode()
  {
    if (!done)
    {
      done = true;

      // With 6 collectibles the step is pi/3, which places them 60 degrees apart; with none, the
      // loop is skipped.
      float angleStep = (2 * Mathf.PI) / collectibles.Count;

      for (int i = 0; i < collectibles.Count; i++)
      {
        collectibles[i].body.isKinematic = false;

        var a = i * angleStep;

        // followingObject must be set before exploding, because its right vector shapes the ring
        // together with the bomb's forward.
        var pos = radius * (Mathf.Cos(a) * body.transform.forward + Mathf.Sin(a) * followingObject.transform.right);

        var radialDirection = Vector3.ProjectOnPlane(pos, Vector3.up).normalized;

        collectibles[i].transform.position = transform.position + forwardOffset * body.transform.forward + pos;

        Vector3 verticalVel = UnityEngine.Random.Range(minUpVelocity, maxUpVelocity) * Vector3.up;
        Vector3 planarVel = UnityEngine.Random.Range(minPlanarSpeed, maxPlanarSpeed) * radialDirection;

        // Each collectible inherits the bomb's horizontal velocity, scaled by
        // characterSpeedMultiplier.
        Vector3 characterVelProj = Vector3.ProjectOnPlane(body.velocity, Vector3.up);

        collectibles[i].body.velocity = planarVel + (verticalVel) + characterSpeedMultiplier * characterVelProj;
        // Random spin, with each axis component between -5 and 5 radians per second.
        collectibles[i].body.angularVelocity = 5 * ((UnityEngine.Random.Range(-1f, 1f) * Vector3.up) + (UnityEngine.Random.Range(-1f, 1f) * Vector3.right) + (UnityEngine.Random.Range(-1f, 1f) * Vector3.forward));

        // Moving the collectible under the bomb's parent before Destroy keeps it alive when the
        // bomb is destroyed.
        collectibles[i].transform.SetParent(transform.parent);
        collectibles[i].gameObject.SetActive(true);
        collectibles[i].Init(followingObject, 1.25f, true);
      }

      BaseSystem bsSystem = Fenmetro.NonPersistentSingleton<BaseSystem>.Get();
      bsSystem.audioClipChannel.Play(clip);
      gameObject.SetActive(false);
      Destroy(gameObject);
      Instantiate(fxPrefab).transform.position = transform.position;
    }
  }

  void OnCollisionEnter(Collision collision)
  {
    if (!done && !characterOnly)
    {
      Explode();
    }
  }

  void OnCollisionStay(Collision collision)
  {
    if (!done && !characterOnly)
    {
      Explode();
    }
  }

  void OnEnable()
  {
    characterTrigger.onCharacterEnter += OnCharacterEnter;
    // The trigger object is active only for characterOnly bombs, matching the collision handlers,
    // which act only when characterOnly is off.
    characterTrigger.gameObject.SetActive(characterOnly);
  }

  void OnDisable()
  {
    characterTrigger.onCharacterEnter -= OnCharacterEnter;
  }
}
