/*
 * Throws qty bomb prefabs one at a time, at most one per deltaTime, driven from Update once
 * PopBombs arms the counter. Each bomb is placed on a ring around followingObject's facing. It is
 * launched with a random up and planar speed plus the follower's horizontal velocity, and it is
 * told to follow that rigidbody. onThown fires once, after the last bomb.
 */
using UnityEngine;

public class PoppingBombs : MonoBehaviour
{
    public GameObject poppingBombPrefab;

    public int qty = 3;
    /// <summary>
    /// -1 means idle, 0 to qty-1 is the next bomb index, and qty means finished.
    /// </summary>
    private int poped = -1;
    public Rigidbody followingObject;
    private float startTime = 0;

    public float deltaTime = 0.05f;
    public float characterSpeedMultiplier = 1.2f;
    public bool allColliders;

    public float radius = 0.25f;

    public System.Action onThown = () => { };

	public float maxUpVelocity = 1;
	public float minUpVelocity = 1;

    public float maxPlanarSpeed = 5;
    public float minPlanarSpeed = 5;

    void OnEnable() 
	{
	}

	public void PopBombs()
	{
        // Back-dating the start by deltaTime makes the first bomb pop on the very next Update
        // instead of after a delay.
        startTime = Time.time - deltaTime;
		poped = 0;
	}

	void Update()
	{
        // Example with qty 3 and deltaTime 0.05: bombs pop at roughly t, t+0.05 and t+0.10,
        // bounded by frame timing. Then poped reaches 3, onThown runs, and this guard stops
        // further pops.
        if (0 <= poped && poped < qty)
        {
            if (Time.time - startTime >= deltaTime)
			{
				startTime = Time.time;
                PopBomb(poped++);

                if (poped == qty)
                    onThown();
			}
        }
	}

	void PopBomb(int index)
	{
        float a = 2 * Mathf.PI / qty;

        GameObject g = Instantiate(poppingBombPrefab, transform.position, transform.rotation);
        PoppingBomb bomb = g.GetComponent<PoppingBomb>();

        // Unless allColliders is set, only indices 0, 3, 6 and so on react to every collider, and
        // the rest are characterOnly. With qty 3 that is just the first bomb.
        bomb.characterOnly = !allColliders && index % 3 != 0;

		// Get orientation
		float angle = index * a;
		// Uses followingObject's forward and right axes. The spawn centre is this object's
		// position, which the trigger sets to the character's position.
		Vector3 forward = radius * (Mathf.Cos(angle) * followingObject.transform.forward + Mathf.Sin(angle) * followingObject.transform.right);
		Vector3 planarDirection = Vector3.ProjectOnPlane(forward, Vector3.up).normalized;

		// Instantiate bomb
		g.transform.position = transform.position + forward;

		// Impulse
		Vector3 upImpulse = Random.Range(minUpVelocity, maxUpVelocity) * Vector3.up; ;
		Vector3 planarImpulse = Random.Range(minPlanarSpeed, maxPlanarSpeed) * planarDirection;

        bomb.followingObject = followingObject;

        // Character velocity
        Vector3 h = Vector3.ProjectOnPlane(followingObject.velocity, Vector3.up);

        // Velocities
        bomb.body.velocity = planarImpulse + upImpulse + characterSpeedMultiplier * h;
        bomb.body.angularVelocity = 5 * (Random.Range(-1f, 1f) * Vector3.up + Random.Range(-1f, 1f) * Vector3.right + Random.Range(-1f, 1f) * Vector3.forward);
	}
}
