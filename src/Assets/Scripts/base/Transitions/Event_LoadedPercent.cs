/// <summary>
/// An event carrying a loading progress value in its percent field.
/// </summary>
public class Event_LoadedPercent : IEvent
{
    public float percent;
}
