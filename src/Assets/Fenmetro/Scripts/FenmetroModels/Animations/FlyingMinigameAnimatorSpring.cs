/*
 * Smooths flying pose parameters on the Animator with damped springs. Each update reads
 * FlyingSideSpeed and makes it the goal for roll and yaw, while the pitch goal stays 0. The
 * per-second change of that goal becomes the goal for two spine-curve springs. Spring positions
 * and velocities persist in the public vectors between frames. The results are eased into the
 * FlyingRoll, FlyingPitch, FlyingYaw and FlyingSpineCurve parameters, and nothing runs while the
 * time scale is 0.
 */
using UnityEngine;

public class FlyingMinigameAnimatorSpring : StateMachineBehaviour
{
    public float springRoll;
    public float dampRoll;
    
    public float springYaw;
    public float dampYaw;
    
    public float springPitch;
    public float dampPitch;

    public float springSpineX;
    public float dampSpineX;
    
    public float springSpineY;
    public float dampSpineY;

    /// <summary>
    /// Divides the combined spring and damping force in SpringDamp, so a larger mass slows every
    /// spring by the same factor.
    /// </summary>
    public float mass = 10f;

    public Vector3 rollPitchYaw = new Vector3(0f, 0f, 0f);
    public Vector3 vel = new Vector3(0f, 0f, 0f);
    public Vector3 goal = new Vector3(0f, 0f, 0f);
    public Vector2 spineCurve = new Vector2(0f, 0f);
    public Vector2 spineVel = new Vector2(0f, 0f);
    public Vector2 spineGoal = new Vector2(0f, 0f);
    
    public Vector2 spineGoal2 = new Vector2(0f, 0f);

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (Time.timeScale > 0f)
        {
            var deltaTime = Time.smoothDeltaTime;
            var sideSpeed = animator.GetFloat("FlyingSideSpeed");
            var prevGoal = goal;
            goal = new Vector3(sideSpeed, 0, sideSpeed);
            if(Time.deltaTime != 0f)
            {
                // Converting to Vector2 drops z, so spineGoal.x is the rate of change of side
                // speed and spineGoal.y stays 0; example: side speed 2 to 3 over 0.02 s gives 50.
                spineGoal = (goal - prevGoal) / deltaTime;
                spineGoal2 = Vector2.Lerp(spineGoal2, spineGoal, 10f * deltaTime);
            }
            
            SpringDamp(ref vel.x, ref rollPitchYaw.x, springRoll, dampRoll, goal.x, deltaTime);
            SpringDamp(ref vel.y, ref rollPitchYaw.y, springPitch, dampPitch, goal.y, deltaTime);
            SpringDamp(ref vel.z, ref rollPitchYaw.z, springYaw, dampYaw, goal.z, deltaTime);

            var prevRoll =  animator.GetFloat("FlyingRoll");
            var prevPitch = animator.GetFloat("FlyingPitch");
            var prevYaw = animator.GetFloat("FlyingYaw");
            var prevSpineCurveX = animator.GetFloat("FlyingSpineCurveX");
            var prevSpineCurveY = animator.GetFloat("FlyingSpineCurveY");
            
            // Stops roll from trailing side speed by more than a step: if the gap exceeds 4, roll
            // jumps 4 toward it; example: side speed 10 with roll 3 gives diff 7, so roll becomes
            // 7.
            var diff = sideSpeed - rollPitchYaw.x;
            if(Mathf.Abs(diff) > 4f)
            {
                if(diff > 0f)
                {
                    rollPitchYaw.x += 4f;
                }
                else
                {
                    rollPitchYaw.x -= 4f;
                }
            }

            SpringDamp(ref spineVel.x, ref spineCurve.x, springSpineX, dampSpineX, spineGoal.x, deltaTime);
            SpringDamp(ref spineVel.y, ref spineCurve.y, springSpineY, dampSpineY, spineGoal.y, deltaTime);
            
            // Lerp with t = 15 × delta: at 0.02 s each parameter moves 30% of the way to the
            // spring value, and above 1/15 s Mathf.Lerp clamps t to 1 so it snaps.
            animator.SetFloat("FlyingRoll", Mathf.Lerp(prevRoll, rollPitchYaw.x, 15f * deltaTime));
            animator.SetFloat("FlyingPitch",Mathf.Lerp(prevPitch, rollPitchYaw.y, 15f * deltaTime));
            animator.SetFloat("FlyingYaw", Mathf.Lerp(prevYaw, rollPitchYaw.z, 15f * deltaTime));
            
            animator.SetFloat("FlyingSpineCurveX", Mathf.Lerp(prevSpineCurveX, spineCurve.x, 15f * deltaTime));
            animator.SetFloat("FlyingSpineCurveY", Mathf.Lerp(prevSpineCurveY, spineCurve.y, 15f * deltaTime));
        }
    }

    private void SpringDamp(ref float vel, ref float pos, float spring, float damp, float goal, float deltaTime)
    {
        // Velocity is updated first from the spring force minus damping over mass, then position
        // uses the new velocity; example: spring 100, damp 10, mass 10, pos 0, goal 1, vel 0,
        // delta 0.02 gives accel 10, vel 0.2, pos 0.004.
        var spring1 = -spring * (pos - goal);
        var damper = damp * vel;
        var accel = (spring1 - damper) / mass;
        vel += accel * deltaTime;
        pos += vel * deltaTime;
    }
}
