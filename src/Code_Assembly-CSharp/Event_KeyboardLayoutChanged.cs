/// <summary>
/// Event with no fields; publishing it signals by its type alone.
/// </summary>
public class Event_KeyboardLayoutChanged : IEvent
{
}
