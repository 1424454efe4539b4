/*
 * Serialized settings for spawning an effect prefab: lifetime, random and fixed offsets, scale,
 * random rotation ranges and rotation offset. Its flags choose which position and rotation axes of
 * a target are tracked and whether the effect hides along with it.
 */
using UnityEngine;

namespace Fenmetro
{
    public class Effect : MonoBehaviour
    {
        public GameObject effectPrefab;
        public float _timeToKill = -1f;
        public Vector3 minRandomizeOffset;
        public Vector3 maxRandomizeOffset;
        public Vector3 launchOffset;
        public bool localScale;
        public Vector3 scale = Vector3.one;
        public bool lookAtObject;
        public Vector3 lookAtOffset;
        public Vector3 minRandomRotation;
        public Vector3 maxRandomRotation;
        public Vector3 rotationOffset;
        public bool tracksPosition;
        public bool tracksRotationX;
        public bool tracksRotationY;
        public bool tracksRotationZ;
        public bool worldRotationTrackingY;
        public bool hideWithTrackedObject;
    }
}
