/*
 * Each physics step, sets a DynamicBone's force from three curve-shaped, noise-scaled oscillations
 * along a reference transform's axes, plus constant offsets. A timer loops over timeAnimation and
 * advances by the movement value. That value comes from movementCurve, applied to a speed estimate
 * plus the offset size when amplitudeBasedOnMovement is on, or to zero otherwise. DisableForce
 * clears the X and Z offsets and switches to movement-based amplitude.
 */
using System.Runtime.CompilerServices;
using Fenmetro;
using UnityEngine;

public class RunnerSunnyDynamicBoneModifier : MonoBehaviour
{
    [SerializeField] private float amplitudeX = 0.1f;
    [SerializeField] private float amplitudeY = 0.1f;
    [SerializeField] private float amplitudeZ = 0.1f;
    [SerializeField] private float perlinNoiseScale = 10.0f;

    public bool debug = false;

    [SerializeField] private Transform transformReference;
    [SerializeField] private Rigidbody rb;
    [SerializeField] private DynamicBone dynamicBone;

    [SerializeField] private float timeAnimation;

    [SerializeField] AnimationCurve forceXCurve;
    [SerializeField] AnimationCurve forceYCurve;
    [SerializeField] AnimationCurve forceZCurve;

    private float timer = 0.0f;

    private Vector3 lastPos;

    [SerializeField] public float offsetForceX;
    [SerializeField] public float offsetForceY;
    [SerializeField] public float offsetForceZ;

    [SerializeField] private bool amplitudeBasedOnMovement;
    [SerializeField] private AnimationCurve movementCurve;

    private void Start()
    {
        lastPos = transform.position;
    }

    private float movement;

    private Vector3 force;

    private void FixedUpdate()
    {
        movement = 0.0f;
        // Distance since lastPos times 60, as if there were 60 physics steps per second: a move of
        // 0.05 units gives 3.
        float movementRb = Vector3.Distance(transform.position, lastPos) * 60f;

        if (amplitudeBasedOnMovement)
        {
            // The rigidbody is only checked for presence; its velocity is never read.
            if (rb)
            {
                movement = movementRb;
            }

            // The Y offset counts only when positive: offsets of (0.01, -1, 0) add 0.01 × 400 = 4.
            movement += new Vector3(offsetForceX, Mathf.Max(0f, offsetForceY), offsetForceZ).magnitude * 400f;
        }

        movement = movementCurve.Evaluate(movement);

        // A timeAnimation below 0.01, or no reference, leaves the bone's previous force and
        // lastPos unchanged.
        if (timeAnimation >= 0.01f && transformReference)
        {
            timer += Time.fixedDeltaTime * movement;

            // Subtracting instead of resetting keeps the overshoot, so the loop phase stays
            // continuous.
            if (timer > timeAnimation)
            {
                timer -= timeAnimation;
            }

            float timeX = timer / timeAnimation;
            timeX = forceXCurve.Evaluate(timeX);
            // Each axis samples noise at its own fixed x so the axes do not move together; the
            // value is remapped from roughly 0..1 to roughly -1..1.
            float perlinNoiseX = ((Mathf.PerlinNoise(0.25f, Time.time * perlinNoiseScale) * 2.0f) - 1.0f);
            timeX = timeX * amplitudeX * movement * perlinNoiseX;


            float timeY = timer / timeAnimation;
            timeY = forceYCurve.Evaluate(timeY);
            float perlinNoiseY = ((Mathf.PerlinNoise(0.0f, Time.time * perlinNoiseScale) * 2.0f) - 1.0f);
            timeY = timeY * amplitudeY * movement * perlinNoiseY;
    
                
            float timeZ = timer / timeAnimation;
            timeZ = forceZCurve.Evaluate(timeZ);
            float perlinNoiseZ = ((Mathf.PerlinNoise(0.5f, Time.time * perlinNoiseScale) * 2.0f) - 1.0f);
            timeZ = timeZ * amplitudeZ * movement * perlinNoiseZ;

            

            force = Vector3.zero;
            // The oscillation follows the reference's local axes, while the offsets are added
            // along world axes.
            force += transformReference.right * timeX + new Vector3(offsetForceX, 0f, 0f);
            force += transformReference.up * timeY + new Vector3(0f, offsetForceY, 0f);
            force += transformReference.forward * timeZ + new Vector3(0f, 0f, offsetForceZ);

            dynamicBone.m_Force = force;

            lastPos = transform.position;
        }
    }

    public void DisableForce()
    {
        offsetForceX = 0;
        offsetForceZ = 0;
        amplitudeBasedOnMovement = true;
    }
}
