/*
 * A pickup that waits at its starting local position until the character is within distance. It
 * then flies toward a point one unit above and half a unit in front of the character until the
 * trigger collects it. The body's kinematic flag marks the waiting phase: OnEnable resets the
 * position and sets it, and Update clears it once the character is close enough. From then on,
 * Update sets the velocity every frame.
 */
using System;
using UnityEngine;

public class FollowingCollectible : MonoBehaviour
{
	public float speed = 1;
	public float distance = 2;
	public Action onCollected = () => { };
	private Vector3 originalPosition;
	public CharacterTrigger characterTrigger;
	public GameObject particlesPrefab;
	public Rigidbody body;
	GameObject characterObject;

	void Awake()
	{
		originalPosition = transform.localPosition;
	}

	void Start()
	{
		// A LevelExploration must exist in the scene when Start runs, because its character is the
		// target to follow.
		LevelExploration le = FindObjectOfType<LevelExploration>();
		characterObject = le.character.gameObject;
	}

	void Update()
	{
		if (!body.isKinematic)
		{
			Vector3 direction = characterObject.transform.position + Vector3.up + 0.5f * characterObject.transform.forward - transform.position;
			body.velocity = speed * direction.normalized;
		}
		else
		{
			var dist = Vector3.Distance(transform.position, characterObject.transform.position + Vector3.up + 0.5f * characterObject.transform.forward);
			if (distance >= dist)
			{
				body.isKinematic = false;
			}
		}
	}

	void OnCharacterEnterTrigger(GameObject characterObject, GameObject otherObject)
	{
		onCollected();
		var particles = Instantiate(particlesPrefab);
		particles.transform.position = transform.position;

		Destroy(particles, 2);

		DisableCollectible();
	}

	public void EnableCollectible()
	{
		gameObject.SetActive(true);
	}

	void DisableCollectible()
	{
		gameObject.SetActive(false);
	}

	void OnEnable()
	{
		transform.localPosition = originalPosition;
		body.isKinematic = true;
		characterTrigger.onCharacterEnter += OnCharacterEnterTrigger;
	}

	void OnDisable()
	{
		// Replacing onCollected drops every listener, so subscribers must attach again after each
		// EnableCollectible.
		onCollected = () => { };
		characterTrigger.onCharacterEnter -= OnCharacterEnterTrigger;
	}
}
