/*
 * Shows the child object whose name matches the gamepad button bound to one action, in either the
 * primary or the secondary map. Start raises Event_GetGamepadButtonsMap with two empty
 * dictionaries, which handlers fill by reference, and reads the binding back. After that, each
 * Event_GamepadRemapFinished refreshes it. SetCorrectButton turns on only the matching children
 * and turns off the rest.
 */
using System.Collections.Generic;
using UnityEngine;
using Fenmetro;

    public class StadiaGamepadRemapButtonsUI: MonoBehaviour,IHandles<Event_GamepadRemapFinished>
{
        public ConfigurationControlMap controlMap;
        public GamepadAction buttonAction;
        public List<GameObject> buttons;
        private BaseSystem baseSystem;
        public void Awake()
        {
            baseSystem = NonPersistentSingleton<BaseSystem>.Get();
            // Registered in Awake, before Start requests the map, so a remap finishing at any time
            // is caught.
            baseSystem.eventManager.Register<Event_GamepadRemapFinished>(this.Handle);
        }
        public void Start()
        {
            Dictionary<GamepadAction, GamepadButtons> primaryConfig = new Dictionary<GamepadAction, GamepadButtons>();
            Dictionary<GamepadAction, GamepadButtons> secondaryConfig = new Dictionary<GamepadAction, GamepadButtons>();
            NonPersistentSingleton<BaseSystem>.Get().eventManager.Raise(new Event_GetGamepadButtonsMap(primaryConfig, secondaryConfig));
            // An empty dictionary means no handler filled it, and nothing is shown; a filled map
            // lacking buttonAction throws KeyNotFoundException.
            if(this.controlMap == ConfigurationControlMap.Primary && primaryConfig.Keys.Count > 0)
            {
                GamepadButtons button = primaryConfig[this.buttonAction];
                this.SetCorrectButton(button);
            }else if (this.controlMap == ConfigurationControlMap.Secondary && secondaryConfig.Keys.Count > 0)
            {
                GamepadButtons button = secondaryConfig[this.buttonAction];
                this.SetCorrectButton(button);
            }
        }

    public void Handle(Event_GamepadRemapFinished args)
    {
        if (this.controlMap == ConfigurationControlMap.Primary)
        {
            // The remap event's map is indexed directly, so it must contain buttonAction.
            GamepadButtons button = args.primaryConfig[this.buttonAction];
            this.SetCorrectButton(button);
        }else if (this.controlMap == ConfigurationControlMap.Secondary)
        {
            GamepadButtons button = args.secondaryConfig[this.buttonAction];
            this.SetCorrectButton(button);
        }
    }

    void SetCorrectButton(GamepadButtons button)
        {
            GamepadButtons buttonUsingAction = button;
            if(this.controlMap == ConfigurationControlMap.Primary)
            {
                // In the primary map, the four directions of each stick fold into one stick image:
                // J_UP shows the object named for JOYSTICKLEFT, and J_LEFT2 the one for
                // JOYSTICKRIGHT.
                if(buttonUsingAction == GamepadButtons.J_UP || buttonUsingAction == GamepadButtons.J_DOWN || buttonUsingAction == GamepadButtons.J_LEFT || buttonUsingAction == GamepadButtons.J_RIGHT)
                {
                    buttonUsingAction = GamepadButtons.JOYSTICKLEFT;
                }else if (buttonUsingAction == GamepadButtons.J_UP2 || buttonUsingAction == GamepadButtons.J_DOWN2 || buttonUsingAction == GamepadButtons.J_LEFT2 || buttonUsingAction == GamepadButtons.J_RIGHT2)
                {
                    buttonUsingAction = GamepadButtons.JOYSTICKRIGHT;
                }
            }
            for (int i = 0; i < this.buttons.Count; i++)
            {
                // Names are uppercased and compared to the enum name, so "JoystickLeft" matches
                // JOYSTICKLEFT; several matches would all show, and no match hides them all.
                this.buttons[i].SetActive(this.buttons[i].name.ToUpper() == buttonUsingAction.ToString());
            }
        }
    public void OnDestroy()
    {
        // baseSystem is set only in Awake, so unregistering is skipped when Awake never ran.
        if (this.baseSystem != null)
        {
            NonPersistentSingleton<BaseSystem>.Get().eventManager.Unregister<Event_GamepadRemapFinished>(this.Handle);
        }
    }
}
