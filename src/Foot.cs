/*
 * Casts a ray straight down from the caster, up to rayLength, against the "Uncharacter" layer. It
 * keeps the hit and marks the foot grounded only if the slope is within the body controller's
 * maxSlope.
 */
using UnityEngine;

public class Foot : MonoBehaviour
{
    public Feet feet;
    public Transform caster;
    public float rayLength = 1f;
    public RaycastHit hit;
    public bool grounded;

    public void CastNormal()
    {
        // Cleared first so a missed ray does not leave last step's grounded flag set.
        grounded = false;

        float angle = Vector3.Angle(transform.up, Vector3.up);

        Vector3 origin = caster.transform.position;

        if (Physics.Raycast(origin, Vector3.down, out hit, rayLength, LayerMask.GetMask("Uncharacter")))
        {
            Debug.DrawLine(origin, origin - Vector3.up * hit.distance, Color.yellow);

            float groundAngle = Vector3.Angle(Vector3.up, hit.normal);
            // Reads maxSlope through feet.bodyController, so both references must be assigned
            // before this runs.
            grounded = groundAngle <= feet.bodyController.maxSlope;
        }
    }
}
