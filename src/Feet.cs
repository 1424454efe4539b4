/*
 * Combines the ground probes of several Foot components. CastNormals refreshes every foot, and
 * BodyController calls it each physics step before reading foot state. grounded reports whether
 * any foot touches walkable ground, and the normal helpers average or pick the normals of grounded
 * feet.
 */
using UnityEngine;

public class Feet : MonoBehaviour
{
    public BodyController bodyController;
    public Foot[] feet;

    public bool grounded()
    {
        // An empty feet array returns false.
        bool grd = false;

        foreach (var foot in feet)
        {
            grd = grd || foot.grounded;
        }

        return grd;
    }

    public void CastNormals()
    {
        foreach (var foot in feet)
        {
            foot.CastNormal();
        }
    }

    public Vector3 getFrontNormal()
    {
        float n = 0;
        Vector3 sum = Vector3.zero;

        Foot foot = feet[0];

        if (foot.grounded)
        {
            Vector3 normal = foot.hit.normal.normalized;
            // n starts at 0, so this divides by 1 and returns the first foot's normal, or zero
            // when that foot is not grounded.
            sum = (sum + normal) / ++n;
        }

        return sum;
    }

    public Vector3 avgNormal()
    {
        float n = 0;
        Vector3 sum = Vector3.zero;

        for (int i = 0; i < feet.Length; ++i)
        {
            Foot foot = feet[i];

            if (foot.grounded)
            {
                Vector3 normal = foot.hit.normal.normalized;
                sum += normal;
                ++n;
            }
        }

        // Returns zero when no foot is grounded. The average is not renormalised: (0,1,0) and
        // (0.6,0.8,0) give (0.3,0.9,0).
        return n > 0 ? sum / n : sum;
    }
}
