// Stand-in for Unity's Collider, BoxCollider, SphereCollider and CapsuleCollider: shapes on the transform, their world bounds and closest points.
namespace UnityEngine
{
    public class Collider : Component
    {
        [field: SerializeField] public bool enabled { get; set; } = true;
        [field: SerializeField] public bool isTrigger { get; set; }

        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        public Bounds bounds => enabled && gameObject.activeInHierarchy ? WorldBounds() : new Bounds(Vector3.zero, Vector3.zero);

        public Vector3 ClosestPoint(Vector3 position)
        {
            return Closest(position);
        }

        internal virtual Bounds WorldBounds()
        {
            return new Bounds(transform.position, Vector3.zero);
        }

        internal virtual Vector3 Closest(Vector3 position)
        {
            return transform.position;
        }

        internal float MaxScale()
        {
            Vector3 s = transform.lossyScale;
            return Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
        }

        internal static Vector3 ClosestOnSphere(Vector3 position, Vector3 center, float radius)
        {
            Vector3 offset = position - center;
            return offset.magnitude <= radius ? position : center + offset.normalized * radius;
        }
    }

    public class BoxCollider : Collider
    {
        [field: SerializeField] public Vector3 center { get; set; }
        [field: SerializeField] public Vector3 size { get; set; } = Vector3.one;

        internal override Bounds WorldBounds()
        {
            Vector3 half = size * 0.5f;
            Vector3 min = Vector3.one * float.PositiveInfinity;
            Vector3 max = Vector3.one * float.NegativeInfinity;
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = transform.TransformPoint(center + new Vector3((i & 1) == 0 ? -half.x : half.x, (i & 2) == 0 ? -half.y : half.y, (i & 4) == 0 ? -half.z : half.z));
                min = new Vector3(Mathf.Min(min.x, corner.x), Mathf.Min(min.y, corner.y), Mathf.Min(min.z, corner.z));
                max = new Vector3(Mathf.Max(max.x, corner.x), Mathf.Max(max.y, corner.y), Mathf.Max(max.z, corner.z));
            }
            return new Bounds((min + max) * 0.5f, max - min);
        }

        internal override Vector3 Closest(Vector3 position)
        {
            Vector3 local = transform.InverseTransformPoint(position) - center;
            Vector3 half = size * 0.5f;
            local = new Vector3(Mathf.Clamp(local.x, -half.x, half.x), Mathf.Clamp(local.y, -half.y, half.y), Mathf.Clamp(local.z, -half.z, half.z));
            return transform.TransformPoint(local + center);
        }
    }

    public class SphereCollider : Collider
    {
        [field: SerializeField] public Vector3 center { get; set; }
        [field: SerializeField] public float radius { get; set; } = 0.5f;

        internal override Bounds WorldBounds()
        {
            return new Bounds(transform.TransformPoint(center), Vector3.one * (2f * radius * MaxScale()));
        }

        internal override Vector3 Closest(Vector3 position)
        {
            return ClosestOnSphere(position, transform.TransformPoint(center), radius * MaxScale());
        }
    }

    public class CapsuleCollider : Collider
    {
        [field: SerializeField] public Vector3 center { get; set; }
        [field: SerializeField] public float radius { get; set; } = 0.5f;
        [field: SerializeField] public float height { get; set; } = 2f;
        [field: SerializeField] public int direction { get; set; } = 1;

        /// <summary>
        /// The segment's half-length is the local height/2 minus radius, then scaled by
        /// TransformPoint, and the radius uses the largest of all three scale axes. Unity scales
        /// radius by the larger of the two axes across the capsule and height by the axis scale
        /// before subtracting, so non-uniform scale gives a different shape here.
        /// </summary>
        void Ends(out Vector3 a, out Vector3 b)
        {
            Vector3 axis = direction == 0 ? Vector3.right : direction == 2 ? Vector3.forward : Vector3.up;
            Vector3 half = axis * Mathf.Max(height * 0.5f - radius, 0f);
            a = transform.TransformPoint(center - half);
            b = transform.TransformPoint(center + half);
        }

        internal override Bounds WorldBounds()
        {
            Ends(out Vector3 a, out Vector3 b);
            float r = radius * MaxScale();
            Vector3 min = new Vector3(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Min(a.z, b.z)) - Vector3.one * r;
            Vector3 max = new Vector3(Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y), Mathf.Max(a.z, b.z)) + Vector3.one * r;
            return new Bounds((min + max) * 0.5f, max - min);
        }

        internal override Vector3 Closest(Vector3 position)
        {
            Ends(out Vector3 a, out Vector3 b);
            Vector3 ab = b - a;
            float t = ab.sqrMagnitude > 0f ? Mathf.Clamp01(Vector3.Dot(position - a, ab) / ab.sqrMagnitude) : 0f;
            return ClosestOnSphere(position, a + ab * t, radius * MaxScale());
        }
    }
}
