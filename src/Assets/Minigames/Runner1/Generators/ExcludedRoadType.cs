/// <summary>
/// A serializable pair of a road count and a LevelRoadType.
/// </summary>
[System.Serializable]
public class ExcludedRoadType
{
    public int numRoads;
    public LevelRoadType roadType;
}
