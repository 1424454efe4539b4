// Stand-in for BansheeGz BGCurve: a curve component holding its points (local positions, optional Bezier controls) and whether it is closed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BansheeGz.BGSpline.Curve
{
    /// <summary>
    /// Points store their position and controls relative to the curve's transform, converting world
    /// inputs when constructed. The curve keeps a plain list, and Points returns a fresh copy of
    /// it.
    /// </summary>
    [Serializable]
    public class BGCurvePoint
    {
        public enum ControlTypeEnum
        {
            Absent,
            BezierSymmetrical,
            BezierIndependant
        }

        [SerializeField] BGCurve curve;
        [SerializeField] Vector3 positionLocal;
        [SerializeField] ControlTypeEnum controlType;
        [SerializeField] Vector3 controlFirstLocal;
        [SerializeField] Vector3 controlSecondLocal;

        BGCurvePoint()
        {
        }

        public BGCurvePoint(BGCurve curve, Vector3 position, bool useWorldCoordinates = false)
            : this(curve, position, ControlTypeEnum.Absent, Vector3.zero, Vector3.zero, useWorldCoordinates)
        {
        }

        public BGCurvePoint(BGCurve curve, Vector3 position, ControlTypeEnum controlType, Vector3 control1, Vector3 control2, bool useWorldCoordinates = false)
        {
            this.curve = curve;
            this.controlType = controlType;
            if (useWorldCoordinates)
            {
                positionLocal = curve.transform.InverseTransformPoint(position);
                controlFirstLocal = curve.transform.InverseTransformVector(control1);
                controlSecondLocal = curve.transform.InverseTransformVector(control2);
            }
            else
            {
                positionLocal = position;
                controlFirstLocal = control1;
                controlSecondLocal = control2;
            }
        }

        public ControlTypeEnum ControlType => controlType;

        public Vector3 PositionLocal
        {
            get => positionLocal;
            set => positionLocal = value;
        }

        public Vector3 PositionWorld
        {
            get => curve.transform.TransformPoint(positionLocal);
            set => positionLocal = curve.transform.InverseTransformPoint(value);
        }

        public Vector3 ControlFirstLocal => controlFirstLocal;

        public Vector3 ControlSecondLocal => controlSecondLocal;
    }

    public class BGCurve : MonoBehaviour
    {
        [SerializeField] List<BGCurvePoint> points = new List<BGCurvePoint>();
        [SerializeField] bool closed;

        public bool Closed
        {
            get => closed;
            set => closed = value;
        }

        public BGCurvePoint[] Points => points.ToArray();

        public int PointsCount => points.Count;

        public BGCurvePoint AddPoint(BGCurvePoint point)
        {
            points.Add(point);
            return point;
        }
    }
}
