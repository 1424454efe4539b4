// Stand-in for Unity's renderers, materials, meshes, textures, sprites, lights, LOD groups and Gizmos: they keep what the game sets; nothing is drawn.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off = 0,
        On = 1,
        TwoSided = 2,
        ShadowsOnly = 3
    }
}

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, int> _ids = new Dictionary<string, int>();

        /// <summary>
        /// Ids count up from 1 in the order names are first passed in, so their values differ from
        /// the ids Unity gives.
        /// </summary>
        public static int PropertyToID(string name)
        {
            if (!_ids.TryGetValue(name, out int id))
            {
                id = _ids.Count + 1;
                _ids[name] = id;
            }
            return id;
        }
    }

    public class Texture : Object
    {
    }

    public class Sprite : Object
    {
    }

    public class Mesh : Object
    {
        public int blendShapeCount { get; set; }
    }

    public class Material : Object
    {
        readonly Dictionary<int, object> _properties = new Dictionary<int, object>();

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (KeyValuePair<int, object> pair in source._properties)
            {
                _properties[pair.Key] = pair.Value;
            }
        }

        public Shader shader { get; set; }

        public bool HasProperty(string name) => HasProperty(Shader.PropertyToID(name));

        /// <summary>
        /// True only for properties set on this material; Unity's HasProperty asks whether the
        /// shader declares the property.
        /// </summary>
        public bool HasProperty(int nameID) => _properties.ContainsKey(nameID);

        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);

        public void SetColor(int nameID, Color value) => _properties[nameID] = value;

        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));

        /// <summary>
        /// An unset property gives an all-zero color here, rather than the shader's default value
        /// as in Unity.
        /// </summary>
        public Color GetColor(int nameID) => _properties.TryGetValue(nameID, out object v) && v is Color c ? c : default;

        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);

        public void SetFloat(int nameID, float value) => _properties[nameID] = value;

        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));

        public float GetFloat(int nameID) => _properties.TryGetValue(nameID, out object v) && v is float f ? f : 0f;

        public void SetTexture(string name, Texture value) => SetTexture(Shader.PropertyToID(name), value);

        public void SetTexture(int nameID, Texture value) => _properties[nameID] = value;
    }

    public sealed class MaterialPropertyBlock
    {
        internal readonly Dictionary<int, object> values = new Dictionary<int, object>();

        public void SetColor(string name, Color value) => values[Shader.PropertyToID(name)] = value;

        public Color GetColor(string name) => values.TryGetValue(Shader.PropertyToID(name), out object v) && v is Color c ? c : default;
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];
        [SerializeField] ShadowCastingMode m_CastShadows = ShadowCastingMode.On;
        [SerializeField] Bounds m_LocalBounds;
        readonly HashSet<Material> _instances = new HashSet<Material>();
        readonly MaterialPropertyBlock _block = new MaterialPropertyBlock();

        public bool enabled
        {
            get => m_Enabled;
            set => m_Enabled = value;
        }

        /// <summary>
        /// Stays false unless set, since no camera draws here; in Unity it is read-only and updated
        /// by rendering.
        /// </summary>
        public bool isVisible { get; set; }

        public ShadowCastingMode shadowCastingMode
        {
            get => m_CastShadows;
            set => m_CastShadows = value;
        }

        public Bounds bounds
        {
            get
            {
                Vector3 e = m_LocalBounds.extents;
                Vector3 ax = transform.TransformVector(new Vector3(e.x, 0f, 0f));
                Vector3 ay = transform.TransformVector(new Vector3(0f, e.y, 0f));
                Vector3 az = transform.TransformVector(new Vector3(0f, 0f, e.z));
                var extents = new Vector3(
                    Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x),
                    Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y),
                    Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
                return new Bounds(transform.TransformPoint(m_LocalBounds.center), extents * 2f);
            }
        }

        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set
            {
                if (m_Materials.Length == 0)
                {
                    m_Materials = new Material[1];
                }
                m_Materials[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get => (Material[])m_Materials.Clone();
            set => m_Materials = value != null ? (Material[])value.Clone() : new Material[0];
        }

        public Material material
        {
            get => m_Materials.Length > 0 ? Instance(0) : null;
            set => sharedMaterial = value;
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_Materials.Length; i++)
                {
                    Instance(i);
                }
                return sharedMaterials;
            }
            set => sharedMaterials = value;
        }

        Material Instance(int index)
        {
            Material shared = m_Materials[index];
            if (shared != null && !_instances.Contains(shared))
            {
                var copy = new Material(shared) { name = shared.name + " (Instance)" };
                _instances.Add(copy);
                m_Materials[index] = copy;
            }
            return m_Materials[index];
        }

        /// <summary>
        /// Passing null throws here when its values are read; Unity accepts null to clear the
        /// block.
        /// </summary>
        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            _block.values.Clear();
            foreach (KeyValuePair<int, object> pair in properties.values)
            {
                _block.values[pair.Key] = pair.Value;
            }
        }

        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            dest.values.Clear();
            foreach (KeyValuePair<int, object> pair in _block.values)
            {
                dest.values[pair.Key] = pair.Value;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        [SerializeField] Mesh m_Mesh;
        [SerializeField] List<float> m_BlendShapeWeights = new List<float>();

        public Mesh sharedMesh
        {
            get => m_Mesh;
            set => m_Mesh = value;
        }

        [field: SerializeField] public Transform rootBone { get; set; }
        [field: SerializeField] public Transform[] bones { get; set; } = new Transform[0];

        public void SetBlendShapeWeight(int index, float value)
        {
            while (m_BlendShapeWeights.Count <= index)
            {
                m_BlendShapeWeights.Add(0f);
            }
            m_BlendShapeWeights[index] = value;
        }

        public float GetBlendShapeWeight(int index)
        {
            return index < m_BlendShapeWeights.Count ? m_BlendShapeWeights[index] : 0f;
        }
    }

    public class SpriteRenderer : Renderer
    {
        [field: SerializeField] public Sprite sprite { get; set; }
        [field: SerializeField] public Color color { get; set; } = Color.white;
    }

    public class TrailRenderer : Renderer
    {
        readonly List<Vector3> _positions = new List<Vector3>();

        /// <summary>
        /// No positions are ever added, so this is always zero, whereas Unity records points as the
        /// renderer moves.
        /// </summary>
        public int positionCount => _positions.Count;

        public void Clear()
        {
            _positions.Clear();
        }
    }

    public class Light : Behaviour
    {
        [field: SerializeField] public float intensity { get; set; } = 1f;
    }

    public struct LOD
    {
        public float screenRelativeTransitionHeight;
        public Renderer[] renderers;

        public LOD(float screenRelativeTransitionHeight, Renderer[] renderers)
        {
            this.screenRelativeTransitionHeight = screenRelativeTransitionHeight;
            this.renderers = renderers;
        }
    }

    public class LODGroup : Component
    {
        [SerializeField] LOD[] m_LODs = new LOD[0];

        public Vector3 localReferencePoint { get; set; }
        public float size { get; set; } = 1f;

        public LOD[] GetLODs()
        {
            return (LOD[])m_LODs.Clone();
        }

        public void SetLODs(LOD[] lods)
        {
            m_LODs = (LOD[])lods.Clone();
        }

        public void RecalculateBounds()
        {
            bool any = false;
            Vector3 min = Vector3.zero, max = Vector3.zero;
            foreach (LOD lod in m_LODs)
            {
                foreach (Renderer r in lod.renderers ?? new Renderer[0])
                {
                    if (r == null)
                    {
                        continue;
                    }
                    Bounds b = r.bounds;
                    Vector3 lo = b.center - b.extents, hi = b.center + b.extents;
                    min = any ? new Vector3(Mathf.Min(min.x, lo.x), Mathf.Min(min.y, lo.y), Mathf.Min(min.z, lo.z)) : lo;
                    max = any ? new Vector3(Mathf.Max(max.x, hi.x), Mathf.Max(max.y, hi.y), Mathf.Max(max.z, hi.z)) : hi;
                    any = true;
                }
            }
            if (any)
            {
                localReferencePoint = transform.InverseTransformPoint((min + max) * 0.5f);
                Vector3 extent = max - min;
                size = Mathf.Max(extent.x, Mathf.Max(extent.y, extent.z));
            }
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawSphere(Vector3 center, float radius)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }
}
