/// <summary>
/// Eight named tutorial controls, from idle to back.
/// </summary>
public enum TutorialControlEnum
{
    idle,
    interact,
    jump,
    rollerblades,
    leftButton,
    joystick,
    select,
    back
}
