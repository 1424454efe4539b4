/*
 * Serializable snapshot of a transform's position, rotation and scale.
 */
using UnityEngine;

namespace Fenmetro
{
    [System.Serializable]
    public class TransformSavedData
    {
        public Vector3 pos;
        public Quaternion rot;
        public Vector3 scale;
    }
}
