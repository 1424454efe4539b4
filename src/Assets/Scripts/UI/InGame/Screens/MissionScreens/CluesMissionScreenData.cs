/*
 * Clue mission data. MissionScreen shows the amount as "/N" and marks the mission finished once it
 * is reached.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "CluesMissionData", menuName = "ScriptableObjects/CluesMissionData")]
public class CluesMissionScreenData : MissionScreenData
{
    public int cluesAmount = 3;
}
