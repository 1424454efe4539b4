/*
 * Shows the gamepad button for a tutorial step. ShowAnimation turns the step's number into an
 * action. ShowCorrectButton asks, through an event, for the button maps, and picks the button from
 * the primary or the alternative map. SetCorrectButton activates only the button object whose name
 * matches that button.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Fenmetro;

public class StadiaGamepadTutorialController : StadiaTutorialController
{
    private StadiaControllersAnimationTable stadiaControllersAnimation;
    private GamepadAction currentAction;
    public ConfigurationControlMap controlMap;
    public List<GameObject> buttons;

    public override void ShowAnimation(int animation)
    {
        // The int is cast to the enum in declaration order, so 3 becomes rollerblades and then the
        // equipment action. Idle, joystick and any number outside 0..7 all fall back to the up
        // action.
        stadiaControllersAnimation = (StadiaControllersAnimationTable)animation;
        Debug.Log(string.Format("---------------SHOWING GAMEPAD ANIMATION: {0} NUMBER: {1}", stadiaControllersAnimation, animation));
        switch (stadiaControllersAnimation)
        {
            case StadiaControllersAnimationTable.idle:
                currentAction = GamepadAction.up;
                break;
            case StadiaControllersAnimationTable.interact:
                currentAction = GamepadAction.interact;
                break;
            case StadiaControllersAnimationTable.jump:
                currentAction = GamepadAction.jump;
                break;
            case StadiaControllersAnimationTable.rollerblades:
                currentAction = GamepadAction.equipment;
                break;
            case StadiaControllersAnimationTable.leftButton:
                currentAction = GamepadAction.changeAccount;
                break;
            case StadiaControllersAnimationTable.joystick:
                currentAction = GamepadAction.up;
                break;
            case StadiaControllersAnimationTable.select:
                currentAction = GamepadAction.select;
                break;
            case StadiaControllersAnimationTable.back:
                currentAction = GamepadAction.back;
                break;
            default:
                currentAction = GamepadAction.up;
                break;
        }
        ShowCorrectButton(currentAction);
    }

    protected override void ShowCorrectButton(GamepadAction action)
    {
        Dictionary<GamepadAction, GamepadButtons> joystick = new Dictionary<GamepadAction, GamepadButtons>();
        Dictionary<GamepadAction, GamepadButtons> arrows = new Dictionary<GamepadAction, GamepadButtons>();

        // Both maps start empty and are read only after the event is raised. If the chosen map has
        // no entry for the action, the dictionary indexer throws KeyNotFoundException.
        BaseSystem.Get().eventManager.Raise(new Event_GetGamepadButtonsMap(joystick, arrows));
        if (controlMap == ConfigurationControlMap.Primary)
        {
            SetCorrectButton(joystick[action]);
        }
        else
        {
            SetCorrectButton(arrows[action]);
        }
    }

    private void SetCorrectButton(GamepadButtons button)
    {
        GamepadButtons buttonToShow = button;
        if (controlMap == ConfigurationControlMap.Primary)
        {
            // In the primary map, the four directions of each stick collapse into a single stick
            // graphic. J_ buttons become the left stick, and J_ buttons with a 2 suffix become the
            // right stick. The alternative map keeps the specific button.
            if (button == GamepadButtons.J_UP || button == GamepadButtons.J_DOWN || button == GamepadButtons.J_LEFT || button == GamepadButtons.J_RIGHT)
            {
                buttonToShow = GamepadButtons.JOYSTICKLEFT;
            }
            else if (button == GamepadButtons.J_UP2 || button == GamepadButtons.J_DOWN2 || button == GamepadButtons.J_LEFT2 || button == GamepadButtons.J_RIGHT2)
            {
                buttonToShow = GamepadButtons.JOYSTICKRIGHT;
            }
        }

        for (int i = 0; i < buttons.Count; i++)
        {
            // A button object matches when its name, upper-cased, equals the enum name. For
            // example, an object named "JoystickLeft" is shown for JOYSTICKLEFT, and every other
            // object is hidden.
            buttons[i].SetActive(buttons[i].name.ToUpper() == buttonToShow.ToString());
        }
    }
}
