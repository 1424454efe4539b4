// Stand-in for Unity's UnityEngine.AI: the agent walks straight toward its destination at its speed each frame; the nav mesh covers every point.
namespace UnityEngine.AI
{
    public enum ObstacleAvoidanceType
    {
        NoObstacleAvoidance = 0,
        LowQualityObstacleAvoidance = 1,
        MedQualityObstacleAvoidance = 2,
        GoodQualityObstacleAvoidance = 3,
        HighQualityObstacleAvoidance = 4
    }

    public enum NavMeshPathStatus
    {
        PathComplete = 0,
        PathPartial = 1,
        PathInvalid = 2
    }

    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public bool hit { get; set; }
    }

    public sealed class NavMeshPath
    {
        public Vector3[] corners { get; internal set; } = new Vector3[0];
        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        /// <summary>
        /// Ignores maxDistance and areaMask; Unity's returns false when no nav mesh lies within
        /// maxDistance.
        /// </summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition, normal = Vector3.up, distance = 0f, hit = true };
            return true;
        }

        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            // Gives a straight two-point path; Unity's corners follow the nav mesh.
            path.corners = new[] { sourcePosition, targetPosition };
            path.status = NavMeshPathStatus.PathComplete;
            return true;
        }
    }

    public sealed class NavMeshAgent : Behaviour
    {
        Vector3 _position;
        Vector3 _destination;
        bool _hasPath;

        public NavMeshAgent()
        {
            StandIn.Simulation.Ensure();
        }

        [field: SerializeField] public float speed { get; set; } = 3.5f;
        [field: SerializeField] public float angularSpeed { get; set; } = 120f;
        [field: SerializeField] public float stoppingDistance { get; set; }
        [field: SerializeField] public float radius { get; set; } = 0.5f;
        [field: SerializeField] public ObstacleAvoidanceType obstacleAvoidanceType { get; set; } = ObstacleAvoidanceType.HighQualityObstacleAvoidance;
        public bool updatePosition { get; set; } = true;
        public bool updateRotation { get; set; } = true;
        public bool isStopped { get; set; }
        public Vector3 velocity { get; set; }

        Vector3 current => updatePosition ? transform.position : _position;

        public Vector3 destination
        {
            get => _hasPath ? _destination : current;
            set => SetDestination(value);
        }

        public float remainingDistance => _hasPath ? Vector3.Distance(current, _destination) : 0f;

        public bool SetDestination(Vector3 target)
        {
            _destination = target;
            _hasPath = true;
            return true;
        }

        public bool Warp(Vector3 newPosition)
        {
            _position = newPosition;
            transform.position = newPosition;
            _hasPath = false;
            velocity = Vector3.zero;
            return true;
        }

        public void Move(Vector3 offset)
        {
            _position = current + offset;
            if (updatePosition)
            {
                transform.position = _position;
            }
        }

        internal void Step(float dt)
        {
            _position = current;
            if (!_hasPath || isStopped || dt <= 0f)
            {
                velocity = Vector3.zero;
                return;
            }
            Vector3 toTarget = _destination - _position;
            float remaining = toTarget.magnitude;
            if (remaining <= stoppingDistance || remaining <= 0f)
            {
                velocity = Vector3.zero;
                return;
            }
            // Moves at full speed at once along a straight line; Unity's agent follows path
            // corners, ramps its speed by its acceleration and applies radius and
            // obstacleAvoidanceType, which this stub ignores.
            Vector3 direction = toTarget / remaining;
            float step = Mathf.Min(speed * dt, remaining);
            _position += direction * step;
            velocity = direction * (step / dt);
            if (updatePosition)
            {
                transform.position = _position;
            }
            Vector3 flat = new Vector3(direction.x, 0f, direction.z);
            if (updateRotation && flat.sqrMagnitude > 0f)
            {
                Quaternion target = Quaternion.LookRotation(flat);
                float angle = Quaternion.Angle(transform.rotation, target);
                float maxAngle = angularSpeed * dt;
                transform.rotation = angle <= maxAngle ? target : Quaternion.Lerp(transform.rotation, target, maxAngle / angle);
            }
        }
    }
}
