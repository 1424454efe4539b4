/*
 * Condition that always passes, which sends ConditionalFlowNode down its pass branch.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Condition", menuName = "ScriptableObjects/Conditions/AlwaysTrueCondition")]
public class AlwaysTrueCondition : ConditionObject
{
    public override bool CheckCondition(GameNode node)
    {
        return true;
    }
}
