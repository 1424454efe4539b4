/*
 * Serializable setup data for procedurally built roads. The ProceduralRoadData asset lists
 * LevelRoad entries, each with a road type, addressable road and trigger assets, excluded
 * neighbours and piece numbers. LevelRoadRules holds road types with percentage chances, and
 * TwoPlayersLevelRoad pairs variants.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;

[System.Serializable]
public class LevelRoadRules
{
    public List<LevelRoadType> roadTypes;
    /// <summary>
    /// Range only limits the inspector slider; values assigned from code are not clamped to 0–100.
    /// </summary>
    [Range(0, 100)]
    public int obstacleProbability;
    [Range(0, 100)]
    public int obstacleCombinationProbability;
    [Range(0, 100)]
    public int boostProbability;
    public bool superBoostAvailable;
}

[System.Serializable]
public class LevelRoad
{
    public LevelRoadType roadType;
    public AssetReference road;
    public AssetReference trigger;
    public List<ExcludedRoadType> excludedRoads;

    public int upperPiece;
    public int midPiece;
    public int lowPiece;
    public bool randomGraphicPieces = true;
}

[System.Serializable]
public class TwoPlayersLevelRoad
{
    public LevelRoad levelRoad1P;
    public LevelRoad levelRoad2P;
}

[CreateAssetMenu(menuName = "MLP/ProceduralRoadData")]
public class ProceduralRoadData : ScriptableObject
{
    public LevelRoad[] levelRoads;
}
