/*
 * Moves a physics pumpkin. SetPumpkin shows or hides it, clears any destination and drops it at a
 * random spot outside the side named by forbiddenPosition. SetDestination then makes FixedUpdate
 * push it toward a point.
 */
using UnityEngine;

public class BunniesPumpkin : MonoBehaviour
{
    [SerializeField] private Rigidbody rigidBody;
    private Vector3 destination;
    private bool hasDestination;

    public void FixedUpdate()
    {
        if (hasDestination)
        {
            // Velocity is reset every physics step to 5 units/s toward the destination, so
            // collisions cannot slow it for long. hasDestination stays true after arrival, so it
            // keeps correcting.
            Vector3 direction = (destination - transform.position).normalized;
            rigidBody.velocity = direction * 5;
        }
    }

    public void SetPumpkin(bool active, HerdingMinigames_Positions forbiddenPosition)
    {
        hasDestination = false;
        gameObject.SetActive(active);
        if (active)
        {
            // North limits z to -3..0 and South to 0..3; East limits x to -5..0 and West to 0..5.
            // The other axis takes its full range, and any other value keeps the previous
            // position.
            switch (forbiddenPosition)
            {
                case HerdingMinigames_Positions.North:
                    rigidBody.position = new Vector3(Random.Range(-5f, 5f), 1f, Random.Range(-3f, 0f));
                    break;
                case HerdingMinigames_Positions.East:
                    rigidBody.position = new Vector3(Random.Range(-5f, 0), 1f, Random.Range(-3f, 3f));
                    break;
                case HerdingMinigames_Positions.South:
                    rigidBody.position = new Vector3(Random.Range(-5f, 5f), 1f, Random.Range(0f, 3f));
                    break;
                case HerdingMinigames_Positions.West:
                    rigidBody.position = new Vector3(Random.Range(0f, 5f), 1f, Random.Range(-3f, 3f));
                    break;
            }

            rigidBody.velocity = Vector3.zero;
        }
    }

    public void SetDestination(Vector3 destination)
    {
        this.destination = destination;
        hasDestination = true;
    }
}
