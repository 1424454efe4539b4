/*
 * Looks up components by child name or by type on this object and its direct children. If nothing
 * matches, it searches depth-first through the NodeResources linked in children. NodeResource only
 * pairs a name with a GameObject and has no behaviour here.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class NodeResource
{
    public string name;
    public GameObject resource;
}

public class NodeResources : MonoBehaviour
{
    public NodeResources[] children;

    /// <summary>
    /// Given a name, it matches this object when the name equals it, otherwise it uses
    /// Transform.Find, so a slash path reaches deeper descendants. Given an empty name, it takes
    /// the first T on this object, then on its direct children in order. Each linked child is
    /// searched with the same name, and the search stops at the first hit.
    /// </summary>
    public T GetResource<T>(string name = "") where T : Component
    {
        T ret = null;

        if (!string.IsNullOrEmpty (name))
        {
            Transform t = name.Equals (gameObject.name) ? transform : transform.Find (name);

            if (null != t)
            {
                ret = t.gameObject.GetComponent<T>();
            }
        }
        else
        {
            ret = gameObject.GetComponent<T>();
            if(ret == null)
            {
                foreach(Transform transform in transform)
                {
                    ret = transform.gameObject.GetComponent<T>();
                    if(ret != null)
                    {
                        break;
                    }
                }
            }
        }

        if (null == ret)
        {
            for (int i = 0; i < children.Length && null == ret; ++i)
            {
                NodeResources cur = children[i];

                if (null != cur)
                {
                    ret = cur.GetResource<T> (name);
                }
            }
        }

        return ret;
    }

    /// <summary>
    /// Collects T from direct children only, not from this object. If none are found, the result is
    /// replaced by the first non-empty list returned by a linked child's subtree, not merged with
    /// it.
    /// </summary>
    public List<T> GetResources<T>()
    {
        List<T> ret = new List<T>();

        foreach (Transform transform in transform)
        {
            T t = transform.gameObject.GetComponent<T>();
            if (t != null)
                ret.Add(t);
        }

        if (ret.Count <= 0)
        {
            for (int i = 0; i < children.Length && ret.Count <= 0; ++i)
            {
                NodeResources cur = children[i];

                if (null != cur)
                {
                    ret = cur.GetResources<T>();
                }
            }
        }

        return ret;
    }
}
