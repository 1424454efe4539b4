/*
 * Helpers that pick a random point and snap it to the nearest NavMesh position, returning false
 * and leaving randomPos at zero when no NavMesh lies within the sampling radius.
 */
using UnityEngine;
using UnityEngine.AI;
using Fenmetro;

public static class NavMeshUtils
{
    public static bool GetRandomPoint(Transform origin, float maxDistance, out Vector3 randomPos, bool localToWorld = false)
    {
        // The point lies within maxDistance of zero and is offset by origin only when localToWorld
        // is true; otherwise it is around the world origin.
        Vector3 rndPoint = UnityEngine.Random.insideUnitSphere * maxDistance;
        rndPoint = rndPoint.PlanarXZ();

        if (localToWorld)
        {
            rndPoint = origin.TransformPoint(rndPoint);
        }

        randomPos = Vector3.zero;
        NavMeshHit hit;
        if (NavMesh.SamplePosition(rndPoint, out hit, maxDistance, NavMesh.AllAreas))
        {
            randomPos = hit.position;
            return true;
        }
        return false;
    }

    public static bool GetRandomPoint(Transform origin, Vector3 minRange, Vector3 maxRange, out Vector3 randomPos)
    {
        Vector3 rndPoint = origin.position + new Vector3( UnityEngine.Random.Range(minRange.x, maxRange.x), UnityEngine.Random.Range(minRange.y, maxRange.y), UnityEngine.Random.Range(minRange.z, maxRange.z));

        randomPos = Vector3.zero;
        NavMeshHit hit;
        // Sampling reaches 5 units from the offset point, whatever the range.
        if (NavMesh.SamplePosition(rndPoint, out hit, 5.0f, NavMesh.AllAreas))
        {
            randomPos = hit.position;
            return true;
        }
        return false;
    }
}
