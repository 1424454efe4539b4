/*
 * Pick-elements mission data. Each entry's index matches a MissionScreen pivot for its silhouette
 * and icon.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "PickElementsData", menuName = "ScriptableObjects/PickElementsMissionData")]
public class PickElementsMissionScreenData : MissionScreenData
{
    public PickElementData[] pickElementsData;
    public bool ordered = true;
}
