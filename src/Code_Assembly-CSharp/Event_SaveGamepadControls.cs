/// <summary>
/// Carries no data, so subscribers react to its type only.
/// </summary>
public class Event_SaveGamepadControls : IEvent
{
}
