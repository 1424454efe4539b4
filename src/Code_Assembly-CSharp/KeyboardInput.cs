/*
 * Maps game actions to configurable keys on the Input System's current keyboard. Button queries
 * resolve an action to one KeyControl, or test every configured key for ANY, then apply a down,
 * released or held check. Axis queries combine four keys into an XZ vector limited to unit length.
 * With no keyboard or Key.None there is no control, so queries return false or zero.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;

public class KeyboardInput : MLPInput
{
    public Key up;
    public Key down;
    public Key left;
    public Key right;
    public Key jump;
    public Key interact;
    public Key select;
    public Key back;
    public Key pause;
    public Key menuLeft;
    public Key menuRight;
    public Key deleteItem;
    public Key equipment;
    public Key changeAccount;
    /// <summary>
    /// This second set of directions is read only by GetRightAxis and the ANY check; no single
    /// action maps to it.
    /// </summary>
    public Key up2;
    public Key down2;
    public Key left2;
    public Key right2;

    private KeyControl GetKey(MLPAction mlpAction)
    {
        switch (mlpAction)
        {
            case MLPAction.UP:
                return GetKey(up);
            case MLPAction.DOWN:
                return GetKey(down);
            case MLPAction.LEFT:
                return GetKey(left);
            case MLPAction.RIGHT:
                return GetKey(right);
            case MLPAction.JUMP:
                return GetKey(jump);
            case MLPAction.INTERACT:
                return GetKey(interact);
            case MLPAction.BACK:
                return GetKey(back);
            case MLPAction.SELECT:
                return GetKey(select);
            case MLPAction.PAUSE:
                return GetKey(pause);
            case MLPAction.MENULEFT:
                return GetKey(menuLeft);
            case MLPAction.MENURIGHT:
                return GetKey(menuRight);
            case MLPAction.EQUIPMENT:
                return GetKey(equipment);
            case MLPAction.DELETE_ITEM:
                return GetKey(deleteItem);
            case MLPAction.CHANGE_ACCOUNT:
                return GetKey(changeAccount);
            // Unmapped actions give null, which Check turns into false. ANY is handled before this
            // switch.
            default:
                return null;
        }
    }

    private static KeyControl GetKey(Key key)
    {
        // Keyboard.current is null when no keyboard is present. Key.None counts as unbound.
        return Keyboard.current != null && key != Key.None ? Keyboard.current[key] : null;
    }

    private bool Check(MLPAction mlpAction, System.Func<KeyControl, bool> state)
    {
        if (mlpAction == MLPAction.ANY)
        {
            // The array is rebuilt on every call. It includes the secondary direction keys, and a
            // key bound twice is simply tested twice.
            foreach (Key key in new[] { up, down, left, right, jump, interact, select, back, pause, menuLeft, menuRight, deleteItem, equipment, changeAccount, up2, down2, left2, right2 })
            {
                KeyControl control = GetKey(key);
                if (control != null && state(control))
                {
                    return true;
                }
            }
            return false;
        }

        KeyControl keyControl = GetKey(mlpAction);
        return keyControl != null && state(keyControl);
    }

    public override bool GetButtonDown(MLPAction mlpAction)
    {
        // This is true only in the frame the key went down, unlike GetButton, which stays true
        // while the key is held.
        return Check(mlpAction, key => key.wasPressedThisFrame);
    }

    public override bool GetButtonUp(MLPAction mlpAction)
    {
        return Check(mlpAction, key => key.wasReleasedThisFrame);
    }

    public override bool GetButton(MLPAction mlpAction)
    {
        return Check(mlpAction, key => key.isPressed);
    }

    private static Vector3 Axis(Key forward, Key backward, Key rightKey, Key leftKey)
    {
        Vector3 axis = Vector3.zero;
        // When both opposing keys are pressed they cancel out to 0 on that axis.
        axis.z = (IsPressed(forward) ? 1f : 0f) - (IsPressed(backward) ? 1f : 0f);
        axis.x = (IsPressed(rightKey) ? 1f : 0f) - (IsPressed(leftKey) ? 1f : 0f);
        // Only diagonals exceed length 1. For example, up plus right gives (1,0,1) with magnitude
        // about 1.414, which is normalized to about (0.707,0,0.707). A single key stays at length
        // 1.
        return 1f < axis.magnitude ? axis.normalized : axis;
    }

    private static bool IsPressed(Key key)
    {
        KeyControl control = GetKey(key);
        return control != null && control.isPressed;
    }

    public override Vector3 GetAxis()
    {
        return Axis(up, down, right, left);
    }

    public override Vector3 GetRightAxis()
    {
        return Axis(up2, down2, right2, left2);
    }

    protected override void OnDestroy()
    {
        // This only calls the base cleanup; it adds nothing of its own.
        base.OnDestroy();
    }
}
