/*
 * Passes when the named data object's dictionary contains dataKey, ignoring the stored value. A
 * missing data object or dictionary fails.
 */
using System.Collections.Generic;

using UnityEngine;

[CreateAssetMenu(fileName = "Condition", menuName = "ScriptableObjects/Conditions/ProgressionCondition")]
public class ProgressionCondition : ConditionObject
{
    public string resourceName;
    public string dataKey;

    public override bool CheckCondition(GameNode node)
    {
        bool checkKey = false;
        DataObject dataObject = node.GetResource<DataObject>(resourceName);
        if (null != dataObject)
        {
            Dictionary<string, object> dataObjectDictionary = dataObject.GetObject();
            if (dataObjectDictionary != null)
            {
                // dataKey must not be null, because Dictionary.ContainsKey throws on a null key.
                checkKey = dataObjectDictionary.ContainsKey(dataKey);
            }
        }

        return checkKey;
    }
}
