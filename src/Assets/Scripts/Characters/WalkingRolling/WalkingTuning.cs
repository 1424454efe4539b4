/*
 * Designer-set walking values stored as an asset. They cover speed limits and acceleration rates,
 * angular speed and its shaping curves, the brake lock cooldown and speed threshold, the braking
 * angle and minimum speed, and how the animator's turn rate and forward speed multiplier are
 * smoothed and scaled.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "WalkingConfiguration", menuName = "ScriptableObjects/WalkingConfiguration", order = 20)]
public class WalkingConfiguration : ScriptableObject
{
    [Header("Linear velocity")]
    public float maxSpeed;
    public float walkSpeed;
    public float minSpeed;
    public float acceleration;
    public float deceleration;
    public float walkingDeceleration;
    public float maxDeceleration;
    public float minSpeedToIdling;

    [Header("Angular velocity")]
    public float maxAngularSpeed;
    public AnimationCurve angularVelocityCurve;
    public AnimationCurve linearToAngularVelocity;
    public AnimationCurve inputDirectionCurve;
    
    public float DK = 1;

    public float brakeLockCooldown = 0.3f;

    public float brakeSpeedThreshold = 3f;

    [Header("Braking Parameters")]
    [Tooltip("This is the minimum speed the character has to have when the angle betwen character's forward and the stick direction is greater than 'angleToBrake' in order to brake and skid, otherwise the character will try to look at the stick direction without skiding")]
    public float minSpeedToBrake = 1;
    [Tooltip("Minimum angle to either brake or rotate towards the stick direction")]
    public float angleToBrake = 120;

    [Header("Animator Parameters")]
    public float animatorTurnRateLerp = 4;
    /// <summary>
    /// The defaults 8.16 and 4.08 equal twice and once the 4.08 constant that MovementDirector uses
    /// for its animator speed multiplier.
    /// </summary>
    public float frdSpdMultiModifier = 8.16f;
    public float frdSpdMultiOffset = 4.08f;
    public float frdSpdMultiMin = 1;
}
