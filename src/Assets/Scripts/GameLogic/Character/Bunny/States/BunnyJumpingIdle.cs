/*
 * Idle variant that ends itself after timeToJump seconds. startTime is stamped on enable, and each
 * fixed step past that time raises onEnd while still keeping only vertical velocity.
 */
using UnityEngine;

public class BunnyJumpingIdle : BunnyIdling
{
    public float timeToJump = 2.0f;

    private float startTime;

    protected override void OnEnable()
    {
        base.OnEnable();
        startTime = Time.time;
    }

    private void FixedUpdate()
    {
        var rbVelocity = Vector3.Project(wildBunny.body.velocity, Vector3.up);
        wildBunny.body.velocity = rbVelocity;

        if(Time.time >= startTime + timeToJump)
        {
            onEnd.Invoke();
        }
    }
}
