/*
 * Editor-creatable asset that holds the data for a single LevelRoad.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "MLP/SingleRoadData")]
public class SingleRoadData : ScriptableObject
{
    public LevelRoad levelRoad;
}
