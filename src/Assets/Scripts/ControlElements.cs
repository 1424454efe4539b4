/// <summary>
/// Nine named control elements, from joystick to equipment.
/// </summary>
public enum ControlElements
{
    joystick,
    jump,
    interact,
    select,
    back,
    pause,
    menuLeft,
    menuRight,
    equipment
}
