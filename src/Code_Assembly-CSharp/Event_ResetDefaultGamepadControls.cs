/// <summary>
/// Fieldless event; its type alone is the whole message.
/// </summary>
public class Event_ResetDefaultGamepadControls : IEvent
{
}
