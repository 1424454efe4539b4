// Stand-in for BansheeGz BGCcMath: positions, tangents and closest points by distance along the curve beside it (straight sections, sampled Bezier where points have controls).
using System.Collections.Generic;
using BansheeGz.BGSpline.Curve;
using UnityEngine;

namespace BansheeGz.BGSpline.Components
{
    /// <summary>
    /// Rebuilds the curve as world-space points on every call: straight segments between points
    /// without controls, thirty cubic Bezier samples per section otherwise, and one extra section
    /// when the curve is closed. Length, position and tangent by distance all walk this polyline.
    /// The closest-point query projects onto each segment and keeps the nearest, along with its
    /// distance along the curve.
    /// </summary>
    [RequireComponent(typeof(BGCurve))]
    public class BGCcMath : MonoBehaviour
    {
        const int SectionParts = 30;

        public BGCurve Curve => GetComponent<BGCurve>();

        /// <summary>
        /// The length is recomputed from the full polyline on each call, with nothing cached.
        /// </summary>
        public float GetDistance()
        {
            List<Vector3> line = Polyline();
            float length = 0f;
            for (int i = 1; i < line.Count; i++)
            {
                length += Vector3.Distance(line[i - 1], line[i]);
            }
            return length;
        }

        public Vector3 CalcPositionByDistanceRatio(float distanceRatio)
        {
            return CalcPositionByDistance(Mathf.Clamp01(distanceRatio) * GetDistance());
        }

        public Vector3 CalcTangentByDistanceRatio(float distanceRatio)
        {
            return CalcTangentByDistance(Mathf.Clamp01(distanceRatio) * GetDistance());
        }

        public Vector3 CalcPositionByDistance(float distance)
        {
            Locate(distance, out Vector3 position, out _);
            return position;
        }

        public Vector3 CalcTangentByDistance(float distance)
        {
            Locate(distance, out _, out Vector3 tangent);
            return tangent;
        }

        /// <summary>
        /// Both optimization flags are ignored in this stub; every segment is always tested.
        /// </summary>
        public Vector3 CalcPositionByClosestPoint(Vector3 point, bool skipSectionsOptimization = false, bool skipPointsOptimization = false)
        {
            return CalcPositionByClosestPoint(point, out _);
        }

        public Vector3 CalcPositionByClosestPoint(Vector3 point, out float distance)
        {
            List<Vector3> line = Polyline();
            distance = 0f;
            if (line.Count == 0)
            {
                return Vector3.zero;
            }
            Vector3 closest = line[0];
            float best = float.MaxValue;
            float along = 0f;
            for (int i = 1; i < line.Count; i++)
            {
                Vector3 from = line[i - 1];
                Vector3 segment = line[i] - from;
                float length = segment.magnitude;
                float t = length > 0f ? Mathf.Clamp(Vector3.Dot(point - from, segment) / (length * length), 0f, 1f) : 0f;
                Vector3 candidate = from + segment * t;
                float sqr = (point - candidate).sqrMagnitude;
                if (sqr < best)
                {
                    best = sqr;
                    closest = candidate;
                    distance = along + length * t;
                }
                along += length;
            }
            return closest;
        }

        void Locate(float distance, out Vector3 position, out Vector3 tangent)
        {
            List<Vector3> line = Polyline();
            position = line.Count > 0 ? line[0] : Vector3.zero;
            tangent = Vector3.zero;
            float remaining = Mathf.Max(0f, distance);
            for (int i = 1; i < line.Count; i++)
            {
                Vector3 segment = line[i] - line[i - 1];
                float length = segment.magnitude;
                if (length <= 0f)
                {
                    continue;
                }
                tangent = segment / length;
                position = line[i];
                if (remaining <= length)
                {
                    position = line[i - 1] + tangent * remaining;
                    return;
                }
                remaining -= length;
            }
        }

        List<Vector3> Polyline()
        {
            var line = new List<Vector3>();
            BGCurve curve = Curve;
            if (curve == null || curve.PointsCount == 0)
            {
                return line;
            }
            BGCurvePoint[] points = curve.Points;
            Transform t = curve.transform;
            line.Add(points[0].PositionWorld);
            int sections = curve.Closed && points.Length > 1 ? points.Length : points.Length - 1;
            for (int i = 0; i < sections; i++)
            {
                BGCurvePoint from = points[i];
                BGCurvePoint to = points[(i + 1) % points.Length];
                if (from.ControlType == BGCurvePoint.ControlTypeEnum.Absent && to.ControlType == BGCurvePoint.ControlTypeEnum.Absent)
                {
                    line.Add(to.PositionWorld);
                    continue;
                }
                Vector3 p0 = from.PositionLocal;
                Vector3 p1 = from.ControlType == BGCurvePoint.ControlTypeEnum.Absent ? p0 : p0 + from.ControlSecondLocal;
                Vector3 p3 = to.PositionLocal;
                Vector3 p2 = to.ControlType == BGCurvePoint.ControlTypeEnum.Absent ? p3 : p3 + to.ControlFirstLocal;
                for (int part = 1; part <= SectionParts; part++)
                {
                    float s = part / (float)SectionParts;
                    float r = 1f - s;
                    line.Add(t.TransformPoint(r * r * r * p0 + 3f * r * r * s * p1 + 3f * r * s * s * p2 + s * s * s * p3));
                }
            }
            return line;
        }
    }
}
