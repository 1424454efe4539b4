/// <summary>
/// A PlayerInput subclass with no members of its own, giving level inputs a distinct type.
/// </summary>
public class LevelInput : PlayerInput
{
}
