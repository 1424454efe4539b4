/*
 * Passes when the node's parent has a MagicPlant component marked collected; a missing component
 * fails.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Condition", menuName = "ScriptableObjects/Conditions/MagicPlantCondition")]
public class MagicPlantCondition : ConditionObject
{
    public override bool CheckCondition(GameNode node)
    {
        bool collected = false;
        MagicPlant magicPlant = node.parent.GetComponent<MagicPlant>();
        if (magicPlant != null)
        {
            collected = magicPlant.collected;
        }

        return collected;
    }
}
