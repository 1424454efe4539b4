/*
 * A pickup that waits after Init, then turns off its collider and gravity and steers its rigidbody
 * each physics step toward a point above and in front of a target rigidbody. The optional sphere
 * trigger starts that following at once for the character that enters it. The main trigger plays a
 * clip, invokes onCollected, spawns the effect prefab and destroys the object. SetCollectedState
 * greys the renderer and empties onCollected, so a greyed pickup can still be picked up but
 * reports to nobody.
 */
using System.Collections;
using UnityEngine;

public class PoppingCollectible : MonoBehaviour
{
	public CharacterTrigger characterTrigger;
	public CharacterTrigger characterTriggerSphere;
	public GameObject fxPrefab;

	public float upOffset = 0.25f;
	public float fronOffset = 0.25f;
	public float speed = 1;

	public Collider bodyCollider;
	public Rigidbody body;

	Rigidbody followingObject;
	public System.Action onCollected = () => { };
    public Renderer renderer;
	bool follow;
	public AudioClip clip;

    /// <summary>
    /// Runtime spawns also add the first CollectibleManager found to onCollected. The sphere
    /// trigger passes false with zero wait, so it adds no extra manager subscription and following
    /// starts on the next frame.
    /// </summary>
    public void Init(Rigidbody followingObject, float wait, bool spawnInRuntime = true) 
	{
        if (spawnInRuntime)
        {
            CollectibleManager manager = FindObjectOfType<CollectibleManager>();
            if (manager != null)
            {
                onCollected += manager.UpdateCurrentBits;
            }
        }

        body.isKinematic = false;

        this.followingObject = followingObject;
		StartCoroutine(WaitToFollowTarget(wait));
	}

    void OnCharacterEnterSphere(GameObject characterObject, GameObject other)
	{
		Init(characterObject.GetComponent<Rigidbody>(), 0, false);
	}

    void OnCharacterEnter(GameObject characterObject, GameObject other)
    {
        Fenmetro.NonPersistentSingleton<BaseSystem>.Get().audioClipChannel.Play(clip);

        // Clearing follow lets the FollowingTarget loop end at its next check.
        follow = false;
        onCollected();
        // Particle
        GameObject fx = Instantiate(fxPrefab, transform.position, transform.rotation);

        Destroy(gameObject);
    }

    public void SetCollectedState(bool collected)
    {
        if(collected)
        {
            Color c = Color.gray;
            MaterialPropertyBlock _propBlock = new MaterialPropertyBlock();
            renderer.GetPropertyBlock(_propBlock);
            // Assign our new value.
            _propBlock.SetColor("_BaseColor", c);
            // Apply the edited values to the renderer.
            renderer.SetPropertyBlock(_propBlock);

            // Replacing the delegate drops every earlier subscriber, including the manager added
            // in Init, so Init must run before this call for the reset to take effect.
            onCollected = () => { };
        }
    }

	IEnumerator WaitToFollowTarget(float timeToWait)
	{
		yield return new WaitForSeconds(timeToWait);
		StartCoroutine(FollowingTarget());
	}

    IEnumerator FollowingTarget()
	{
		// With no collider and no gravity, the body flies straight through geometry, and the loop
		// below sets its velocity on every fixed step.
		bodyCollider.enabled = false;
		body.useGravity = false;
		follow = true;

		WaitForFixedUpdate wait = new WaitForFixedUpdate();
		while (follow)
		{
			// Example: the target is at the origin facing +z, upOffset and fronOffset are 0.25,
			// and the pickup is at (0,0,1). Then dir = (0,0.25,-0.75), which is normalized and
			// scaled by speed, so the pickup moves at a constant speed whatever its distance.
			Vector3 dir = followingObject.transform.position + upOffset * Vector3.up + fronOffset * followingObject.transform.forward - transform.position;
			Vector3 velocity = dir.normalized;

			body.velocity = speed * velocity;

			yield return wait;
		}
	}

    /// <summary>
    /// The sphere trigger is optional, and both subscriptions are undone in OnDisable.
    /// </summary>
    void OnEnable()
	{
		characterTrigger.onCharacterEnter += OnCharacterEnter;
		if (characterTriggerSphere != null)
			characterTriggerSphere.onCharacterEnter += OnCharacterEnterSphere;
	}

    void OnDisable()
	{
		characterTrigger.onCharacterEnter -= OnCharacterEnter;
		if (characterTriggerSphere != null)
			characterTriggerSphere.onCharacterEnter -= OnCharacterEnterSphere;
	}
}
