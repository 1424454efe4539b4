/*
 * Mission screen data that adds a list of element count assets to the shared avatar field.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ElementCountData", menuName = "ScriptableObjects/ElementCountMissionData")]
public class ElementCountMissionScreenData : MissionScreenData
{
    public ElementCountData[] elementsCountData;
}
