/*
 * Shows which keyboard key a tutorial step asks the player to press. ShowAnimation turns a
 * tutorial animation number into a GamepadAction and stores it in currentAction. ShowCorrectButton
 * then raises an event that fills two key maps and picks one by controlMap. SetCorrectButton hides
 * every key graphic and enables the one that fits the action. SetCorrectButton reads
 * currentAction, not the argument passed to ShowCorrectButton, so ShowAnimation must set that
 * field first.
 */
using UnityEngine.InputSystem;
using UnityEngine;
using Fenmetro;
using System.Collections.Generic;
using UnityEngine.UI;

public class StadiaKeyboardTutorialController : StadiaTutorialController
{
    private StadiaControllersAnimationTable stadiaControllersAnimation;
    private GamepadAction currentAction;
    public ConfigurationControlMap controlMap;
    public GameObject key;
    public Text keyText;
    public GameObject enter;
    public Text enterText;
    public GameObject space;
    public Text spaceText;
    public GameObject multiButton;
    public List<Text> multiButtonList;
    public GameObject arrowButton;
    public List<Text> arrowButtonList;

    private BaseSystem baseSystem;
    private PlatformNativeFunctionsStadia nativeFunctionsStadia;


    public override void ShowAnimation(int animation)
    {
        // The int is cast straight to the enum, so a number with no matching case falls to default
        // and shows the movement keys.
        stadiaControllersAnimation = (StadiaControllersAnimationTable)animation;
        Debug.Log(string.Format("SHOWING KEYBOARD ANIMATION: {0} NUMBER: {1}", stadiaControllersAnimation, animation));
        switch (stadiaControllersAnimation)
        {
            // Idle, joystick and default all map to up, which shows the four-key movement panel
            // rather than a single key.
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
        Dictionary<GamepadAction, Key> joystick = new Dictionary<GamepadAction, Key>();
        Dictionary<GamepadAction, Key> arrows = new Dictionary<GamepadAction, Key>();

        // The two empty dictionaries go out with the event for handlers to fill; if they are still
        // empty afterwards, SetCorrectButton leaves every graphic hidden.
        BaseSystem.Get().eventManager.Raise(new Event_GetKeyboardButtonsMap(joystick, arrows));
        // Primary reads the joystick map; any other controlMap value reads the arrows map.
        if (controlMap == ConfigurationControlMap.Primary)
        {

            SetCorrectButton(joystick);
        }
        else
        {
            SetCorrectButton(arrows);
        }
    }

    private void SetCorrectButton(Dictionary<GamepadAction, Key> config)
    {
        // Hiding all five graphics first means at most one stays visible after each call, even
        // when the map is empty.
        key.SetActive(false);
        enter.SetActive(false);
        space.SetActive(false);
        arrowButton.SetActive(false);
        multiButton.SetActive(false);
        if (config.Count > 0)
        {
            if (currentAction == GamepadAction.up)
            {
                // The labels go in the order up, down, left, right, so multiButtonList needs four
                // entries. The map must hold all four actions or the lookup throws
                // KeyNotFoundException.
                multiButtonList[0].text = ConfigurableKeyboardInput.GetCorrectKey(config[GamepadAction.up]).ToUpper();
                multiButtonList[1].text = ConfigurableKeyboardInput.GetCorrectKey(config[GamepadAction.down]).ToUpper();
                multiButtonList[2].text = ConfigurableKeyboardInput.GetCorrectKey(config[GamepadAction.left]).ToUpper();
                multiButtonList[3].text = ConfigurableKeyboardInput.GetCorrectKey(config[GamepadAction.right]).ToUpper();
                multiButton.SetActive(true);
            }
            else if (currentAction == GamepadAction.up2)
            {
                // For up2 the arrow graphic is shown with all four labels cleared instead of key
                // names.
                arrowButtonList[0].text = string.Empty;
                arrowButtonList[1].text = string.Empty;
                arrowButtonList[2].text = string.Empty;
                arrowButtonList[3].text = string.Empty;
                arrowButton.SetActive(true);
            }
            else
            {
                // This throws KeyNotFoundException if the chosen map has no entry for
                // currentAction.
                Key b = config[currentAction];
                // Enter and Space have their own graphics with the label cleared. Any other key,
                // such as Key.E, shows the upper-cased text from GetCorrectKey on the generic key
                // graphic.
                if (b == Key.Enter)
                {
                    enterText.text = string.Empty;
                    enter.SetActive(true);
                }
                else if (b == Key.Space)
                {
                    spaceText.text = string.Empty;
                    space.SetActive(true);
                }
                else
                {
                    keyText.text = ConfigurableKeyboardInput.GetCorrectKey(b).ToUpper();
                    key.SetActive(true);
                }
            }
        }

    }
}
