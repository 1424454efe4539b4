/// <summary>
/// A serializable wrapper that holds one MLPAction value.
/// </summary>
[System.Serializable]
public struct PackData
{
    public MLPAction action;
}
