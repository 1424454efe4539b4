/*
 * Base for hierarchical game steps. A node finds its parent node and shared NodeResources by
 * walking up the transform hierarchy, reports progress through onStepDone and onStepStarted, and
 * offers overridable reset, skip and dispose hooks. Character lookup passes up to ancestors until
 * a subclass overrides GetCharacter.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameNode : MonoBehaviour
{
    /// <summary>
    /// Both delegates start as no-ops, so they can be invoked without null checks; subscribers add
    /// themselves with +=.
    /// </summary>
    public Action<GameNode> onStepDone = (node) => { };
    public Action<GameNode> onStepStarted = (node) => { };

    public GameNode parent
    {
        get
        {
            // The walk starts at the transform's parent, so a node never returns itself. Objects
            // in between without a GameNode are passed over.
            for (Transform t = transform.parent; null != t; t = t.parent)
            {
                GameNode node = t.GetComponent<GameNode>();
                if (null != node)
                {
                    return node;
                }
            }
            return null;
        }
    }

    public T GetResource<T>(string name = "") where T : Component
    {
        // The nearest NodeResources is checked first, and the search continues from that one's
        // parent. A name missing nearby is looked for farther up, and null is returned if none has
        // it.
        for (NodeResources resources = FindResources(transform); null != resources; resources = FindResources(resources.transform.parent))
        {
            T ret = resources.GetResource<T>(name);
            if (null != ret)
            {
                return ret;
            }
        }
        return null;
    }

    public List<T> GetResources<T>()
    {
        List<T> ret = new List<T>();
        // The search stops at the first NodeResources that returns a non-empty list, so lists from
        // different levels are never merged. If none has any, the result is empty.
        for (NodeResources resources = FindResources(transform); null != resources && ret.Count <= 0; resources = FindResources(resources.transform.parent))
        {
            ret = resources.GetResources<T>();
        }
        return ret;
    }

    public virtual MLPCharacter GetCharacter()
    {
        GameNode node = parent;
        // This recurses up to the root node, which returns null unless some ancestor overrides it.
        return null != node ? node.GetCharacter() : null;
    }

    public virtual void ResetNode(bool active = true)
    {
        gameObject.SetActive(active);
    }

    /// <summary>
    /// By default skipping finishes at once; a null callback is allowed.
    /// </summary>
    public virtual void Skip(Action skipDone)
    {
        skipDone?.Invoke();
    }

    public virtual void Dispose()
    {
        gameObject.SetActive(false);
    }

    private static NodeResources FindResources(Transform from)
    {
        // The search includes the starting transform itself.
        for (Transform t = from; null != t; t = t.parent)
        {
            NodeResources resources = t.GetComponent<NodeResources>();
            if (null != resources)
            {
                return resources;
            }
        }
        return null;
    }
}
