/*
 * Maps game actions to gamepad controls through two bindings, a primary one and a secondary one.
 * Press, release, hold and stick-axis queries combine both bindings with OR. Each binding keeps an
 * action-to-button enum map and the ButtonControl resolved for each action, and the two must stay
 * in step whenever one changes. Bindings load lazily: the first GetGamePad call for a device runs
 * SetConfiguration, which reads the persisted data or falls back to defaults, then raises
 * Event_GamepadRemapFinished. Saving writes enum names, and the save callback raises
 * Event_SetGamepadConfiguration, which clears configSet so the next GetGamePad reloads what was
 * stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using DG.Tweening;
using Fenmetro;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;
using Gamepad = UnityEngine.InputSystem.Gamepad;
using Random = UnityEngine.Random;

/// <summary>
/// Implements the IHandles interfaces so Awake can register one Handle overload per event.
/// GetButton, GetButtonDown, GetButtonUp, GetAxis and GetRightAxis override the base input queries
/// and answer them from the two bindings below.
/// </summary>
public class ConfigurableGamepadInput : GamePadInput, IHandles<Event_GetGamepadButtonsMap>, IHandles<Event_ResetDefaultGamepadControls>, IHandles<Event_SaveGamepadControls>, IHandles<Event_SetGamepadConfiguration>
{
    /// <summary>
    /// Device id the bindings were built against, -1 until a gamepad is seen. GetGamePad compares
    /// it with the current device's id and forces a reload on any difference, so a different pad
    /// gets controls resolved on that pad rather than the old one.
    /// </summary>
    protected int gamepadID = -1;
    /// <summary>
    /// Main binding. Its currentConfig holds the GamepadButtons value per action, while fields such
    /// as up or jump hold the ButtonControl resolved from that value. The queries read only the
    /// controls; saving and the buttons-map event read only currentConfig, so every change must
    /// update both.
    /// </summary>
    protected ButtonConfiguration primaryConfiguration = new ButtonConfiguration();
    /// <summary>
    /// Second binding, always checked after the primary one. A null control here means the action
    /// has no second input, and every query skips it.
    /// </summary>
    protected ButtonConfiguration secondaryConfiguration = new ButtonConfiguration();
    /// <summary>
    /// Keys shared by the persisted dictionary and by the map GetSavedConfig returns; SaveConfig,
    /// GetSavedConfig and SetControlValues all rely on the same two strings.
    /// </summary>
    private const string primaryConfigurationCode = "PrimaryConfiguration";
    private const string secondaryConfigurationCode = "SecondaryConfiguration";
    /// <summary>
    /// True once SetConfiguration has run for the current device. It is cleared by a device change
    /// or by Event_SetGamepadConfiguration, and the next GetGamePad then reloads the bindings.
    /// </summary>
    protected bool configSet = false;

    /// <summary>
    /// Persistent store: GetObject supplies the saved maps at load time, SetDataObject and Save
    /// write them in SaveConfig.
    /// </summary>
    public RootDataObject rootDataObject;

    protected void Awake()
    {
        // Registers the four handlers with the shared event manager; OnDestroy unregisters the
        // same four, so adding an event here needs a matching Unregister there.
        NonPersistentSingleton<BaseSystem>.Get().eventManager.Register<Event_GetGamepadButtonsMap>(Handle);
        NonPersistentSingleton<BaseSystem>.Get().eventManager.Register<Event_ResetDefaultGamepadControls>(Handle);
        NonPersistentSingleton<BaseSystem>.Get().eventManager.Register<Event_SaveGamepadControls>(Handle);
        NonPersistentSingleton<BaseSystem>.Get().eventManager.Register<Event_SetGamepadConfiguration>(Handle);
    }

    /// <summary>
    /// Builds both bindings for the given gamepad, either from stored data or from the built-in
    /// defaults, and then tells listeners which maps are now in use.
    /// </summary>
    protected virtual void SetConfiguration(Gamepad gamepad)
    {
        //Check saved configuration
        Dictionary<string, object> savedConfigs = rootDataObject.GetObject();
        
        // savedConfigs?.Count is null when GetObject returns null, and null > 0 is false, so a
        // missing store and an empty one both take the default branch. Any non-empty dictionary is
        // treated as a complete saved configuration.
        if (savedConfigs?.Count > 0)
        {
            // Parsing throws if either configuration key is absent or a stored name no longer
            // matches the enums; nothing here catches it, so the exception leaves SetConfiguration
            // before the event below is raised.
            Dictionary<string, Dictionary<GamepadAction, GamepadButtons>> configs = GetSavedConfig(savedConfigs);
            SetControlValues(configs);
        }
        else
        {
            // The defaults read controls straight from the passed gamepad, which GetGamePad has
            // already checked is non-null.
            SetDefaultControlValues(gamepad);
        }
        
        // Raised on both branches, so listeners receive the maps actually applied, whether loaded
        // or default.
        NonPersistentSingleton<BaseSystem>.Get().eventManager.Raise(new Event_GamepadRemapFinished(primaryConfiguration.currentConfig, secondaryConfiguration.currentConfig));
    }

    /// <summary>
    /// Replaces both configuration objects outright, so any in-memory remap is dropped. Nothing is
    /// written to storage here; persisting needs SaveConfig.
    /// </summary>
    protected virtual void SetDefaultControlValues(Gamepad gamepad)
    {
        SetDefaultPrimaryControlValues(gamepad);
        SetDefaultSecondaryControlValues(gamepad);
    }

    /// <summary>
    /// Default primary layout: left stick for movement, right stick for the second directions, face
    /// buttons, start and shoulders. Several actions share a button: jump and select on south,
    /// interact and back on east, deleteItem and equipment on north. The enum map and the control
    /// fields are filled side by side from the passed gamepad and must name the same inputs.
    /// </summary>
    protected virtual void SetDefaultPrimaryControlValues(Gamepad gamepad)
    {
        // Assigning one freshly built object sets currentConfig and every control together, so the
        // two views agree as soon as this line completes.
        primaryConfiguration = new ButtonConfiguration()
        {
            currentConfig = new Dictionary<GamepadAction, GamepadButtons>()
            {
                {GamepadAction.up, GamepadButtons.J_UP},
                {GamepadAction.down, GamepadButtons.J_DOWN},
                {GamepadAction.left, GamepadButtons.J_LEFT},
                {GamepadAction.right, GamepadButtons.J_RIGHT},
                {GamepadAction.jump, GamepadButtons.BUTTONSOUTH},
                {GamepadAction.interact, GamepadButtons.BUTTONEAST},
                {GamepadAction.select, GamepadButtons.BUTTONSOUTH},
                {GamepadAction.back, GamepadButtons.BUTTONEAST},
                {GamepadAction.pause, GamepadButtons.START},
                {GamepadAction.menuLeft, GamepadButtons.SHOULDERLEFT},
                {GamepadAction.menuRight, GamepadButtons.SHOULDERRIGHT},
                {GamepadAction.deleteItem, GamepadButtons.BUTTONNORTH},
                {GamepadAction.equipment, GamepadButtons.BUTTONNORTH},
                {GamepadAction.changeAccount, GamepadButtons.BUTTONWEST},
                {GamepadAction.up2, GamepadButtons.J_UP2},
                {GamepadAction.down2, GamepadButtons.J_DOWN2},
                {GamepadAction.left2, GamepadButtons.J_LEFT2},
                {GamepadAction.right2, GamepadButtons.J_RIGHT2},
            },
            up = gamepad.leftStick.up,
            down = gamepad.leftStick.down,
            left = gamepad.leftStick.left,
            right = gamepad.leftStick.right,
            jump = gamepad.buttonSouth,
            back = gamepad.buttonEast,
            select = gamepad.buttonSouth,
            interact = gamepad.buttonEast,
            pause = gamepad.startButton,
            menuLeft = gamepad.leftShoulder,
            menuRight = gamepad.rightShoulder,
            deleteItem = gamepad.buttonNorth,
            equipment = gamepad.buttonNorth,
            changeAccount = gamepad.buttonWest,
            up2 = gamepad.rightStick.up,
            down2 = gamepad.rightStick.down,
            left2 = gamepad.rightStick.left,
            right2 = gamepad.rightStick.right,
        };
    }

    /// <summary>
    /// Default secondary layout binds only the d-pad to the four movement directions. Every other
    /// action is INVALID in the map and null as a control. This matches GetGamepadButton turning
    /// INVALID into null, so a save and reload of these defaults rebuilds the same nulls.
    /// </summary>
    protected virtual void SetDefaultSecondaryControlValues(Gamepad gamepad)
    {
        secondaryConfiguration = new ButtonConfiguration()
        {
            currentConfig = new Dictionary<GamepadAction, GamepadButtons>()
            {
                {GamepadAction.up, GamepadButtons.D_UP},
                {GamepadAction.down, GamepadButtons.D_DOWN},
                {GamepadAction.left, GamepadButtons.D_LEFT},
                {GamepadAction.right, GamepadButtons.D_RIGHT},
                {GamepadAction.jump,GamepadButtons.INVALID},
                {GamepadAction.interact, GamepadButtons.INVALID},
                {GamepadAction.select, GamepadButtons.INVALID},
                {GamepadAction.back, GamepadButtons.INVALID},
                {GamepadAction.pause, GamepadButtons.INVALID},
                {GamepadAction.menuLeft,GamepadButtons.INVALID},
                {GamepadAction.menuRight, GamepadButtons.INVALID},
                {GamepadAction.deleteItem,GamepadButtons.INVALID},
                {GamepadAction.equipment, GamepadButtons.INVALID},
                {GamepadAction.changeAccount,GamepadButtons.INVALID},
                {GamepadAction.up2,GamepadButtons.INVALID},
                {GamepadAction.down2,GamepadButtons.INVALID},
                {GamepadAction.left2,GamepadButtons.INVALID},
                {GamepadAction.right2,GamepadButtons.INVALID},


            },
            up = gamepad.dpad.up,
            down = gamepad.dpad.down,
            left = gamepad.dpad.left,
            right = gamepad.dpad.right,
            jump = null,
            back = null,
            select = null,
            interact = null,
            pause = null,
            menuLeft = null,
            menuRight = null,
            deleteItem = null,
            equipment = null,
            changeAccount = null,
            up2 = null,
            down2 = null,
            left2 = null,
            right2 = null,
            
        };
    }

    /// <summary>
    /// Applies a parsed pair of maps by their two codes; both keys must be present, which
    /// GetSavedConfig always provides.
    /// </summary>
    protected virtual void SetControlValues(Dictionary<string, Dictionary<GamepadAction, GamepadButtons>> config)
    {
        // Primary is applied before secondary, but neither depends on the other, since each writes
        // only its own configuration object.
        SetPrimaryControlValues(config[primaryConfigurationCode]);
        SetSecondaryControlValues(config[secondaryConfigurationCode]);
    }

    /// <summary>
    /// Stores the parsed map as currentConfig by reference, without copying it, and resolves each
    /// of the 18 actions through GetGamepadButton. Every action must be a key. A saved map lacking
    /// one throws KeyNotFoundException partway, leaving the earlier controls updated and the later
    /// ones as they were. Example: a saved jump of BUTTONWEST resolves to gamepad.buttonWest.
    /// </summary>
    protected virtual void SetPrimaryControlValues(Dictionary<GamepadAction, GamepadButtons> config)
    {
        primaryConfiguration.currentConfig = config;
        // GetGamepadButton reads the current gamepad through GetGamePad; configSet is already true
        // at this point, so that call does not start another load.
        primaryConfiguration.up = GetGamepadButton(primaryConfiguration.currentConfig[GamepadAction.up]);
        primaryConfiguration.down = GetGamepadButton(primaryConfiguration.currentConfig[GamepadAction.down]);
        primaryConfiguration.left = GetGamepadButton(primaryConfiguration.currentConfig[GamepadAction.left]);
        primaryConfiguration.right = GetGamepadButton(primaryConfiguration.currentConfig[GamepadAction.right]);
        primaryConfiguration.jump = GetGamepadButton(primaryConfiguration.currentConfig[GamepadAction.jump]);
        primaryConfiguration.back = GetGamepadButton(primaryConfiguration.currentConfig[GamepadAction.back]);
        primaryConfiguration.select = GetGamepadButton(primaryConfiguration.currentConfig[GamepadAction.select]);
        primaryConfiguration.interact = GetGamepadButton(primaryConfiguration.currentConfig[GamepadAction.interact]);
        primaryConfiguration.pause = GetGamepadButton(primaryConfiguration.currentConfig[GamepadAction.pause]);
        primaryConfiguration.menuLeft = GetGamepadButton(primaryConfiguration.currentConfig[GamepadAction.menuLeft]);
        primaryConfiguration.menuRight = GetGamepadButton(primaryConfiguration.currentConfig[GamepadAction.menuRight]);
        primaryConfiguration.deleteItem = GetGamepadButton(primaryConfiguration.currentConfig[GamepadAction.deleteItem]);
        primaryConfiguration.equipment = GetGamepadButton(primaryConfiguration.currentConfig[GamepadAction.equipment]);
        primaryConfiguration.changeAccount = GetGamepadButton(primaryConfiguration.currentConfig[GamepadAction.changeAccount]);
        primaryConfiguration.up2 = GetGamepadButton(primaryConfiguration.currentConfig[GamepadAction.up2]);
        primaryConfiguration.down2 = GetGamepadButton(primaryConfiguration.currentConfig[GamepadAction.down2]);
        primaryConfiguration.left2 = GetGamepadButton(primaryConfiguration.currentConfig[GamepadAction.left2]);
        primaryConfiguration.right2 = GetGamepadButton(primaryConfiguration.currentConfig[GamepadAction.right2]);
    }

    /// <summary>
    /// Same resolution for the secondary binding. Entries saved as INVALID come back as null
    /// controls, which the queries skip, so unbound secondary slots survive a save and reload.
    /// </summary>
    protected virtual void SetSecondaryControlValues(Dictionary<GamepadAction, GamepadButtons> config)
    {
        secondaryConfiguration.currentConfig = config;
        secondaryConfiguration.up = GetGamepadButton(secondaryConfiguration.currentConfig[GamepadAction.up]);
        secondaryConfiguration.down = GetGamepadButton(secondaryConfiguration.currentConfig[GamepadAction.down]);
        secondaryConfiguration.left = GetGamepadButton(secondaryConfiguration.currentConfig[GamepadAction.left]);
        secondaryConfiguration.right = GetGamepadButton(secondaryConfiguration.currentConfig[GamepadAction.right]);
        secondaryConfiguration.jump = GetGamepadButton(secondaryConfiguration.currentConfig[GamepadAction.jump]);
        secondaryConfiguration.back = GetGamepadButton(secondaryConfiguration.currentConfig[GamepadAction.back]);
        secondaryConfiguration.select = GetGamepadButton(secondaryConfiguration.currentConfig[GamepadAction.select]);
        secondaryConfiguration.interact = GetGamepadButton(secondaryConfiguration.currentConfig[GamepadAction.interact]);
        secondaryConfiguration.pause = GetGamepadButton(secondaryConfiguration.currentConfig[GamepadAction.pause]);
        secondaryConfiguration.menuLeft = GetGamepadButton(secondaryConfiguration.currentConfig[GamepadAction.menuLeft]);
        secondaryConfiguration.menuRight = GetGamepadButton(secondaryConfiguration.currentConfig[GamepadAction.menuRight]);
        secondaryConfiguration.deleteItem = GetGamepadButton(secondaryConfiguration.currentConfig[GamepadAction.deleteItem]);
        secondaryConfiguration.equipment = GetGamepadButton(secondaryConfiguration.currentConfig[GamepadAction.equipment]);
        secondaryConfiguration.changeAccount = GetGamepadButton(secondaryConfiguration.currentConfig[GamepadAction.changeAccount]);
        secondaryConfiguration.up2 = GetGamepadButton(secondaryConfiguration.currentConfig[GamepadAction.up2]);
        secondaryConfiguration.down2 = GetGamepadButton(secondaryConfiguration.currentConfig[GamepadAction.down2]);
        secondaryConfiguration.left2 = GetGamepadButton(secondaryConfiguration.currentConfig[GamepadAction.left2]);
        secondaryConfiguration.right2 = GetGamepadButton(secondaryConfiguration.currentConfig[GamepadAction.right2]);
    }

    /// <summary>
    /// Turns the persisted shape back into typed maps. That shape is two string-keyed dictionaries
    /// whose keys are GamepadAction names and whose values are GamepadButtons names. The casts
    /// throw InvalidCastException if the stored shape differs, Enum.Parse throws ArgumentException
    /// on an unknown name, and Add throws on a repeated action. Example: {"jump": "BUTTONSOUTH"}
    /// becomes GamepadAction.jump → GamepadButtons.BUTTONSOUTH.
    /// </summary>
    protected Dictionary<string, Dictionary<GamepadAction, GamepadButtons>> GetSavedConfig(Dictionary<string, object> data)
    {
        // Indexing throws KeyNotFoundException if the stored data holds only one of the two
        // configuration codes.
        Dictionary<string, object> primaryConfigDict = (Dictionary<string, object>) data[primaryConfigurationCode];
        Dictionary<string, object> secondaryConfigDict = (Dictionary<string, object>) data[secondaryConfigurationCode];
        
        Dictionary<GamepadAction, GamepadButtons> primaryConfig = new Dictionary<GamepadAction, GamepadButtons>();
        
        Dictionary<GamepadAction, GamepadButtons> secondaryConfig = new Dictionary<GamepadAction, GamepadButtons>();

        foreach (var key in primaryConfigDict.Keys)
        {
            // Enum.Parse without the ignoreCase flag is case-sensitive, which matches the exact
            // member names SaveConfig writes with ToString.
            GamepadAction gamepadAction = (GamepadAction) Enum.Parse(typeof(GamepadAction), key);
            // The stored value is cast to string before parsing, so it must have been saved as a
            // string, as SaveConfig does.
            GamepadButtons gamepadButton = (GamepadButtons) Enum.Parse(typeof(GamepadButtons), (string) primaryConfigDict[key]);
            primaryConfig.Add(gamepadAction, gamepadButton);
        }

        foreach (var key in secondaryConfigDict.Keys)
        {
            GamepadAction gamepadAction = (GamepadAction) Enum.Parse(typeof(GamepadAction), key);
            GamepadButtons gamepadButton = (GamepadButtons) Enum.Parse(typeof(GamepadButtons), (string) secondaryConfigDict[key]);
            secondaryConfig.Add(gamepadAction, gamepadButton);
        }

        // Keyed by the same two codes that SetControlValues reads back.
        Dictionary<string, Dictionary<GamepadAction, GamepadButtons>> res =
            new Dictionary<string, Dictionary<GamepadAction, GamepadButtons>>()
            {
                {primaryConfigurationCode, primaryConfig},
                {secondaryConfigurationCode, secondaryConfig},
            };
        
        return res;
    }

    /// <summary>
    /// Persists both enum maps as name strings, the inverse of GetSavedConfig. Only currentConfig
    /// is written; the control fields are rebuilt from it on the next load. After Save finishes,
    /// its callback raises Event_SetGamepadConfiguration, whose handler clears configSet, so the
    /// next GetGamePad reloads from what was just written.
    /// </summary>
    protected void SaveConfig()
    {
        Dictionary<string, object> data = new Dictionary<string, object>();

        Dictionary<string, object> primaryConfig = new Dictionary<string, object>();
        Dictionary<string, object> secondaryConfig = new Dictionary<string, object>();
        
        foreach (var key in primaryConfiguration.currentConfig.Keys)
        {
            // Enum ToString yields the member name, for example jump → "jump" and BUTTONSOUTH →
            // "BUTTONSOUTH". INVALID is written the same way, so unbound secondary slots are
            // stored as well.
            primaryConfig.Add(key.ToString(), primaryConfiguration.currentConfig[key].ToString());
        }
        
        foreach (var key in secondaryConfiguration.currentConfig.Keys)
        {
            secondaryConfig.Add(key.ToString(), secondaryConfiguration.currentConfig[key].ToString());
        }
        
        // The two codes here must match the ones GetSavedConfig reads, or the next load throws.
        data.Add(primaryConfigurationCode, primaryConfig);
        data.Add(secondaryConfigurationCode, secondaryConfig);
        
        // Hands the whole replacement dictionary to the store before asking it to save.
        rootDataObject.SetDataObject(data);

        // The callback runs only when Save invokes it; the reload it causes is lazy and happens on
        // the next GetGamePad, not inside this method.
        rootDataObject.Save(() => { NonPersistentSingleton<BaseSystem>.Get().eventManager.Raise(new Event_SetGamepadConfiguration()); });
    }

    /// <summary>
    /// Updates one action's entry in the chosen enum map, optionally swapping with the action that
    /// already holds the new button. With exchange, the action's old button is read first, and any
    /// other holder of the new button is moved to that old button through RemapAction with exchange
    /// false, so the swap stops after one step. Example: primary jump = BUTTONSOUTH and interact =
    /// BUTTONEAST; binding jump to BUTTONEAST moves interact to BUTTONSOUTH, then jump becomes
    /// BUTTONEAST.
    /// </summary>
    protected virtual void RemapButton(ConfigurationControlMap controlMap, GamepadAction action, GamepadButtons button, bool exchange)
    {
        if (exchange)
        {
            //Get previous button
            GamepadButtons prevButton;
            
            if (controlMap == ConfigurationControlMap.Primary)
            {
                // Read before the write at the end of this method, so it is still the button the
                // action held before this remap.
                prevButton = primaryConfiguration.currentConfig[action];
                
                // FirstOrDefault takes only the first holder the dictionary enumerates, so when
                // two actions share the button, as back and interact share BUTTONEAST by default,
                // only one of them moves. If the action already holds the button, prevButton
                // equals it and the nested call leaves the map unchanged.
                if (primaryConfiguration.currentConfig.ContainsValue(button))
                    RemapAction(controlMap, primaryConfiguration.currentConfig.FirstOrDefault(t => t.Value == button).Key, prevButton, false);
            }
            else
            {
                // Every controlMap value other than Primary takes this secondary branch.
                prevButton = secondaryConfiguration.currentConfig[action];
                if (secondaryConfiguration.currentConfig.ContainsValue(button))
                    RemapAction(controlMap, secondaryConfiguration.currentConfig.FirstOrDefault(t => t.Value == button).Key, prevButton, false);
            }
        }
        
        // The write comes after the swap, so the lookups above saw the old value for this action.
        if (controlMap == ConfigurationControlMap.Primary)
        {
            primaryConfiguration.currentConfig[action] = button;
        }
        else
        {
            secondaryConfiguration.currentConfig[action] = button;
        }
    }

    /// <summary>
    /// Rebinds one action in one map: it sets the resolved control first, then lets RemapButton
    /// update currentConfig and perform any swap. exchange defaults to true for outside callers.
    /// The nested call from RemapButton passes false, so it neither swaps again nor raises the
    /// event. forced raises the event even when no swap was requested.
    /// </summary>
    protected virtual void RemapAction(ConfigurationControlMap controlMap, GamepadAction action, GamepadButtons button, bool exchange = true, bool forced = false)
    {
        // Each case differs only in the field it writes. A new GamepadAction needs a case here, in
        // both Set*ControlValues methods and in the queries. An action with no case changes
        // nothing but still reaches the event check below.
        switch (action)
        {
            // Movement directions feed GetAxis: a stick direction keeps its analogue strength
            // through ButtonAxis, while any other button reads as full strength 1.
            case GamepadAction.up:
                if (controlMap == ConfigurationControlMap.Primary)
                {
                    primaryConfiguration.up = GetGamepadButton(button);
                }
                else
                {
                    secondaryConfiguration.up = GetGamepadButton(button);
                }
                
                // With exchange, the nested RemapAction inside RemapButton sets the displaced
                // action's control the same way, so both views of both actions end up updated.
                RemapButton(controlMap, action, button, exchange);
                break;
            
            case GamepadAction.down:
                if (controlMap == ConfigurationControlMap.Primary)
                {
                    primaryConfiguration.down = GetGamepadButton(button);
                }
                else
                {
                    secondaryConfiguration.down = GetGamepadButton(button);
                }
                
                RemapButton(controlMap, action, button, exchange);
                break;
            
            case GamepadAction.left:
                if (controlMap == ConfigurationControlMap.Primary)
                {
                    primaryConfiguration.left = GetGamepadButton(button);
                }
                else
                {
                    secondaryConfiguration.left = GetGamepadButton(button);
                }
                
                RemapButton(controlMap, action, button, exchange);
                break;
            
            case GamepadAction.right:
                if (controlMap == ConfigurationControlMap.Primary)
                {
                    primaryConfiguration.right = GetGamepadButton(button);
                }
                else
                {
                    secondaryConfiguration.right = GetGamepadButton(button);
                }
                
                RemapButton(controlMap, action, button, exchange);
                break;
            
            // Binding jump to a button that select also uses moves only the first holder found, as
            // described in RemapButton.
            case GamepadAction.jump:
                if (controlMap == ConfigurationControlMap.Primary)
                {
                    primaryConfiguration.jump = GetGamepadButton(button);
                }
                else
                {
                    secondaryConfiguration.jump = GetGamepadButton(button);
                }
                
                RemapButton(controlMap, action, button, exchange);
                break;
            
            case GamepadAction.back:
                if (controlMap == ConfigurationControlMap.Primary)
                {
                    primaryConfiguration.back = GetGamepadButton(button);
                }
                else
                {
                    secondaryConfiguration.back = GetGamepadButton(button);
                }
                
                RemapButton(controlMap, action, button, exchange);
                break;
            
            case GamepadAction.select:
                if (controlMap == ConfigurationControlMap.Primary)
                {
                    primaryConfiguration.select = GetGamepadButton(button);
                }
                else
                {
                    secondaryConfiguration.select = GetGamepadButton(button);
                }
                
                RemapButton(controlMap, action, button, exchange);
                break;
            
            case GamepadAction.interact:
                if (controlMap == ConfigurationControlMap.Primary)
                {
                    primaryConfiguration.interact = GetGamepadButton(button);
                }
                else
                {
                    secondaryConfiguration.interact = GetGamepadButton(button);
                }
                
                RemapButton(controlMap, action, button, exchange);
                break;
            
            // INVALID resolves to null, so rebinding pause to it in either map leaves that map
            // without a pause input.
            case GamepadAction.pause:
                if (controlMap == ConfigurationControlMap.Primary)
                {
                    primaryConfiguration.pause = GetGamepadButton(button);
                }
                else
                {
                    secondaryConfiguration.pause = GetGamepadButton(button);
                }
                
                RemapButton(controlMap, action, button, exchange);
                break;
            
            case GamepadAction.menuLeft:
                if (controlMap == ConfigurationControlMap.Primary)
                {
                    primaryConfiguration.menuLeft = GetGamepadButton(button);
                }
                else
                {
                    secondaryConfiguration.menuLeft = GetGamepadButton(button);
                }
                
                RemapButton(controlMap, action, button, exchange);
                break;
            
            case GamepadAction.menuRight:
                if (controlMap == ConfigurationControlMap.Primary)
                {
                    primaryConfiguration.menuRight = GetGamepadButton(button);
                }
                else
                {
                    secondaryConfiguration.menuRight = GetGamepadButton(button);
                }
                
                RemapButton(controlMap, action, button, exchange);
                break;
            
            case GamepadAction.deleteItem:
                if (controlMap == ConfigurationControlMap.Primary)
                {
                    primaryConfiguration.deleteItem = GetGamepadButton(button);
                }
                else
                {
                    secondaryConfiguration.deleteItem = GetGamepadButton(button);
                }
                
                RemapButton(controlMap, action, button, exchange);
                break;
            
            case GamepadAction.equipment:
                if (controlMap == ConfigurationControlMap.Primary)
                {
                    primaryConfiguration.equipment = GetGamepadButton(button);
                }
                else
                {
                    secondaryConfiguration.equipment = GetGamepadButton(button);
                }
                
                RemapButton(controlMap, action, button, exchange);
                break;
            
            case GamepadAction.changeAccount:
                if (controlMap == ConfigurationControlMap.Primary)
                {
                    primaryConfiguration.changeAccount = GetGamepadButton(button);
                }
                else
                {
                    secondaryConfiguration.changeAccount = GetGamepadButton(button);
                }
                
                RemapButton(controlMap, action, button, exchange);
                break;
            
            // The second-direction actions feed GetRightAxis. Binding them to a non-stick button
            // makes ButtonAxis return 1, giving full-strength steps instead of analogue input.
            case GamepadAction.up2:
                if (controlMap == ConfigurationControlMap.Primary)
                {
                    primaryConfiguration.up2 = GetGamepadButton(button);
                }
                else
                {
                    secondaryConfiguration.up2 = GetGamepadButton(button);
                }
                
                RemapButton(controlMap, action, button, exchange);
                break;
            
            case GamepadAction.down2:
                if (controlMap == ConfigurationControlMap.Primary)
                {
                    primaryConfiguration.down2 = GetGamepadButton(button);
                }
                else
                {
                    secondaryConfiguration.down2 = GetGamepadButton(button);
                }
                
                RemapButton(controlMap, action, button, exchange);
                break;
            
            case GamepadAction.left2:
                if (controlMap == ConfigurationControlMap.Primary)
                {
                    primaryConfiguration.left2 = GetGamepadButton(button);
                }
                else
                {
                    secondaryConfiguration.left2 = GetGamepadButton(button);
                }
                
                RemapButton(controlMap, action, button, exchange);
                break;
            
            case GamepadAction.right2:
                if (controlMap == ConfigurationControlMap.Primary)
                {
                    primaryConfiguration.right2 = GetGamepadButton(button);
                }
                else
                {
                    secondaryConfiguration.right2 = GetGamepadButton(button);
                }
                
                RemapButton(controlMap, action, button, exchange);
                break;
        }

        // For the outer call this runs after any nested swap has finished, so listeners receive
        // both maps in their final state exactly once per remap.
        if (exchange || forced)
        {
            NonPersistentSingleton<BaseSystem>.Get().eventManager.Raise(new Event_GamepadRemapFinished(primaryConfiguration.currentConfig, secondaryConfiguration.currentConfig));
        }
    }

    /// <summary>
    /// Resolves a GamepadButtons value to the matching control on the current gamepad. INVALID
    /// yields null, which every query treats as unbound, and any value without a case falls to the
    /// right stick button. The gamepad is dereferenced without a check, so one must be connected.
    /// The GetGamePad call can itself start SetConfiguration the first time, which is why
    /// GetGamePad sets configSet before loading.
    /// </summary>
    protected ButtonControl GetGamepadButton(GamepadButtons button)
    {
        Gamepad gamepad = GetGamePad();
        switch (button)
        {
            case GamepadButtons.D_UP:
                return gamepad.dpad.up;

            case GamepadButtons.D_DOWN:
                return gamepad.dpad.down;

            case GamepadButtons.D_LEFT:
                return gamepad.dpad.left;

            case GamepadButtons.D_RIGHT:
                return gamepad.dpad.right;

            // J_ values map to directions of the left stick, the J_…2 values to the right stick;
            // ButtonAxis later recognises exactly these eight controls as analogue.
            case GamepadButtons.J_UP:
                return gamepad.leftStick.up;

            case GamepadButtons.J_DOWN:
                return gamepad.leftStick.down;

            case GamepadButtons.J_LEFT:
                return gamepad.leftStick.left;

            case GamepadButtons.J_RIGHT:
                return gamepad.leftStick.right;

            case GamepadButtons.J_UP2:
                return gamepad.rightStick.up;

            case GamepadButtons.J_DOWN2:
                return gamepad.rightStick.down;

            case GamepadButtons.J_LEFT2:
                return gamepad.rightStick.left;

            case GamepadButtons.J_RIGHT2:
                return gamepad.rightStick.right;

            case GamepadButtons.BUTTONNORTH:
                return gamepad.buttonNorth;

            case GamepadButtons.BUTTONSOUTH:
                return gamepad.buttonSouth;

            case GamepadButtons.BUTTONWEST:
                return gamepad.buttonWest;

            case GamepadButtons.BUTTONEAST:
                return gamepad.buttonEast;
            
            case GamepadButtons.START:
                return gamepad.startButton;

            case GamepadButtons.SELECT:
                return gamepad.selectButton;

            case GamepadButtons.SHOULDERLEFT:
                return gamepad.leftShoulder;

            // Triggers are returned as button controls, so an action bound to one behaves as a
            // digital press past the control's press point.
            case GamepadButtons.TRIGGERLEFT:
                return gamepad.leftTrigger;

            case GamepadButtons.SHOULDERRIGHT:
                return gamepad.rightShoulder;

            case GamepadButtons.TRIGGERRIGHT:
                return gamepad.rightTrigger;

            case GamepadButtons.STICKLEFT:
                return gamepad.leftStickButton;

            case GamepadButtons.STICKRIGHT:
                return gamepad.rightStickButton;

            case GamepadButtons.INVALID:
                return null;

            default:
                // An unlisted enum value, including one added later without a case, silently binds
                // to the right stick button rather than to null.
                return gamepad.rightStickButton;
        }
    }
    
    /// <summary>
    /// Reports whether the action's button went down this frame on either binding. Null controls
    /// are skipped, and without a gamepad the result is false. Only the listed MLPAction values
    /// have cases, and any other value returns false. changeAccount and the second-direction
    /// bindings are read only under ANY.
    /// </summary>
    public override bool GetButtonDown(MLPAction mlpAction)
    {
        bool act = false;

        Gamepad gamepad = GetGamePad();
        if (gamepad != null)
        {
            switch (mlpAction)
            {
                case MLPAction.UP:
                    act = false;
                    // Each line ORs one binding into act only when its control exists. Example:
                    // primary up pressed this frame and secondary up null gives true, then stays
                    // true because the second line keeps act unchanged.
                    act = primaryConfiguration.up != null ? act || primaryConfiguration.up.wasPressedThisFrame : act;
                    act = secondaryConfiguration.up != null ? act || secondaryConfiguration.up.wasPressedThisFrame : act;

                    break;

                case MLPAction.DOWN:
                    act = false;
                    act = primaryConfiguration.down != null ? act || primaryConfiguration.down.wasPressedThisFrame : act;
                    act = secondaryConfiguration.down != null ? act || secondaryConfiguration.down.wasPressedThisFrame : act;

                    break;

                case MLPAction.LEFT:
                    act = false;
                    act = primaryConfiguration.left != null ? act ||  primaryConfiguration.left.wasPressedThisFrame : act;
                    act = secondaryConfiguration.left != null ? act ||  secondaryConfiguration.left.wasPressedThisFrame : act;
                    break;

                case MLPAction.RIGHT:
                    act = false;
                    act = primaryConfiguration.right != null ? act ||  primaryConfiguration.right.wasPressedThisFrame : act;
                    act = secondaryConfiguration.right != null ? act ||  secondaryConfiguration.right.wasPressedThisFrame : act;
                    break;

                case MLPAction.JUMP:
                    act = false;
                    act = primaryConfiguration.jump != null ? act ||  primaryConfiguration.jump.wasPressedThisFrame : act;
                    act = secondaryConfiguration.jump != null ? act ||  secondaryConfiguration.jump.wasPressedThisFrame : act;
                    break;

                case MLPAction.INTERACT:
                    act = false;
                    act = primaryConfiguration.interact != null ? act ||  primaryConfiguration.interact.wasPressedThisFrame : act;
                    act = secondaryConfiguration.interact != null ? act ||  secondaryConfiguration.interact.wasPressedThisFrame : act;
                    break;
                
                case MLPAction.BACK:
                    act = false;
                    act = primaryConfiguration.back != null ? act ||  primaryConfiguration.back.wasPressedThisFrame : act;
                    act = secondaryConfiguration.back != null ? act ||  secondaryConfiguration.back.wasPressedThisFrame : act;
                    break;
                
                case MLPAction.SELECT:
                    act = false;
                    act = primaryConfiguration.select != null ? act ||  primaryConfiguration.select.wasPressedThisFrame : act;
                    act = secondaryConfiguration.select != null ? act ||  secondaryConfiguration.select.wasPressedThisFrame : act;
                    break;

                case MLPAction.PAUSE:
                    act = false;
                    act = primaryConfiguration.pause != null ? act ||  primaryConfiguration.pause.wasPressedThisFrame : act;
                    act = secondaryConfiguration.pause != null ? act ||  secondaryConfiguration.pause.wasPressedThisFrame : act;
                    break;
                
                case MLPAction.MENULEFT:
                    act = false;
                    act = primaryConfiguration.menuLeft != null ? act ||  primaryConfiguration.menuLeft.wasPressedThisFrame : act;
                    act = secondaryConfiguration.menuLeft != null ? act ||  secondaryConfiguration.menuLeft.wasPressedThisFrame : act;
                    break;
                
                case MLPAction.MENURIGHT:
                    act = false;
                    act = primaryConfiguration.menuRight != null ? act ||  primaryConfiguration.menuRight.wasPressedThisFrame : act;
                    act = secondaryConfiguration.menuRight != null ? act ||  secondaryConfiguration.menuRight.wasPressedThisFrame : act;
                    break;
                
                case MLPAction.EQUIPMENT:
                    act = false;
                    act = primaryConfiguration.equipment != null ? act ||  primaryConfiguration.equipment.wasPressedThisFrame : act;
                    act = secondaryConfiguration.equipment != null ? act ||  secondaryConfiguration.equipment.wasPressedThisFrame : act;
                    break;
                
                case MLPAction.DELETE_ITEM:
                    act = false;
                    act = primaryConfiguration.deleteItem != null ? act ||  primaryConfiguration.deleteItem.wasPressedThisFrame : act;
                    act = secondaryConfiguration.deleteItem != null ? act ||  secondaryConfiguration.deleteItem.wasPressedThisFrame : act;
                    break;
                
                // ORs all 18 actions across both bindings. When a control is null the ternary
                // yields act itself, and act |= act leaves it as it was. Example: everything idle
                // except a d-pad down press on the secondary binding turns act true at that line,
                // and it stays true to the end.
                case MLPAction.ANY:
                    act = false;
                    act |= primaryConfiguration.up != null ?  primaryConfiguration.up.wasPressedThisFrame : act;
                    act |= secondaryConfiguration.up != null ?  secondaryConfiguration.up.wasPressedThisFrame : act;
                    
                    act |= primaryConfiguration.down != null ?  primaryConfiguration.down.wasPressedThisFrame : act;
                    act |= secondaryConfiguration.down != null ?  secondaryConfiguration.down.wasPressedThisFrame : act;
                    
                    act |= primaryConfiguration.left != null ?  primaryConfiguration.left.wasPressedThisFrame : act;
                    act |= secondaryConfiguration.left != null ?  secondaryConfiguration.left.wasPressedThisFrame : act;
                    
                    act |= primaryConfiguration.right != null ?  primaryConfiguration.right.wasPressedThisFrame : act;
                    act |= secondaryConfiguration.right != null ?  secondaryConfiguration.right.wasPressedThisFrame : act;
                    
                    act |= primaryConfiguration.jump != null ?  primaryConfiguration.jump.wasPressedThisFrame : act;
                    act |= secondaryConfiguration.jump != null ?  secondaryConfiguration.jump.wasPressedThisFrame : act;

                    act |= primaryConfiguration.back != null ?  primaryConfiguration.back.wasPressedThisFrame : act;
                    act |= secondaryConfiguration.back != null ?  secondaryConfiguration.back.wasPressedThisFrame : act;
                    
                    act |= primaryConfiguration.select != null ?  primaryConfiguration.select.wasPressedThisFrame : act;
                    act |= secondaryConfiguration.select != null ?  secondaryConfiguration.select.wasPressedThisFrame : act;

                    act |= primaryConfiguration.interact != null ?  primaryConfiguration.interact.wasPressedThisFrame : act;
                    act |= secondaryConfiguration.interact != null ?  secondaryConfiguration.interact.wasPressedThisFrame : act;

                    act |= primaryConfiguration.pause != null ?  primaryConfiguration.pause.wasPressedThisFrame : act;
                    act |= secondaryConfiguration.pause != null ?  secondaryConfiguration.pause.wasPressedThisFrame : act;
                    
                    act |= primaryConfiguration.menuLeft != null ?  primaryConfiguration.menuLeft.wasPressedThisFrame : act;
                    act |= secondaryConfiguration.menuLeft != null ?  secondaryConfiguration.menuLeft.wasPressedThisFrame : act;

                    act |= primaryConfiguration.menuRight != null ?  primaryConfiguration.menuRight.wasPressedThisFrame : act;
                    act |= secondaryConfiguration.menuRight != null ?  secondaryConfiguration.menuRight.wasPressedThisFrame : act;

                    act |= primaryConfiguration.deleteItem != null ?  primaryConfiguration.deleteItem.wasPressedThisFrame : act;
                    act |= secondaryConfiguration.deleteItem != null ?  secondaryConfiguration.deleteItem.wasPressedThisFrame : act;
                    
                    act |= primaryConfiguration.equipment != null ?  primaryConfiguration.equipment.wasPressedThisFrame : act;
                    act |= secondaryConfiguration.equipment != null ?  secondaryConfiguration.equipment.wasPressedThisFrame : act;
                    
                    act |= primaryConfiguration.changeAccount != null ?  primaryConfiguration.changeAccount.wasPressedThisFrame : act;
                    act |= secondaryConfiguration.changeAccount != null ?  secondaryConfiguration.changeAccount.wasPressedThisFrame : act;
                    
                    act |= primaryConfiguration.up2 != null ?  primaryConfiguration.up2.wasPressedThisFrame : act;
                    act |= secondaryConfiguration.up2 != null ?  secondaryConfiguration.up2.wasPressedThisFrame : act;
                    
                    act |= primaryConfiguration.down2 != null ?  primaryConfiguration.down2.wasPressedThisFrame : act;
                    act |= secondaryConfiguration.down2 != null ?  secondaryConfiguration.down2.wasPressedThisFrame : act;
                    
                    act |= primaryConfiguration.left2 != null ?  primaryConfiguration.left2.wasPressedThisFrame : act;
                    act |= secondaryConfiguration.left2 != null ?  secondaryConfiguration.left2.wasPressedThisFrame : act;
                    
                    act |= primaryConfiguration.right2 != null ?  primaryConfiguration.right2.wasPressedThisFrame : act;
                    act |= secondaryConfiguration.right2 != null ?  secondaryConfiguration.right2.wasPressedThisFrame : act;

                    break;
            }
        }

        return act;
    }

    /// <summary>
    /// Same layout as GetButtonDown but using wasReleasedThisFrame, so it is true only on the frame
    /// a bound control goes back up; null controls and a missing gamepad give false.
    /// </summary>
    public override bool GetButtonUp(MLPAction mlpAction)
    {
        bool act = false;

        Gamepad gamepad = GetGamePad();
        if (gamepad != null)
        {
            switch (mlpAction)
            {
                case MLPAction.UP:
                    act = false;
                    // A shared button, such as south for both jump and select, reports a release
                    // for both actions on the same frame.
                    act = primaryConfiguration.up != null ? act || primaryConfiguration.up.wasReleasedThisFrame : act;
                    act = secondaryConfiguration.up != null ? act || secondaryConfiguration.up.wasReleasedThisFrame : act;

                    break;

                case MLPAction.DOWN:
                    act = false;
                    act = primaryConfiguration.down != null ? act || primaryConfiguration.down.wasReleasedThisFrame : act;
                    act = secondaryConfiguration.down != null ? act || secondaryConfiguration.down.wasReleasedThisFrame : act;

                    break;

                case MLPAction.LEFT:
                    act = false;
                    act = primaryConfiguration.left != null ? act || primaryConfiguration.left.wasReleasedThisFrame : act;
                    act = secondaryConfiguration.left != null ? act || secondaryConfiguration.left.wasReleasedThisFrame : act;
                    break;

                case MLPAction.RIGHT:
                    act = false;
                    act = primaryConfiguration.right != null ? act || primaryConfiguration.right.wasReleasedThisFrame : act;
                    act = secondaryConfiguration.right != null ? act || secondaryConfiguration.right.wasReleasedThisFrame : act;
                    break;

                case MLPAction.JUMP:
                    act = false;
                    act = primaryConfiguration.jump != null ? act || primaryConfiguration.jump.wasReleasedThisFrame : act;
                    act = secondaryConfiguration.jump != null ? act || secondaryConfiguration.jump.wasReleasedThisFrame : act;
                    break;

                case MLPAction.INTERACT:
                    act = false;
                    act = primaryConfiguration.interact != null ? act || primaryConfiguration.interact.wasReleasedThisFrame : act;
                    act = secondaryConfiguration.interact != null ? act || secondaryConfiguration.interact.wasReleasedThisFrame : act;
                    break;
                
                case MLPAction.BACK:
                    act = false;
                    act = primaryConfiguration.back != null ? act || primaryConfiguration.back.wasReleasedThisFrame : act;
                    act = secondaryConfiguration.back != null ? act || secondaryConfiguration.back.wasReleasedThisFrame : act;
                    break;
                
                case MLPAction.SELECT:
                    act = false;
                    act = primaryConfiguration.select != null ? act || primaryConfiguration.select.wasReleasedThisFrame : act;
                    act = secondaryConfiguration.select != null ? act || secondaryConfiguration.select.wasReleasedThisFrame : act;
                    break;

                case MLPAction.PAUSE:
                    act = false;
                    act = primaryConfiguration.pause != null ? act || primaryConfiguration.pause.wasReleasedThisFrame : act;
                    act = secondaryConfiguration.pause != null ? act || secondaryConfiguration.pause.wasReleasedThisFrame : act;
                    break;
                
                case MLPAction.MENULEFT:
                    act = false;
                    act = primaryConfiguration.menuLeft != null ? act || primaryConfiguration.menuLeft.wasReleasedThisFrame : act;
                    act = secondaryConfiguration.menuLeft != null ? act || secondaryConfiguration.menuLeft.wasReleasedThisFrame : act;
                    break;
                
                case MLPAction.MENURIGHT:
                    act = false;
                    act = primaryConfiguration.menuRight != null ? act || primaryConfiguration.menuRight.wasReleasedThisFrame : act;
                    act = secondaryConfiguration.menuRight != null ? act || secondaryConfiguration.menuRight.wasReleasedThisFrame : act;
                    break;
                
                case MLPAction.EQUIPMENT:
                    act = false;
                    act = primaryConfiguration.equipment != null ? act || primaryConfiguration.equipment.wasReleasedThisFrame : act;
                    act = secondaryConfiguration.equipment != null ? act || secondaryConfiguration.equipment.wasReleasedThisFrame : act;
                    break;
                
                case MLPAction.DELETE_ITEM:
                    act = false;
                    act = primaryConfiguration.deleteItem != null ? act || primaryConfiguration.deleteItem.wasReleasedThisFrame : act;
                    act = secondaryConfiguration.deleteItem != null ? act || secondaryConfiguration.deleteItem.wasReleasedThisFrame : act;
                    break;
                
                // True if any bound control in either map was released this frame, using the same
                // null-skipping OR as GetButtonDown.
                case MLPAction.ANY:
                    act = false;
                    act |= primaryConfiguration.up != null ?  primaryConfiguration.up.wasReleasedThisFrame : act;
                    act |= secondaryConfiguration.up != null ?  secondaryConfiguration.up.wasReleasedThisFrame : act;
                    
                    act |= primaryConfiguration.down != null ?  primaryConfiguration.down.wasReleasedThisFrame : act;
                    act |= secondaryConfiguration.down != null ?  secondaryConfiguration.down.wasReleasedThisFrame : act;
                    
                    act |= primaryConfiguration.left != null ?  primaryConfiguration.left.wasReleasedThisFrame : act;
                    act |= secondaryConfiguration.left != null ?  secondaryConfiguration.left.wasReleasedThisFrame : act;
                    
                    act |= primaryConfiguration.right != null ?  primaryConfiguration.right.wasReleasedThisFrame : act;
                    act |= secondaryConfiguration.right != null ?  secondaryConfiguration.right.wasReleasedThisFrame : act;
                    
                    act |= primaryConfiguration.jump != null ?  primaryConfiguration.jump.wasReleasedThisFrame : act;
                    act |= secondaryConfiguration.jump != null ?  secondaryConfiguration.jump.wasReleasedThisFrame : act;

                    act |= primaryConfiguration.back != null ?  primaryConfiguration.back.wasReleasedThisFrame : act;
                    act |= secondaryConfiguration.back != null ?  secondaryConfiguration.back.wasReleasedThisFrame : act;
                    
                    act |= primaryConfiguration.select != null ?  primaryConfiguration.select.wasReleasedThisFrame : act;
                    act |= secondaryConfiguration.select != null ?  secondaryConfiguration.select.wasReleasedThisFrame : act;

                    act |= primaryConfiguration.interact != null ?  primaryConfiguration.interact.wasReleasedThisFrame : act;
                    act |= secondaryConfiguration.interact != null ?  secondaryConfiguration.interact.wasReleasedThisFrame : act;

                    act |= primaryConfiguration.pause != null ?  primaryConfiguration.pause.wasReleasedThisFrame : act;
                    act |= secondaryConfiguration.pause != null ?  secondaryConfiguration.pause.wasReleasedThisFrame : act;
                    
                    act |= primaryConfiguration.menuLeft != null ?  primaryConfiguration.menuLeft.wasReleasedThisFrame : act;
                    act |= secondaryConfiguration.menuLeft != null ?  secondaryConfiguration.menuLeft.wasReleasedThisFrame : act;

                    act |= primaryConfiguration.menuRight != null ?  primaryConfiguration.menuRight.wasReleasedThisFrame : act;
                    act |= secondaryConfiguration.menuRight != null ?  secondaryConfiguration.menuRight.wasReleasedThisFrame : act;

                    act |= primaryConfiguration.deleteItem != null ?  primaryConfiguration.deleteItem.wasReleasedThisFrame : act;
                    act |= secondaryConfiguration.deleteItem != null ?  secondaryConfiguration.deleteItem.wasReleasedThisFrame : act;
                    
                    act |= primaryConfiguration.equipment != null ?  primaryConfiguration.equipment.wasReleasedThisFrame : act;
                    act |= secondaryConfiguration.equipment != null ?  secondaryConfiguration.equipment.wasReleasedThisFrame : act;
                    
                    act |= primaryConfiguration.changeAccount != null ?  primaryConfiguration.changeAccount.wasReleasedThisFrame : act;
                    act |= secondaryConfiguration.changeAccount != null ?  secondaryConfiguration.changeAccount.wasReleasedThisFrame : act;
                    
                    act |= primaryConfiguration.up2 != null ?  primaryConfiguration.up2.wasReleasedThisFrame : act;
                    act |= secondaryConfiguration.up2 != null ?  secondaryConfiguration.up2.wasReleasedThisFrame : act;
                    
                    act |= primaryConfiguration.down2 != null ?  primaryConfiguration.down2.wasReleasedThisFrame : act;
                    act |= secondaryConfiguration.down2 != null ?  secondaryConfiguration.down2.wasReleasedThisFrame : act;
                    
                    act |= primaryConfiguration.left2 != null ?  primaryConfiguration.left2.wasReleasedThisFrame : act;
                    act |= secondaryConfiguration.left2 != null ?  secondaryConfiguration.left2.wasReleasedThisFrame : act;
                    
                    act |= primaryConfiguration.right2 != null ?  primaryConfiguration.right2.wasReleasedThisFrame : act;
                    act |= secondaryConfiguration.right2 != null ?  secondaryConfiguration.right2.wasReleasedThisFrame : act;

                    break;
            }
        }

        return act;
    }

    /// <summary>
    /// Held-state version of the same query: isPressed stays true every frame a control is past its
    /// press point. A stick direction therefore counts as held for as long as it is tilted far
    /// enough.
    /// </summary>
    public override bool GetButton(MLPAction mlpAction)
    {
        bool act = false;

        Gamepad gamepad = GetGamePad();
        if (gamepad != null)
        {
            switch (mlpAction)
            {
                case MLPAction.UP:
                    act = false;
                    // Both bindings are checked, so holding the left stick up or the d-pad up by
                    // default both report UP.
                    act = primaryConfiguration.up != null ? act || primaryConfiguration.up.isPressed : act;
                    act = secondaryConfiguration.up != null ? act || secondaryConfiguration.up.isPressed : act;

                    break;

                case MLPAction.DOWN:
                    act = false;
                    act = primaryConfiguration.down != null ? act || primaryConfiguration.down.isPressed : act;
                    act = secondaryConfiguration.down != null ? act || secondaryConfiguration.down.isPressed : act;

                    break;

                case MLPAction.LEFT:
                    act = false;
                    act = primaryConfiguration.left != null ? act || primaryConfiguration.left.isPressed : act;
                    act = secondaryConfiguration.left != null ? act || secondaryConfiguration.left.isPressed : act;
                    break;

                case MLPAction.RIGHT:
                    act = false;
                    act = primaryConfiguration.right != null ? act || primaryConfiguration.right.isPressed : act;
                    act = secondaryConfiguration.right != null ? act || secondaryConfiguration.right.isPressed : act;
                    break;

                case MLPAction.JUMP:
                    act = false;
                    act = primaryConfiguration.jump != null ? act || primaryConfiguration.jump.isPressed : act;
                    act = secondaryConfiguration.jump != null ? act || secondaryConfiguration.jump.isPressed : act;
                    break;

                case MLPAction.INTERACT:
                    act = false;
                    act = primaryConfiguration.interact != null ? act || primaryConfiguration.interact.isPressed : act;
                    act = secondaryConfiguration.interact != null ? act || secondaryConfiguration.interact.isPressed : act;
                    break;
                
                case MLPAction.BACK:
                    act = false;
                    act = primaryConfiguration.back != null ? act || primaryConfiguration.back.isPressed : act;
                    act = secondaryConfiguration.back != null ? act || secondaryConfiguration.back.isPressed : act;
                    break;
                
                case MLPAction.SELECT:
                    act = false;
                    act = primaryConfiguration.select != null ? act || primaryConfiguration.select.isPressed : act;
                    act = secondaryConfiguration.select != null ? act || secondaryConfiguration.select.isPressed : act;
                    break;

                case MLPAction.PAUSE:
                    act = false;
                    act = primaryConfiguration.pause != null ? act || primaryConfiguration.pause.isPressed : act;
                    act = secondaryConfiguration.pause != null ? act || secondaryConfiguration.pause.isPressed : act;
                    break;
                
                case MLPAction.MENULEFT:
                    act = false;
                    act = primaryConfiguration.menuLeft != null ? act || primaryConfiguration.menuLeft.isPressed : act;
                    act = secondaryConfiguration.menuLeft != null ? act || secondaryConfiguration.menuLeft.isPressed : act;
                    break;
                
                case MLPAction.MENURIGHT:
                    act = false;
                    act = primaryConfiguration.menuRight != null ? act || primaryConfiguration.menuRight.isPressed : act;
                    act = secondaryConfiguration.menuRight != null ? act || secondaryConfiguration.menuRight.isPressed : act;
                    break;
                
                case MLPAction.EQUIPMENT:
                    act = false;
                    act = primaryConfiguration.equipment != null ? act || primaryConfiguration.equipment.isPressed : act;
                    act = secondaryConfiguration.equipment != null ? act || secondaryConfiguration.equipment.isPressed : act;
                    break;
                
                case MLPAction.DELETE_ITEM:
                    act = false;
                    act = primaryConfiguration.deleteItem != null ? act || primaryConfiguration.deleteItem.isPressed : act;
                    act = secondaryConfiguration.deleteItem != null ? act || secondaryConfiguration.deleteItem.isPressed : act;
                    break;
                
                // True while any bound control in either map is held, which includes resting stick
                // directions only once they pass their press point.
                case MLPAction.ANY:
                    act = false;
                    act |= primaryConfiguration.up != null ?  primaryConfiguration.up.isPressed : act;
                    act |= secondaryConfiguration.up != null ?  secondaryConfiguration.up.isPressed : act;
                    
                    act |= primaryConfiguration.down != null ?  primaryConfiguration.down.isPressed : act;
                    act |= secondaryConfiguration.down != null ?  secondaryConfiguration.down.isPressed : act;
                    
                    act |= primaryConfiguration.left != null ?  primaryConfiguration.left.isPressed : act;
                    act |= secondaryConfiguration.left != null ?  secondaryConfiguration.left.isPressed : act;
                    
                    act |= primaryConfiguration.right != null ?  primaryConfiguration.right.isPressed : act;
                    act |= secondaryConfiguration.right != null ?  secondaryConfiguration.right.isPressed : act;
                    
                    act |= primaryConfiguration.jump != null ?  primaryConfiguration.jump.isPressed : act;
                    act |= secondaryConfiguration.jump != null ?  secondaryConfiguration.jump.isPressed : act;

                    act |= primaryConfiguration.back != null ?  primaryConfiguration.back.isPressed : act;
                    act |= secondaryConfiguration.back != null ?  secondaryConfiguration.back.isPressed : act;
                    
                    act |= primaryConfiguration.select != null ?  primaryConfiguration.select.isPressed : act;
                    act |= secondaryConfiguration.select != null ?  secondaryConfiguration.select.isPressed : act;

                    act |= primaryConfiguration.interact != null ?  primaryConfiguration.interact.isPressed : act;
                    act |= secondaryConfiguration.interact != null ?  secondaryConfiguration.interact.isPressed : act;

                    act |= primaryConfiguration.pause != null ?  primaryConfiguration.pause.isPressed : act;
                    act |= secondaryConfiguration.pause != null ?  secondaryConfiguration.pause.isPressed : act;
                    
                    act |= primaryConfiguration.menuLeft != null ?  primaryConfiguration.menuLeft.isPressed : act;
                    act |= secondaryConfiguration.menuLeft != null ?  secondaryConfiguration.menuLeft.isPressed : act;

                    act |= primaryConfiguration.menuRight != null ?  primaryConfiguration.menuRight.isPressed : act;
                    act |= secondaryConfiguration.menuRight != null ?  secondaryConfiguration.menuRight.isPressed : act;

                    act |= primaryConfiguration.deleteItem != null ?  primaryConfiguration.deleteItem.isPressed : act;
                    act |= secondaryConfiguration.deleteItem != null ?  secondaryConfiguration.deleteItem.isPressed : act;
                    
                    act |= primaryConfiguration.equipment != null ?  primaryConfiguration.equipment.isPressed : act;
                    act |= secondaryConfiguration.equipment != null ?  secondaryConfiguration.equipment.isPressed : act;
                    
                    act |= primaryConfiguration.changeAccount != null ?  primaryConfiguration.changeAccount.isPressed : act;
                    act |= secondaryConfiguration.changeAccount != null ?  secondaryConfiguration.changeAccount.isPressed : act;
                    
                    act |= primaryConfiguration.up2 != null ?  primaryConfiguration.up2.isPressed : act;
                    act |= secondaryConfiguration.up2 != null ?  secondaryConfiguration.up2.isPressed : act;
                    
                    act |= primaryConfiguration.down2 != null ?  primaryConfiguration.down2.isPressed : act;
                    act |= secondaryConfiguration.down2 != null ?  secondaryConfiguration.down2.isPressed : act;
                    
                    act |= primaryConfiguration.left2 != null ?  primaryConfiguration.left2.isPressed : act;
                    act |= secondaryConfiguration.left2 != null ?  secondaryConfiguration.left2.isPressed : act;
                    
                    act |= primaryConfiguration.right2 != null ?  primaryConfiguration.right2.isPressed : act;
                    act |= secondaryConfiguration.right2 != null ?  secondaryConfiguration.right2.isPressed : act;
                    break;
            }
        }

        return act;
    }

    /// <summary>
    /// Gives the analogue strength behind a bound control. For one of the eight stick directions it
    /// returns the absolute value of that stick's matching axis; for anything else it returns 1.
    /// Example: left stick at (0.3, -0.8) with down bound gives |-0.8| = 0.8, while a d-pad or face
    /// button gives 1. Controls are compared by reference with those of the current gamepad, so a
    /// control from another device also yields 1.
    /// </summary>
    private float ButtonAxis(ButtonControl button)
    {
        Gamepad gamepad = GetGamePad();
        float axis = 1f;

        if (button == gamepad.leftStick.up || button == gamepad.leftStick.down)
        {
            // The absolute value drops the sign, because GetAxis applies +1 or -1 itself depending
            // on which direction was pressed.
            axis = Mathf.Abs(gamepad.leftStick.ReadValue().y);
        }
        else if (button == gamepad.leftStick.right || button == gamepad.leftStick.left)
        {
            axis = Mathf.Abs(gamepad.leftStick.ReadValue().x);
        }
        else if (button == gamepad.rightStick.up || button == gamepad.rightStick.down)
        {
            axis = Mathf.Abs(gamepad.rightStick.ReadValue().y);
        }
        else if (button == gamepad.rightStick.right || button == gamepad.rightStick.left)
        {
            axis = Mathf.Abs(gamepad.rightStick.ReadValue().x);
        }

        return axis;
    }

    /// <summary>
    /// Builds a movement vector on the XZ plane, with z from up and down and x from right and left.
    /// Within each axis the first pressed control wins, in the order primary positive, secondary
    /// positive, primary negative, secondary negative, so holding up and down together gives +z.
    /// Primary up, down, left and right are read without a null check, so they must hold a control;
    /// the secondary ones may be null.
    /// </summary>
    public override Vector3 GetAxis()
    {
        Vector3 axis = Vector3.zero;

        // Without a gamepad both components stay zero and the zero vector is returned.
        if (GetGamePad() != null)
        {
            //Forward and Backwards
            if (primaryConfiguration.up.isPressed)
            {
                // The strength comes from ButtonAxis: a partly tilted stick gives its axis value,
                // while a d-pad press gives 1.
                axis.z = 1 * ButtonAxis(primaryConfiguration.up);
            }
            else if (secondaryConfiguration.up != null && secondaryConfiguration.up.isPressed)
            {
                axis.z = 1 * ButtonAxis(secondaryConfiguration.up);
            }
            else if (primaryConfiguration.down.isPressed)
            {
                axis.z = -1 * ButtonAxis(primaryConfiguration.down);
            }
            else if (secondaryConfiguration.down != null && secondaryConfiguration.down.isPressed)
            {
                axis.z = -1 * ButtonAxis(secondaryConfiguration.down);
            }

            //Left and Right
           if (primaryConfiguration.right.isPressed)
            {
                axis.x = 1 * ButtonAxis(primaryConfiguration.right);
            }
            else if (secondaryConfiguration.right != null && secondaryConfiguration.right.isPressed)
            {
                axis.x = 1 * ButtonAxis(secondaryConfiguration.right);
            }
            else if (primaryConfiguration.left.isPressed)
            {
                axis.x = -1 * ButtonAxis(primaryConfiguration.left);
            }
            else if (secondaryConfiguration.left != null && secondaryConfiguration.left.isPressed)
            {
                axis.x = -1 * ButtonAxis(secondaryConfiguration.left);
            }
        }

        // Caps the length at 1 without shrinking shorter vectors. Example: d-pad up and right give
        // (1,0,1), of length √2 ≈ 1.414, normalized to about (0.707,0,0.707), so a diagonal is no
        // faster than a straight move. A vector such as (0.6,0,0.6), of length ≈ 0.85, passes
        // unchanged.
        axis = 1 < axis.magnitude ? axis.normalized : axis;
        return axis;
    }

    /// <summary>
    /// Same logic as GetAxis for the second-direction actions up2, down2, left2 and right2, which
    /// default to the right stick. The same rule holds: the primary ones must be non-null, and the
    /// secondary ones are null-checked.
    /// </summary>
    public override Vector3 GetRightAxis()
    {
        Vector3 axis = Vector3.zero;

        if (GetGamePad() != null)
        {
            //forward and backwards
            if (primaryConfiguration.up2.isPressed)
            {
                axis.z = 1 * ButtonAxis(primaryConfiguration.up2);
            }
            else if (secondaryConfiguration.up2 != null && secondaryConfiguration.up2.isPressed)
            {
                axis.z = 1 * ButtonAxis(secondaryConfiguration.up2);
            }
            else if (primaryConfiguration.down2.isPressed)
            {
                axis.z = -1 * ButtonAxis(primaryConfiguration.down2);
            }
            else if (secondaryConfiguration.down2 != null && secondaryConfiguration.down2.isPressed)
            {
                axis.z = -1 * ButtonAxis(secondaryConfiguration.down2);
            }
            
            //Left and right
           if (primaryConfiguration.right2.isPressed)
            {
                axis.x = 1 * ButtonAxis(primaryConfiguration.right2);
            }
            else if (secondaryConfiguration.right2 != null && secondaryConfiguration.right2.isPressed)
            {
                axis.x = 1 * ButtonAxis(secondaryConfiguration.right2);
            }
            else if (primaryConfiguration.left2.isPressed)
            {
                axis.x = -1 * ButtonAxis(primaryConfiguration.left2);
            }
            else if (secondaryConfiguration.left2 != null && secondaryConfiguration.left2.isPressed)
            {
                axis.x = -1 * ButtonAxis(secondaryConfiguration.left2);
            }
        }

        // Same length cap as GetAxis, so right-stick diagonals also stay within 1.
        axis = 1 < axis.magnitude ? axis.normalized : axis;
        return axis;
    }

    /// <summary>
    /// Starts rumble at the given motor speeds after stopping any current one, then schedules
    /// StopVibration after duration through the shared async helper. Each call schedules its own
    /// stop. The scheduled stop acts on whichever gamepad is current when it fires.
    /// </summary>
    public override void Vibrate(float duration, float lowFrequency, float highFrequency)
    {
        StopVibration();
        Gamepad gamepad = GetGamePad();
        if (gamepad != null)
        {
            // SetMotorSpeeds takes the low- and high-frequency motor speeds, normally in the range
            // 0 to 1.
            gamepad.SetMotorSpeeds(lowFrequency, highFrequency);
        }

        NonPersistentSingleton<BaseSystem>.Get().asyncUtils.DelayedAction(() =>
        {
            StopVibration();
        }, duration, true);
    }

    /// <summary>
    /// Zeroes both motors on the current gamepad; without a gamepad it does nothing.
    /// </summary>
    public override void StopVibration()
    {
        Gamepad gamepad = GetGamePad();
        if (gamepad != null)
        {
            gamepad.SetMotorSpeeds(0,0);
        }
    }

    /// <summary>
    /// Wraps the base lookup so the bindings stay tied to the active device. A new deviceId clears
    /// configSet, and an unset flag triggers SetConfiguration. Without a gamepad nothing is loaded
    /// and null is returned, so callers must check the result.
    /// </summary>
    protected override Gamepad GetGamePad()
    {
        Gamepad gamepad = base.GetGamePad();
        if (gamepad != null)
        {
            // Comparing ids means unplugging one pad and using another rebuilds every control
            // against the new device.
            if (gamepad.deviceId != gamepadID)
            {
                gamepadID = gamepad.deviceId;
                configSet = false;
            }

            if (!configSet)
            {
                // Set before SetConfiguration because that call resolves controls through
                // GetGamepadButton, which calls back into this method; setting it afterwards would
                // start the load again on every nested call and recurse without end.
                configSet = true;
                SetConfiguration(gamepad);
            }
        }

        return gamepad;
    }
    
    
    //region EVENTS
    public void Handle(Event_GetGamepadButtonsMap args)
    {
        // Only an instance whose index is 0 fills the event; any other instance leaves it
        // untouched. The bindings are loaded first if needed, then their entries are copied into
        // the event's dictionaries. Add throws if those dictionaries already hold an action, so
        // they must arrive empty.
        if (index == 0)
        {
            if (!configSet)
            {
                // Called only for its side effect of loading the bindings; if no gamepad is
                // connected, nothing is loaded.
                GetGamePad();
            }
            
            // Copying entries, rather than handing over the dictionaries, keeps edits made by the
            // receiver from changing the live maps.
            foreach (var key in primaryConfiguration.currentConfig.Keys)
            {
                args.primaryConfig.Add(key, primaryConfiguration.currentConfig[key]);
            }
        
            foreach (var key in secondaryConfiguration.currentConfig.Keys)
            {
                args.secondaryConfig.Add(key, secondaryConfiguration.currentConfig[key]);
            }
        }
    }
    
    public void Handle(Event_ResetDefaultGamepadControls args)
    {
        // Only the instance whose index is 0 resets. It applies the defaults on the current
        // gamepad and announces the new maps without saving; a later Event_SaveGamepadControls is
        // what persists them. A gamepad must be connected, because the default methods read its
        // controls directly. configSet stays true, so the defaults remain in effect until a device
        // change or a save.
        if (index == 0)
        {
            SetDefaultControlValues(GetGamePad());

            NonPersistentSingleton<BaseSystem>.Get().eventManager.Raise(new Event_GamepadRemapFinished(primaryConfiguration.currentConfig, secondaryConfiguration.currentConfig));
        }
    }

    public void Handle(Event_SaveGamepadControls args)
    {
        // Only the instance whose index is 0 writes, so one save request produces one write to the
        // store.
        if (index == 0)
        {
            SaveConfig();
        }
    }

    /// <summary>
    /// Has no index check, so every registered instance drops its bindings and reloads them on its
    /// next GetGamePad. SaveConfig raises this event once its save finishes.
    /// </summary>
    public void Handle(Event_SetGamepadConfiguration args)
    {
        configSet = false;
    }
    
    protected override void OnDestroy()
    {
        // Base cleanup runs first, then the four handlers registered in Awake are removed from the
        // shared event manager.
        base.OnDestroy();
        
        NonPersistentSingleton<BaseSystem>.Get().eventManager.Unregister<Event_GetGamepadButtonsMap>(Handle);
        NonPersistentSingleton<BaseSystem>.Get().eventManager.Unregister<Event_ResetDefaultGamepadControls>(Handle);
        NonPersistentSingleton<BaseSystem>.Get().eventManager.Unregister<Event_SaveGamepadControls>(Handle);
        NonPersistentSingleton<BaseSystem>.Get().eventManager.Unregister<Event_SetGamepadConfiguration>(Handle);
    }
}
