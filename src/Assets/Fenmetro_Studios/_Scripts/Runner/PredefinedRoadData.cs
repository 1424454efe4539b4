/*
 * An asset, made from the "MLP/PredefinedRoadData" menu, that holds a list of LevelRoad entries.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "MLP/PredefinedRoadData")]
public class PredefinedRoadData : ScriptableObject
{
    public List<LevelRoad> levelRoads = new List<LevelRoad>();
}
