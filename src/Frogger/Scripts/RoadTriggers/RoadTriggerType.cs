/// <summary>
/// Ten road trigger kinds, Exit through ObstacleBoost, with values zero to nine.
/// </summary>
public enum RoadTriggerType
{
    Exit,
    Boost,
    Obstacle,
    End,
    Cinematic,
    CameraChange,
    Good,
    AutoJump,
    Reposition,
    ObstacleBoost
}
