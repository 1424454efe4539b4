/*
 * Serializable pairing of a target transform with a priority, with value equality so the guide's
 * List lookups can find and remove matching points.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public struct DestinationPoint
{
    public Transform transform;
    public int priority;

    public DestinationPoint(Transform transform, int priority = 0)
    {
        this.transform = transform;
        this.priority = priority;
    }

    /// <summary>
    /// Equal only when both transform and priority match, so one transform at two priorities counts
    /// as two entries.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (obj is DestinationPoint)
        {
            var point = (DestinationPoint)obj;
            return EqualityComparer<Transform>.Default.Equals(transform, point.transform) &&
                   priority == point.priority;
        }
        return false;
    }

    public override int GetHashCode()
    {
        var hashCode = -1702860452;
        hashCode = hashCode * -1521134295 + EqualityComparer<Transform>.Default.GetHashCode(transform);
        hashCode = hashCode * -1521134295 + priority.GetHashCode();
        return hashCode;
    }
}
