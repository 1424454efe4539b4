/*
 * Drops a blob shadow onto the first collider below originTransform within shadowMaxDistance. This
 * happens once at Start and again each time Reposition is called.
 */
using UnityEngine;

public class SphericBlobShadow : MonoBehaviour
{
    public Transform originTransform;
    public float shadowMaxDistance = 15;

    void Start()
    {
        Reposition();
    }
    public void Reposition()
    {
        // The bool cast uses Unity's object check, so a destroyed origin counts as missing.
        if ((bool)originTransform)
        {
            Vector3 startPositionOffsetted = originTransform.position;
            Vector3 downOffset = Vector3.down;
            // The shadow moves only when the hit lies more than 0.01 away. If nothing is hit
            // within range, it stays where it was.
            if (Physics.Raycast(startPositionOffsetted, downOffset, out RaycastHit hit, shadowMaxDistance) &&
                0.01f < Vector3.Distance(transform.position, hit.point))
            {
                transform.position = hit.point;
            }
        }
    }
}
