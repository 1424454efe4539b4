/*
 * Base condition asset; unless a subclass overrides it, every check fails.
 */
using UnityEngine;

public class ConditionObject : ScriptableObject
{
    public virtual bool CheckCondition(GameNode node)
    {
        return false;
    }
}
