/*
 * When the character enters the trigger, hides the model, shows particles and disables the trigger
 * collider so it cannot fire again. It then raises onCollected and destroys the object one second
 * later.
 */
using System;
using UnityEngine;

public class Collectible : MonoBehaviour
{
	public Action onCollected = () => { };

	public CharacterTrigger characterTrigger;

	public GameObject model;
	public GameObject particles;

	void Start()
	{
		characterTrigger.onCharacterEnter += OnCollected;
	}

	void OnDestroy()
	{
		if (null != characterTrigger)
		{
			characterTrigger.onCharacterEnter -= OnCollected;
		}
	}

	void OnCollected(GameObject character, GameObject otherObject)
	{
		model.SetActive(false);
		particles.SetActive(true);
		characterTrigger.GetComponent<Collider>().enabled = false;

		onCollected();

		Destroy(gameObject, 1);
	}
}
