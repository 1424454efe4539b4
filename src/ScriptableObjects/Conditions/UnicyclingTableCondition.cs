/*
 * Passes when the node's parent has a UnicyclingTable component marked collected; a missing
 * component fails.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Condition", menuName = "ScriptableObjects/Conditions/UnicyclingTableCondition")]
public class UnicyclingTableCondition : ConditionObject
{
    public override bool CheckCondition(GameNode node)
    {
        bool collected = false;
        UnicyclingTable unicyclingTable = node.parent.GetComponent<UnicyclingTable>();
        if (unicyclingTable != null)
        {
            collected = unicyclingTable.collected;
        }

        return collected;
    }
}
