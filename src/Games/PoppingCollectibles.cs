/*
 * Spawns qty collectible prefabs in a ring around an emitter. Each one is launched with a random
 * upward and outward speed plus the emitter's horizontal velocity. Each is then told to follow
 * followingObject after a staggered delay, so they home in one after another. The pop sound plays
 * once, and the spawner destroys itself when autoDestruct is set.
 */
using UnityEngine;

public class PoppingCollectibles : MonoBehaviour
{
	public GameObject collectiblePrefab;
	public int qty = 1; 
	public float radius = 0.2f;
	public float timeToFollow = 0.75f;
	public float followOffset = 0.05f;

	public float characterSpeedMultiplier = 1.2f;
    public float forwardOffset = 0.1f;

    public float maxUpVelocity = 1;
	public float minUpVelocity = 1;

	public float maxPlanarSpeed = 5;
	public float minPlanarSpeed = 5;

	public Rigidbody followingObject;
	public AudioSource popAudioSource;
    public bool autoDestruct = true;

    public void PopCollectibles(Rigidbody emmiter, bool collected = false)
	{
		PopCollectibles(emmiter.transform.position, emmiter.transform.forward, emmiter.velocity, collected);
    }

    public void PopCollectibles(Vector3 emmiterPosition, Vector3 emmiterForward, Vector3 emmiterVelocity, bool collected = false)
	{
		transform.position = emmiterPosition;

		// Angular step of the ring. For qty 4 it is π/2, giving angles 0, π/2, π and 3π/2. With
		// qty 0 the loop never runs.
		float a = 2 * Mathf.PI / qty;

		for (int i = 0; i < qty; i++)
		{
            GameObject collectibleGameObject = Instantiate(collectiblePrefab, transform.position, Quaternion.identity);
		    PoppingCollectible collectible = collectibleGameObject.GetComponent<PoppingCollectible>();

            // Delays grow with the index. With timeToFollow 0.75 and followOffset 0.05, the first
            // item waits 0.8 s and the second 0.85 s. SetCollectedState comes after Init so a
            // collected item also loses the manager subscription.
            collectible.Init(followingObject, timeToFollow + followOffset * (i + 1));
            collectible.SetCollectedState(collected);

			// Orientation
			float angle = i * a;
			// The ring mixes the emitter's forward with followingObject's right axis. Only the
			// emitter's own right axis is not used.
			Vector3 forward = radius * (Mathf.Cos(angle) * emmiterForward + Mathf.Sin(angle) * followingObject.transform.right);
			Vector3 planarDirection = Vector3.ProjectOnPlane(forward, Vector3.up).normalized;
			collectible.transform.position = transform.position + forwardOffset * emmiterForward + forward;

			// Impulse
			Vector3 upImpulse = Random.Range(minUpVelocity, maxUpVelocity) * Vector3.up; ;
			Vector3 planarImpulse = Random.Range(minPlanarSpeed, maxPlanarSpeed) * planarDirection;

			// Character velocity
			Vector3 h = Vector3.ProjectOnPlane(emmiterVelocity, Vector3.up);
            
			// Velocities
			collectible.body.velocity = planarImpulse + upImpulse + characterSpeedMultiplier * h;
            // Random spin of up to 5 on each axis.
            collectible.body.angularVelocity = 5 * (Random.Range(-1f, 1f) * Vector3.up + Random.Range(-1f, 1f) * Vector3.right + Random.Range(-1f, 1f) * Vector3.forward);
		}

		popAudioSource.Play();

        if (autoDestruct)
            Destroy(gameObject);
	}
}
