// Stand-in for Unity's UnityEngine.Object: names, null-on-destroy, Instantiate, Destroy and the object queries.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
        HideInInspector = 2,
        DontSaveInEditor = 4,
        NotEditable = 8,
        DontSaveInBuild = 16,
        DontUnloadUnusedAsset = 32,
        DontSave = 52,
        HideAndDontSave = 61
    }

    public class Object
    {
        static int _nextId = 1;
        readonly int _id = _nextId++;
        string _name;

        internal bool destroyed;

        public virtual string name
        {
            get => _name ?? GetType().Name;
            set => _name = value;
        }

        public HideFlags hideFlags { get; set; }

        /// <summary>
        /// IDs here count up from 1 in creation order, whereas Unity gives negative instance IDs to
        /// objects created at runtime.
        /// </summary>
        public int GetInstanceID()
        {
            return _id;
        }

        public override int GetHashCode()
        {
            return _id;
        }

        public override bool Equals(object other)
        {
            if (other is Object o)
            {
                return this == o;
            }
            return other == null && destroyed;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !ReferenceEquals(o, null) && !o.destroyed;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Clone(original, null, false);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Instantiate(original, parent, false);
        }

        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
        {
            return (T)Cloner.Clone(original, parent, instantiateInWorldSpace);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Instantiate(original, position, rotation, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            T clone = (T)Cloner.Clone(original, parent, true, true, position, rotation);
            return clone;
        }

        public static Object Instantiate(Object original)
        {
            return Cloner.Clone(original, null, false);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return Cloner.Clone(original, parent, false);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Cloner.Clone(original, null, true, true, position, rotation);
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (obj)
            {
                StandIn.Engine.QueueDestroy(obj, t);
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj)
            {
                StandIn.Engine.DestroyNow(obj);
            }
        }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            // The allowDestroyingAssets argument is ignored, so assets are destroyed here either
            // way. Unity refuses to destroy an asset unless this argument is true.
            DestroyImmediate(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                // A child object here carries its whole root hierarchy into the persistent scene.
                // Unity only accepts root objects, or components on them, and warns for any other
                // object.
                go.transform.root.gameObject.SetSceneRecursively(SceneManagement.SceneManager.dontDestroyOnLoadScene);
            }
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static T FindObjectOfType<T>(bool includeInactive) where T : Object
        {
            return FindObjectsOfType<T>(includeInactive).FirstOrDefault();
        }

        public static Object FindObjectOfType(Type type)
        {
            return FindObjectsOfType(type).FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>(false);
        }

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            return StandIn.Engine.AllObjects(typeof(T), includeInactive).Cast<T>().ToArray();
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            return StandIn.Engine.AllObjects(type, false).ToArray();
        }
    }

    static class Cloner
    {
        public static Object Clone(Object original, Transform parent, bool worldSpace, bool place = false, Vector3 position = default, Quaternion rotation = default)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                var map = new Dictionary<object, object> { [so] = copy };
                CopyFields(so, copy, map);
                copy.name = so.name + "(Clone)";
                return copy;
            }
            if (!(original is GameObject) && !(original is Component))
            {
                // Any other Object, such as a material or mesh, comes back as the same instance
                // here, whereas Unity's Instantiate returns a new copy of it.
                return original;
            }
            GameObject srcGo = original as GameObject ?? ((Component)original).gameObject;
            var objectMap = new Dictionary<object, object>();
            GameObject clone = CloneHierarchy(srcGo, objectMap);
            clone.name = srcGo.name + "(Clone)";
            foreach (var pair in objectMap.ToList())
            {
                if (pair.Key is Component src && !(src is Transform))
                {
                    CopyFields(src, pair.Value, objectMap);
                }
            }
            Transform t = clone.transform;
            Transform srcT = srcGo.transform;
            if (place)
            {
                t.SetParent(parent, false);
                t.position = position;
                t.rotation = rotation;
            }
            else if (parent != null)
            {
                t.SetParent(parent, false);
                if (worldSpace)
                {
                    t.position = srcT.position;
                    t.rotation = srcT.rotation;
                }
            }
            clone.SetSceneRecursively(parent != null ? parent.gameObject.scene : SceneManagement.SceneManager.GetActiveScene());
            StandIn.Engine.Activate(clone);
            return original is GameObject ? (Object)clone : (Object)objectMap[original];
        }

        static GameObject CloneHierarchy(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name, false);
            go.tag = src.tag;
            go.layer = src.layer;
            go.SetActiveSilently(src.activeSelf);
            map[src] = go;
            Transform srcT = src.transform;
            if (srcT.GetType() != typeof(Transform))
            {
                go.ReplaceTransform((Transform)Activator.CreateInstance(srcT.GetType(), true));
                CopyFields(srcT, go.transform, map);
            }
            go.transform.localPosition = srcT.localPosition;
            go.transform.localRotation = srcT.localRotation;
            go.transform.localScale = srcT.localScale;
            map[srcT] = go.transform;
            foreach (Component c in src.components)
            {
                if (c is Transform)
                {
                    continue;
                }
                Component copy = go.AddComponentSilently(c.GetType());
                if (c is Behaviour b)
                {
                    ((Behaviour)copy).SetEnabledSilently(b.enabled);
                }
                map[c] = copy;
            }
            for (int i = 0; i < srcT.childCount; i++)
            {
                GameObject child = CloneHierarchy(srcT.GetChild(i).gameObject, map);
                child.transform.SetParentSilently(go.transform);
            }
            return go;
        }

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized)
                    {
                        continue;
                    }
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField), true) || f.IsDefined(typeof(SerializeReference), true))
                    {
                        yield return f;
                    }
                }
            }
        }

        internal static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in SerializedFields(src.GetType()))
            {
                f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
            }
        }

        static object CopyValue(object value, Dictionary<object, object> map, int depth)
        {
            if (value == null || depth > 8)
            {
                return value;
            }
            if (value is Object o)
            {
                return map.TryGetValue(o, out object mapped) ? mapped : value;
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || value is Delegate)
            {
                return value;
            }
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    list.Add(CopyValue(item, map, depth + 1));
                }
                return list;
            }
            if (type.IsValueType)
            {
                if (type.Namespace == "UnityEngine")
                {
                    return value;
                }
                object boxed = value;
                foreach (FieldInfo f in SerializedFields(type))
                {
                    f.SetValue(boxed, CopyValue(f.GetValue(value), map, depth + 1));
                }
                return boxed;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                object copy = Activator.CreateInstance(type, true);
                foreach (FieldInfo f in SerializedFields(type))
                {
                    f.SetValue(copy, CopyValue(f.GetValue(value), map, depth + 1));
                }
                return copy;
            }
            // A class instance not marked [Serializable] ends up shared by reference between the
            // source and the clone. Unity does not serialize such fields, so the clone keeps the
            // value its own initializer gives.
            return value;
        }
    }
}
