/// <summary>
/// Event pairing a GamepadAction with a GamepadButtons value, both set by the constructor.
/// </summary>
public class Event_StadiaKeyboardButtonRemapped : IEvent
{
    public GamepadAction action;

    public GamepadButtons button;

    public Event_StadiaKeyboardButtonRemapped(GamepadAction action, GamepadButtons button)
    {
        this.action = action;
        this.button = button;
    }
}
