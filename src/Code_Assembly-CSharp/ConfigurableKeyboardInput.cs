/*
 * A keyboard input component that fills in default key bindings the first time any button, axis or
 * binding-map query reaches it, and then hands the query to the base keyboard logic. It keeps two
 * action-to-key dictionaries, and the default loader gives both of them identical entries. It also
 * registers with the BaseSystem event manager so that it can answer Event_GetKeyboardButtonsMap by
 * copying both dictionaries into the event. That registration is made in Awake and removed in
 * OnDestroy. A static helper turns a Key into the display name the current keyboard reports.
 */
using System.Collections.Generic;
using Fenmetro;
using UnityEngine;
using UnityEngine.InputSystem;

public class ConfigurableKeyboardInput : KeyboardInput, IHandles<Event_GetKeyboardButtonsMap>
{
    /// <summary>
    /// Only the component whose index is 0 fills the binding-map event; any other value makes
    /// Handle do nothing.
    /// </summary>
    public int index;

    /// <summary>
    /// Stays false until SetPrimaryDefaultControlValues finishes, so the defaults load lazily on
    /// the first query rather than in Awake.
    /// </summary>
    protected bool configSet;

    public Dictionary<GamepadAction, Key> primaryConfiguration;

    public Dictionary<GamepadAction, Key> secondaryConfiguration;

    /// <summary>
    /// Registers the bound Handle delegate, which is the same delegate OnDestroy later unregisters.
    /// </summary>
    protected virtual void Awake()
    {
        NonPersistentSingleton<BaseSystem>.Get().eventManager.Register<Event_GetKeyboardButtonsMap>(Handle);
    }

    /// <summary>
    /// Only the primary step sets configSet, so an override that skips it would reload the defaults
    /// on every query.
    /// </summary>
    protected virtual void SetDefaultControlValues()
    {
        SetPrimaryDefaultControlValues();
        SetSecondaryDefaultControlValues();
    }

    protected virtual void SetPrimaryDefaultControlValues()
    {
        // Several actions share one key: jump and back both use Space, interact and select both
        // use Enter, and deleteItem and equipment both use Y. One press therefore satisfies both
        // actions in each pair.
        primaryConfiguration = new Dictionary<GamepadAction, Key>
		{
			{
				GamepadAction.up,
				Key.W
			},
			{
				GamepadAction.down,
				Key.S
			},
			{
				GamepadAction.left,
				Key.A
			},
			{
				GamepadAction.right,
				Key.D
			},
			{
				GamepadAction.jump,
				Key.Space
			},
			{
				GamepadAction.interact,
				Key.Enter
			},
			{
				GamepadAction.select,
				Key.Enter
			},
			{
				GamepadAction.back,
				Key.Space
			},
			{
				GamepadAction.pause,
				Key.Escape
			},
			{
				GamepadAction.menuLeft,
				Key.Q
			},
			{
				GamepadAction.menuRight,
				Key.E
			},
			{
				GamepadAction.deleteItem,
				Key.Y
			},
			{
				GamepadAction.equipment,
				Key.Y
			},
			{
				GamepadAction.changeAccount,
				Key.X
			},
			{
				GamepadAction.up2,
				Key.UpArrow
			},
			{
				GamepadAction.down2,
				Key.DownArrow
			},
			{
				GamepadAction.left2,
				Key.LeftArrow
			},
			{
				GamepadAction.right2,
				Key.RightArrow
			}
		};

        // These inherited fields repeat the dictionary entries one for one, so changing a default
        // means editing both places.
        up = Key.W;
        down = Key.S;
        left = Key.A;
        right = Key.D;
        jump = Key.Space;
        back = Key.Space;
        select = Key.Enter;
        interact = Key.Enter;
        pause = Key.Escape;
        menuLeft = Key.Q;
        menuRight = Key.E;
        deleteItem = Key.Y;
        equipment = Key.Y;
        changeAccount = Key.X;
        up2 = Key.UpArrow;
        down2 = Key.DownArrow;
        left2 = Key.LeftArrow;
        right2 = Key.RightArrow;
        configSet = true;
    }

    protected virtual void SetSecondaryDefaultControlValues()
    {
        // Holds exactly the same bindings as the primary set.
        secondaryConfiguration = new Dictionary<GamepadAction, Key>
		{
			{
				GamepadAction.up,
				Key.W
			},
			{
				GamepadAction.down,
				Key.S
			},
			{
				GamepadAction.left,
				Key.A
			},
			{
				GamepadAction.right,
				Key.D
			},
			{
				GamepadAction.jump,
				Key.Space
			},
			{
				GamepadAction.interact,
				Key.Enter
			},
			{
				GamepadAction.select,
				Key.Enter
			},
			{
				GamepadAction.back,
				Key.Space
			},
			{
				GamepadAction.pause,
				Key.Escape
			},
			{
				GamepadAction.menuLeft,
				Key.Q
			},
			{
				GamepadAction.menuRight,
				Key.E
			},
			{
				GamepadAction.deleteItem,
				Key.Y
			},
			{
				GamepadAction.equipment,
				Key.Y
			},
			{
				GamepadAction.changeAccount,
				Key.X
			},
			{
				GamepadAction.up2,
				Key.UpArrow
			},
			{
				GamepadAction.down2,
				Key.DownArrow
			},
			{
				GamepadAction.left2,
				Key.LeftArrow
			},
			{
				GamepadAction.right2,
				Key.RightArrow
			}
		};
    }

    /// <summary>
    /// Each query override below follows the same pattern: load the defaults if needed, then return
    /// whatever the base implementation returns.
    /// </summary>
    public override bool GetButtonDown(MLPAction mlpAction)
    {
        if (!configSet)
        {
            SetDefaultControlValues();
        }

        return base.GetButtonDown(mlpAction);
    }

    public override bool GetButtonUp(MLPAction mlpAction)
    {
        if (!configSet)
        {
            SetDefaultControlValues();
        }

        return base.GetButtonUp(mlpAction);
    }

    public override bool GetButton(MLPAction mlpAction)
    {
        if (!configSet)
        {
            SetDefaultControlValues();
        }

        return base.GetButton(mlpAction);
    }

    public override Vector3 GetAxis()
    {
        if (!configSet)
        {
            SetDefaultControlValues();
        }

        return base.GetAxis();
    }

    public override Vector3 GetRightAxis()
    {
        if (!configSet)
        {
            SetDefaultControlValues();
        }

        return base.GetRightAxis();
    }

    /// <summary>
    /// Returns an empty string when no keyboard is connected. A display name follows the active
    /// layout, so Key.Y may show a different label on a layout where that key position is printed
    /// differently.
    /// </summary>
    public static string GetCorrectKey(Key button)
    {
        string result = string.Empty;

        if (Keyboard.current != null)
        {
            string text;

            switch (button)
            {
                case Key.Space:
                    text = Keyboard.current.spaceKey.displayName;
                    break;
                case Key.Enter:
                    text = Keyboard.current.enterKey.displayName;
                    break;
                case Key.W:
                    text = Keyboard.current.wKey.displayName;
                    break;
                case Key.A:
                    text = Keyboard.current.aKey.displayName;
                    break;
                case Key.S:
                    text = Keyboard.current.sKey.displayName;
                    break;
                case Key.D:
                    text = Keyboard.current.dKey.displayName;
                    break;
                case Key.Q:
                    text = Keyboard.current.qKey.displayName;
                    break;
                case Key.E:
                    text = Keyboard.current.eKey.displayName;
                    break;
                case Key.Y:
                    text = Keyboard.current.yKey.displayName;
                    break;
                default:
                    // Keys without a case of their own are looked up through the keyboard indexer,
                    // for example the arrow keys.
                    text = Keyboard.current[button].displayName;
                    break;
            }

            result = text;
        }

        return result;
    }

    /// <summary>
    /// Copies entries with Add, so the target maps receive one entry for each action in both
    /// dictionaries.
    /// </summary>
    public void Handle(Event_GetKeyboardButtonsMap args)
    {
        if (index == 0)
        {
            // Makes sure both dictionaries exist before they are enumerated, even when no input
            // query has run yet.
            if (!configSet)
            {
                SetDefaultControlValues();
            }

            foreach (var key in primaryConfiguration.Keys)
            {
                args.primaryConfig.Add(key, primaryConfiguration[key]);
            }

            foreach (var key in secondaryConfiguration.Keys)
            {
                args.secondaryConfig.Add(key, secondaryConfiguration[key]);
            }
        }
    }

    /// <summary>
    /// Calls the base teardown first and then unregisters, so the event manager stops calling
    /// Handle on a destroyed component.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        NonPersistentSingleton<BaseSystem>.Get().eventManager.Unregister<Event_GetKeyboardButtonsMap>(Handle);
    }
}
