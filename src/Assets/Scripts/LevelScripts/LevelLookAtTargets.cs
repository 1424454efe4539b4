/*
 * Registry of look-at targets, split into a character list and an environmental list, each kept
 * sorted by descending priority.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelLookAtTargets : MonoBehaviour
{
    public List<LevelLookAtTarget> characters = new List<LevelLookAtTarget>();
    public List<LevelLookAtTarget> environmentals = new List<LevelLookAtTarget>();

    public void RegisterTarget(LevelLookAtTarget levelLookAtTarget)
    {
        var list = GetList(levelLookAtTarget.type);
        var index = list.IndexOf(levelLookAtTarget);
        // Duplicates are ignored. A new target is appended and the whole list is re-sorted with
        // the highest priority first, so priorities 1, 5 and 3 end up as 5, 3, 1.
        if(0 > index)
        {
            list.Add(levelLookAtTarget);
            list.Sort(delegate (LevelLookAtTarget x, LevelLookAtTarget y) { return y.priority - x.priority; });
        }
    }

    public void UnregisterTarget(LevelLookAtTarget levelLookAtTarget)
    {
        var list = GetList(levelLookAtTarget.type);
        list.Remove(levelLookAtTarget);
    }

    public List<LevelLookAtTarget> GetList(LookAtTargetType type)
    {
        // Any type other than CHARACTER goes to the environmental list.
        return type == LookAtTargetType.CHARACTER ? characters : environmentals;
    }
}
