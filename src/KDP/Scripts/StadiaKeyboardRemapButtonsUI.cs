/*
 * Keyboard-remap display component declaring only references, plus an event that carries primary
 * and secondary action-to-Key dictionaries. The component holds widgets for single keys, Enter,
 * Space, multi-key and arrow-key layouts, along with the cached maps. The event mirrors
 * Event_GetGamepadButtonsMap, with keyboard Key values in place of gamepad buttons.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;


    public class StadiaKeyboardRemapButtonsUI : MonoBehaviour
{
    public ConfigurationControlMap controlMap;
    public GamepadAction buttonAction;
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
    private Dictionary<GamepadAction, Key> primaryConfig;
    private Dictionary<GamepadAction, Key> secondaryConfig;
}
public class Event_GetKeyboardButtonsMap : IEvent
{
    public Dictionary<GamepadAction, Key> primaryConfig;
    public Dictionary<GamepadAction, Key> secondaryConfig;

    /// <summary>
    /// The dictionaries are stored as given, so a handler that fills them is filling the raiser's
    /// own instances.
    /// </summary>
    public Event_GetKeyboardButtonsMap(Dictionary<GamepadAction, Key> primaryConfig, Dictionary<GamepadAction, Key> secondaryConfig)
    {
        this.primaryConfig = primaryConfig;
        this.secondaryConfig = secondaryConfig;
    }
}
