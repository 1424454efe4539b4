/*
 * A magic bit pickup that starts homing when its follow trigger fires or when ForceFollowTarget is
 * called. After an optional wait, it flies at a target rigidbody with a speed that grows over
 * time, until the collection trigger fires. Collection raises Event_MagicBitCollected with this ID
 * only if the bit was not already collected, spawns an effect and destroys the object. The
 * following flag stops the homing loop and blocks a second follow from starting. SetMagicBitStatus
 * applies a saved state: a collected bit is hidden, and an uncollected one gets its uncollected
 * visual back.
 */
using System.Collections;
using UnityEngine;
using Fenmetro;


public class MagicBit : MonoBehaviour
{
  [Header("Save Values")]
  public int ID = -1;

  public CharacterTrigger collectionTrigger;

  public CharacterTrigger followTrigger;

  [SerializeField] SphereCollider physicsCollider;

  [SerializeField] GameObject fxPrefab;

  [SerializeField] Collider bodyCollider;

  [SerializeField] Rigidbody body;

  [SerializeField] GameObject collectedMagicBitVisual;

  [SerializeField] GameObject notCollectedMagicBitVisual;

  public Animator animator;
  public MagicBitHideOffCamera hideOffCamera;

  [SerializeField] TrailRenderer trail;

  public GameObject shadowBlob;

  public Renderer collectedMagicBitVisualRenderer;
  public Renderer notCollectedMagicBitVisualRenderer;

  public ParticleSystem particlesCollected;
  public ParticleSystem particlesNotCollected;

  [Space]
  [SerializeField] Rigidbody followingObject;

  public bool collected;

  public Rigidbody Body { get => body; set => body = value; }
  public SphereCollider Collider => physicsCollider;

  [SerializeField] float upOffset = 0.25f;
  [SerializeField] float fronOffset = 0.25f;

  [Header("MagicBit Configuration Values")]

  [SerializeField] AudioClip clip;

  [SerializeField] float speed;
  public float accel = 2;

  bool following = false;

  public void SetMagicBitStatus(bool collected)
  {
    this.collected = collected;

    if (collected)
    {
      gameObject.SetActive(false);
    }
    else
    {
      notCollectedMagicBitVisual.SetActive(true);
      collectedMagicBitVisual.SetActive(false);
    }
  }

  public void ForceFollowTarget(Rigidbody followingObject, float wait)
  {
    if (!following && followingObject != null)
    {
      this.followingObject = followingObject;

      // StartCoroutine needs an active object, so an inactive bit keeps the target but does not
      // start following.
      if (gameObject.activeInHierarchy)
        StartCoroutine(FollowTarget(wait));
    }
  }

  void TryFollowTarget(GameObject target, GameObject other)
  {
    ForceFollowTarget(target.GetComponent<Rigidbody>(), 0.0f);
  }

  IEnumerator FollowTarget(float waitTime)
  {
    // The coroutine runs up to its first yield inside StartCoroutine, so this is set before
    // ForceFollowTarget returns and blocks a repeat call.
    following = true;
    shadowBlob.gameObject.SetActive(false);
    trail.enabled = true;
    particlesNotCollected.gameObject.SetActive(true);
    var wffu = new WaitForFixedUpdate();

    yield return new WaitForSeconds(waitTime);

    // The collection trigger is enabled only after the wait, together with turning on physics and
    // making the sphere a trigger.
    collectionTrigger.GetComponent<Collider>().enabled = true;
    Body.isKinematic = false;
    physicsCollider.isTrigger = true;

    var T0 = Time.time;

    while (following)
    {

      Vector3 toCharacter = followingObject.transform.position + (upOffset * Vector3.up) + (fronOffset * followingObject.transform.forward) - transform.position;

      Vector3 direction = toCharacter.normalized;


      // Speed grows linearly. With speed 3 and accel 2, after 1.5 seconds the bit moves at 3 + 2 ×
      // 1.5 = 6 units per second.
      var s = speed + accel * (Time.time - T0);
      Body.velocity = s * direction;
      yield return wffu;
    }
  }

  void Collected(GameObject characterObject, GameObject other)
  {
    var baseSystem = Fenmetro.NonPersistentSingleton<BaseSystem>.Get();
    following = false;
    // Only a bit that was not collected yet raises the event, so a bit spawned already collected
    // reports nothing.
    if (!collected)
    {
      collected = true;
      baseSystem.eventManager.Raise(new Event_MagicBitCollected(ID, collected));
    }

    Instantiate(fxPrefab, transform.position, transform.rotation);

    Destroy(gameObject);

  }

  void OnEnable()
  {
    collectionTrigger.onCharacterEnter += Collected;
    followTrigger.onCharacterEnter += TryFollowTarget;
  }

  void OnDisable()
  {
    collectionTrigger.onCharacterEnter -= Collected;
    followTrigger.onCharacterEnter -= TryFollowTarget;
  }
}
