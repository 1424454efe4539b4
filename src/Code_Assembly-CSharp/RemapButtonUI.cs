/*
 * Remap button component whose Awake caches the BaseSystem singleton, takes the stadia entry from
 * the platform manager's activeInPlatforms cast to PlatformNativeFunctionsStadia, and copies
 * buttonAction onto gamepadButtonUI, logging after each step. The coroutines each wait one frame,
 * and RegainingFocus then focuses the parent RemapControlsMenu.
 */
using System;
using System.Collections;
using Fenmetro;
using UnityEngine;

public class RemapButtonUI : MonoBehaviour
{
    public ConfigurationControlMap controlMap;

    public GamepadAction buttonAction;

    public StadiaHandler stadiaHandler;

    public StadiaGamepadRemapButtonsUI gamepadButtonUI;

    private PlatformNativeFunctionsStadia stadiaFunctions;

    private BaseSystem baseSystem;

    private bool buttonHasBeenInvalid;

    private bool buttonHasBeenAssigned;

    public event Action<GamepadAction, string> buttonRemapped;

    public void Awake()
    {
        baseSystem = NonPersistentSingleton<BaseSystem>.Get();
        Debug.Log("------------------------------BASESYSTEM ACQUIRED");
        // The explicit cast throws InvalidCastException if that entry is another type; the log
        // lines around it show which step was reached.
        stadiaFunctions = (PlatformNativeFunctionsStadia)baseSystem.platformNativeManager.activeInPlatforms[PlatformType.stadia];
        Debug.Log("------------------------------STADIA NATIVE FUNCTIONS ACQUIRED");
        gamepadButtonUI.buttonAction = buttonAction;
        Debug.Log("------------------------------BUTTONACTION ASSIGNED");
    }

    public void StartWaitingforInput()
    {
    }

    private IEnumerator WaitingForInput()
    {
        yield return null;
    }

    private IEnumerator RegainingFocus()
    {
        yield return null;
        GetComponentInParent<RemapControlsMenu>().Focus();
    }
}
