/*
 * An asset with braking values: acceleration, minimum speed, maximum angular speed, and the angle
 * limits for walking and steering.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "BrakingConfiguration", menuName = "ScriptableObjects/BrakingConfiguration", order = 21)]
public class BrakingConfiguration : ScriptableObject
{
    public float acceleration = 25;
    public float minSpeed = 0.5f;
    public float maxAngularSpeed = 25;
    public float minAngleToWalk = 60;
    public float angleToSteer = 130;
}
