/*
 * While active, fires FollowSignal on the crab's animator every timeToJump seconds. That interval
 * is chosen at random on enable, between timeToJumpRange.x and timeToJumpRange.y.
 */
using UnityEngine;

public class WildCrabCelebrate : Character.State
{
    public Vector2 timeToJumpRange = new Vector2(1.25f, 2);

    private float timeToJump;
    private float startTime;

    private WildCrab crab;

    private void Awake()
    {
        base.Awake();
        crab = GetCharacter<WildCrab>();
    }

    protected void OnEnable()
    {
        startTime = Time.time;
        timeToJump = Random.Range(timeToJumpRange.x, timeToJumpRange.y);
    }

    private void FixedUpdate()
    {
        if (Time.time >= startTime + timeToJump)
        {
            crab.crabAnimController.FollowSignal();
            // Restarts the interval; timeToJump itself is not re-rolled.
            startTime = Time.time;
        }
    }
}
