/*
 * When the inner Collectible is collected, moves it under this object's parent, so destroying this
 * object 1.5 seconds later does not take the collectible with it.
 */
using System;
using UnityEngine;

public class DynamicCollectible : MonoBehaviour
{
	public Action onCollected = () => { };

	public Collectible collectible;

	void Start()
	{
		collectible.onCollected += OnCollected;
	}

	void OnCollected()
	{
		collectible.transform.parent = transform.parent;

		onCollected();

		Destroy(gameObject, 1.5f);
	}
}
