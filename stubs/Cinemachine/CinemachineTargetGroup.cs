// Stand-in for Cinemachine's CinemachineTargetGroup: each LateUpdate its transform moves to the weighted average of its members' positions.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineTargetGroup : MonoBehaviour
    {
        [System.Serializable]
        public struct Target
        {
            public Transform target;
            public float weight;
            public float radius;
        }

        public Target[] m_Targets = new Target[0];

        void LateUpdate()
        {
            Vector3 sum = Vector3.zero;
            float totalWeight = 0f;
            foreach (Target member in m_Targets)
            {
                if (member.target != null && member.weight > 0f)
                {
                    sum += member.target.position * member.weight;
                    totalWeight += member.weight;
                }
            }
            if (totalWeight > 0f)
            {
                // This stub always uses the weighted average; the real group defaults to its
                // members' bounding-box centre, radius included.
                transform.position = sum / totalWeight;
            }
        }
    }
}
