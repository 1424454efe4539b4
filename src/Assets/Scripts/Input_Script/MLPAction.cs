/// <summary>
/// Fifteen logical input actions, from UP to CHANGE_ACCOUNT, that input sources are queried with.
/// </summary>
public enum MLPAction
{
    UP,
    DOWN,
    LEFT,
    RIGHT,
    JUMP,
    INTERACT,
    BACK,
    SELECT,
    PAUSE,
    MENULEFT,
    MENURIGHT,
    EQUIPMENT,
    DELETE_ITEM,
    ANY,
    CHANGE_ACCOUNT
}
