/// <summary>
/// No fields are declared; the event type itself is the signal.
/// </summary>
public class Event_StadiaGamepadButtonRemapped : IEvent
{
}
