/*
 * Holds the body up like a damped spring: each physics step casts down from caster and, on a hit,
 * pushes up there. The L key sets upward velocity 5.
 */
using UnityEngine;

public class Probe : MonoBehaviour
{
    public float K = 100f;
    public float rayDistance = 0.5f;
    public Rigidbody body;
    public Transform caster;
    public float factor = 1f;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.L))
        {
            body.velocity = 5f * Vector3.up;
        }
    }

    void FixedUpdate()
    {
        RaycastHit hit;
        Vector3 origin = caster.position;
        bool raycast = Physics.Raycast(origin, Vector3.down, out hit, rayDistance);

        if (raycast)
        {
            Debug.DrawLine(origin, origin - Vector3.up * hit.distance, Color.yellow);

            float xd = hit.distance - rayDistance;
            // Critical damping is sqrt(4·K·m), scaled by factor. With K 100, a hit at 0.3 and no
            // vertical speed, xd is -0.2, so the force is 20.
            float force = -K * xd - (factor * Mathf.Sqrt(4f * K * body.mass) * body.velocity.y);

            // Negative results are dropped, so the body is only pushed, never pulled down.
            if (0.0f <= force)
            {
                body.AddForceAtPosition(force * Vector3.up, caster.position);
            }
        }
    }
}
