/// <summary>
/// An empty IEvent; receiving one is the only information conveyed.
/// </summary>
public class Event_SetGamepadConfiguration : IEvent
{
}
