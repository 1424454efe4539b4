/*
 * Wander state that picks a random delay between jumpTimeRange.x and jumpTimeRange.y on enable.
 * Once that delay has passed, it ends instead of choosing a new destination, letting the owner
 * start a jump.
 */
using UnityEngine;

public class BunnyWanderJump : BunnyWander
{
    public Vector2 jumpTimeRange = new Vector2(5.0f, 10.0f);

    private float jumpTimer;
    private float jumpStartTime;

    protected override void OnEnable()
    {
        base.OnEnable();

        jumpStartTime = Time.time;
        jumpTimer = Random.Range(jumpTimeRange.x, jumpTimeRange.y);
    }

    private new void FixedUpdate()
    {
        if (!destinationReached)
        {
            Move();
        } 
        else if(Time.time >= jumpStartTime + jumpTimer)
        {
            onEnd.Invoke();
        }
        else if (Time.time >= startTime + idleTime)
        {
            ObtainDestination();
        }

        var rbVelocity = Vector3.Project(wildBunny.body.velocity, Vector3.up);

        // The inherited velocity supplies horizontal motion on top of the vertical component kept
        // from physics.
        wildBunny.body.velocity = rbVelocity + velocity;
    }
}
