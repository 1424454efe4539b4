/*
 * Base for tutorial controllers that show the input for a step. The enum's declaration order, from
 * 0 to 7, gives the step numbers that ShowAnimation receives. Its two virtual methods do nothing
 * here.
 */
using Fenmetro;
using UnityEngine;

public abstract class StadiaTutorialController : MonoBehaviour
{
    public enum StadiaControllersAnimationTable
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

    public virtual void ShowAnimation(int animation)
    {
    }

    protected virtual void ShowCorrectButton(GamepadAction action)
    {
    }
}
