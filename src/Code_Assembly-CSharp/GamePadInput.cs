/*
 * Turns one connected gamepad, chosen by index from Gamepad.all, into game actions and movement
 * vectors. Each query fetches the pad afresh through GetGamePad and returns false or a zero vector
 * when no pad sits at that index. Button queries come in three flavours sharing one
 * action-to-control mapping: pressed this frame, released this frame, and held. Four virtual hooks
 * supply the controls for UP, DOWN, SELECT and BACK so a subclass can rebind them, while every
 * other action reads a fixed control. Vibrate drives the rumble motors and schedules StopVibration
 * through the BaseSystem singleton's delayed-action helper.
 */
using System;
using Fenmetro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;

public class GamePadInput : MLPInput
{
    /// <summary>
    /// Position in Gamepad.all; a value at or beyond the connected count leaves every query
    /// inactive.
    /// </summary>
    public int index;

    /// <summary>
    /// Returns null instead of indexing past the end when index is too high, e.g. index 1 with a
    /// single pad connected, and the queries below rely on that null check.
    /// </summary>
    protected virtual Gamepad GetGamePad()
    {
        Gamepad result = null;

        if (index < Gamepad.all.Count)
        {
            result = Gamepad.all[index];
        }

        return result;
    }

    /// <summary>
    /// The four hooks dereference the pad without a null check; the queries call them only after
    /// confirming GetGamePad returned a pad.
    /// </summary>
    protected virtual ButtonControl GetUpButton()
    {
        return GetGamePad().leftStick.up;
    }

    protected virtual ButtonControl GetDownButton()
    {
        return GetGamePad().leftStick.down;
    }

    protected virtual ButtonControl GetSelectButton()
    {
        return GetGamePad().buttonSouth;
    }

    protected virtual ButtonControl GetBackButton()
    {
        return GetGamePad().buttonEast;
    }

    /// <summary>
    /// Edge query: true only on the frame a control goes down. Actions without a case, and any
    /// action when no pad is found, return false.
    /// </summary>
    public override bool GetButtonDown(MLPAction mlpAction)
    {
        bool result = false;
        // Fetched once per call and reused by each case, except the hook cases, which look the pad
        // up again.
        Gamepad gamePad = GetGamePad();

        if (gamePad != null)
        {
            switch (mlpAction)
            {
                case MLPAction.UP:
                    // The stick direction comes from the overridable hook while the dpad half is
                    // fixed, so a subclass can move the stick binding but the dpad still triggers
                    // UP.
                    result = GetUpButton().wasPressedThisFrame || gamePad.dpad.up.wasPressedThisFrame;
                    break;
                case MLPAction.DOWN:
                    result = GetDownButton().wasPressedThisFrame || gamePad.dpad.down.wasPressedThisFrame;
                    break;
                case MLPAction.LEFT:
                    result = gamePad.leftStick.left.wasPressedThisFrame || gamePad.dpad.left.wasPressedThisFrame;
                    break;
                case MLPAction.RIGHT:
                    result = gamePad.leftStick.right.wasPressedThisFrame || gamePad.dpad.right.wasPressedThisFrame;
                    break;
                // JUMP and INTERACT read buttonSouth and buttonEast directly, not through
                // GetSelectButton and GetBackButton, so overriding those hooks changes SELECT and
                // BACK while jumping and interacting keep the default buttons.
                case MLPAction.JUMP:
                    result = gamePad.buttonSouth.wasPressedThisFrame;
                    break;
                case MLPAction.INTERACT:
                    result = gamePad.buttonEast.wasPressedThisFrame;
                    break;
                case MLPAction.BACK:
                    result = GetBackButton().wasPressedThisFrame;
                    break;
                case MLPAction.SELECT:
                    result = GetSelectButton().wasPressedThisFrame;
                    break;
                case MLPAction.PAUSE:
                    result = gamePad.startButton.wasPressedThisFrame;
                    break;
                case MLPAction.MENULEFT:
                    result = gamePad.leftShoulder.wasPressedThisFrame;
                    break;
                case MLPAction.MENURIGHT:
                    result = gamePad.rightShoulder.wasPressedThisFrame;
                    break;
                // Fall-through: both actions fire on the same buttonNorth press.
                case MLPAction.EQUIPMENT:
                case MLPAction.DELETE_ITEM:
                    result = gamePad.buttonNorth.wasPressedThisFrame;
                    break;
                // ANY ORs sixteen controls: stick and dpad in four directions, the four face
                // buttons, both shoulders and both triggers. The start button and the right stick
                // are not checked, and the hooks are bypassed. Short-circuiting skips the
                // remaining reads once one is true.
                case MLPAction.ANY:
                    result = gamePad.leftStick.up.wasPressedThisFrame || gamePad.dpad.up.wasPressedThisFrame;
                    result = result || gamePad.leftStick.down.wasPressedThisFrame || gamePad.dpad.down.wasPressedThisFrame;
                    result = result || gamePad.leftStick.left.wasPressedThisFrame || gamePad.dpad.left.wasPressedThisFrame;
                    result = result || gamePad.leftStick.right.wasPressedThisFrame || gamePad.dpad.right.wasPressedThisFrame;
                    result = result || gamePad.buttonNorth.wasPressedThisFrame;
                    result = result || gamePad.buttonEast.wasPressedThisFrame;
                    result = result || gamePad.buttonSouth.wasPressedThisFrame;
                    result = result || gamePad.buttonWest.wasPressedThisFrame;
                    result = result || gamePad.rightShoulder.wasPressedThisFrame;
                    result = result || gamePad.leftShoulder.wasPressedThisFrame;
                    result = result || gamePad.rightTrigger.wasPressedThisFrame;
                    result = result || gamePad.leftTrigger.wasPressedThisFrame;
                    break;
                case MLPAction.CHANGE_ACCOUNT:
                    result = gamePad.buttonWest.wasPressedThisFrame;
                    break;
            }
        }

        return result;
    }

    /// <summary>
    /// Same mapping as GetButtonDown but true only on the frame a control is let go.
    /// </summary>
    public override bool GetButtonUp(MLPAction mlpAction)
    {
        bool result = false;
        Gamepad gamePad = GetGamePad();

        if (gamePad != null)
        {
            switch (mlpAction)
            {
                case MLPAction.UP:
                    result = GetUpButton().wasReleasedThisFrame || gamePad.dpad.up.wasReleasedThisFrame;
                    break;
                case MLPAction.DOWN:
                    result = GetDownButton().wasReleasedThisFrame || gamePad.dpad.down.wasReleasedThisFrame;
                    break;
                case MLPAction.LEFT:
                    result = gamePad.leftStick.left.wasReleasedThisFrame || gamePad.dpad.left.wasReleasedThisFrame;
                    break;
                case MLPAction.RIGHT:
                    result = gamePad.leftStick.right.wasReleasedThisFrame || gamePad.dpad.right.wasReleasedThisFrame;
                    break;
                case MLPAction.JUMP:
                    result = gamePad.buttonSouth.wasReleasedThisFrame;
                    break;
                case MLPAction.INTERACT:
                    result = gamePad.buttonEast.wasReleasedThisFrame;
                    break;
                case MLPAction.BACK:
                    result = GetBackButton().wasReleasedThisFrame;
                    break;
                case MLPAction.SELECT:
                    result = GetSelectButton().wasReleasedThisFrame;
                    break;
                case MLPAction.PAUSE:
                    result = gamePad.startButton.wasReleasedThisFrame;
                    break;
                case MLPAction.MENULEFT:
                    result = gamePad.leftShoulder.wasReleasedThisFrame;
                    break;
                case MLPAction.MENURIGHT:
                    result = gamePad.rightShoulder.wasReleasedThisFrame;
                    break;
                case MLPAction.EQUIPMENT:
                case MLPAction.DELETE_ITEM:
                    result = gamePad.buttonNorth.wasReleasedThisFrame;
                    break;
                // Mirrors the ANY press check with releases; any one of the sixteen controls
                // released this frame is enough.
                case MLPAction.ANY:
                    result = gamePad.leftStick.up.wasReleasedThisFrame || gamePad.dpad.up.wasReleasedThisFrame;
                    result = result || gamePad.leftStick.down.wasReleasedThisFrame || gamePad.dpad.down.wasReleasedThisFrame;
                    result = result || gamePad.leftStick.left.wasReleasedThisFrame || gamePad.dpad.left.wasReleasedThisFrame;
                    result = result || gamePad.leftStick.right.wasReleasedThisFrame || gamePad.dpad.right.wasReleasedThisFrame;
                    result = result || gamePad.buttonNorth.wasReleasedThisFrame;
                    result = result || gamePad.buttonEast.wasReleasedThisFrame;
                    result = result || gamePad.buttonSouth.wasReleasedThisFrame;
                    result = result || gamePad.buttonWest.wasReleasedThisFrame;
                    result = result || gamePad.rightShoulder.wasReleasedThisFrame;
                    result = result || gamePad.leftShoulder.wasReleasedThisFrame;
                    result = result || gamePad.rightTrigger.wasReleasedThisFrame;
                    result = result || gamePad.leftTrigger.wasReleasedThisFrame;
                    break;
                case MLPAction.CHANGE_ACCOUNT:
                    result = gamePad.buttonWest.wasReleasedThisFrame;
                    break;
            }
        }

        return result;
    }

    /// <summary>
    /// Level query: true on every frame the mapped control is held, using the same action mapping
    /// as the edge queries.
    /// </summary>
    public override bool GetButton(MLPAction mlpAction)
    {
        bool result = false;
        Gamepad gamePad = GetGamePad();

        if (gamePad != null)
        {
            switch (mlpAction)
            {
                case MLPAction.UP:
                    result = GetUpButton().isPressed || gamePad.dpad.up.isPressed;
                    break;
                case MLPAction.DOWN:
                    result = GetDownButton().isPressed || gamePad.dpad.down.isPressed;
                    break;
                case MLPAction.LEFT:
                    result = gamePad.leftStick.left.isPressed || gamePad.dpad.left.isPressed;
                    break;
                case MLPAction.RIGHT:
                    result = gamePad.leftStick.right.isPressed || gamePad.dpad.right.isPressed;
                    break;
                case MLPAction.JUMP:
                    result = gamePad.buttonSouth.isPressed;
                    break;
                case MLPAction.INTERACT:
                    result = gamePad.buttonEast.isPressed;
                    break;
                case MLPAction.BACK:
                    result = GetBackButton().isPressed;
                    break;
                case MLPAction.SELECT:
                    result = GetSelectButton().isPressed;
                    break;
                case MLPAction.PAUSE:
                    result = gamePad.startButton.isPressed;
                    break;
                case MLPAction.MENULEFT:
                    result = gamePad.leftShoulder.isPressed;
                    break;
                case MLPAction.MENURIGHT:
                    result = gamePad.rightShoulder.isPressed;
                    break;
                case MLPAction.EQUIPMENT:
                case MLPAction.DELETE_ITEM:
                    result = gamePad.buttonNorth.isPressed;
                    break;
                case MLPAction.ANY:
                    result = gamePad.leftStick.up.isPressed || gamePad.dpad.up.isPressed;
                    result = result || gamePad.leftStick.down.isPressed || gamePad.dpad.down.isPressed;
                    result = result || gamePad.leftStick.left.isPressed || gamePad.dpad.left.isPressed;
                    result = result || gamePad.leftStick.right.isPressed || gamePad.dpad.right.isPressed;
                    result = result || gamePad.buttonNorth.isPressed;
                    result = result || gamePad.buttonEast.isPressed;
                    result = result || gamePad.buttonSouth.isPressed;
                    result = result || gamePad.buttonWest.isPressed;
                    result = result || gamePad.rightShoulder.isPressed;
                    result = result || gamePad.leftShoulder.isPressed;
                    result = result || gamePad.rightTrigger.isPressed;
                    result = result || gamePad.leftTrigger.isPressed;
                    break;
                case MLPAction.CHANGE_ACCOUNT:
                    result = gamePad.buttonWest.isPressed;
                    break;
            }
        }

        return result;
    }

    /// <summary>
    /// Movement vector on the x-z plane: stick y becomes z. Any nonzero stick reading, however
    /// small, wins over the dpad; only a centred stick lets the dpad supply unit steps.
    /// </summary>
    public override Vector3 GetAxis()
    {
        // Vector2.zero converts implicitly to a zero Vector3, so y stays 0 throughout.
        Vector3 result = Vector2.zero;
        Gamepad gamePad = GetGamePad();

        if (gamePad != null)
        {
            Vector2 axes = gamePad.leftStick.ReadValue();

            if (0.0f < axes.magnitude)
            {
                result.x = axes.x;
                result.z = axes.y;
            }
            else
            {
                // When opposite directions are both held, up beats down and right beats left,
                // because each else branch is checked only after the first test fails.
                if (gamePad.dpad.up.isPressed)
                {
                    result.z = 1f;
                }
                else if (gamePad.dpad.down.isPressed)
                {
                    result.z = -1f;
                }

                if (gamePad.dpad.right.isPressed)
                {
                    result.x = 1f;
                }
                else if (gamePad.dpad.left.isPressed)
                {
                    result.x = -1f;
                }
            }
        }

        // Clamps length to 1 without scaling shorter vectors: dpad up plus right gives (1,0,1),
        // length about 1.414, normalized to about (0.707,0,0.707); a half-tilted stick at length
        // 0.5 passes unchanged.
        result = 1f < result.magnitude ? result.normalized : result;
        return result;
    }

    /// <summary>
    /// Right stick only, mapped to x and z the same way; there is no dpad fallback here.
    /// </summary>
    public override Vector3 GetRightAxis()
    {
        Vector3 result = Vector2.zero;
        Gamepad gamePad = GetGamePad();

        if (gamePad != null)
        {
            Vector2 axes = gamePad.rightStick.ReadValue();
            result.x = axes.x;
            result.z = axes.y;
        }

        result = 1f < result.magnitude ? result.normalized : result;
        return result;
    }

    /// <summary>
    /// Stops any running rumble, sets the motors to the given speeds, then schedules StopVibration
    /// after duration through BaseSystem's asyncUtils. The stop is scheduled even when no pad is
    /// found; StopVibration itself checks for a missing pad.
    /// </summary>
    public override void Vibrate(float duration, float lowFrequency, float highFrequency)
    {
        StopVibration();
        Gamepad gamePad = GetGamePad();

        if (gamePad != null)
        {
            // SetMotorSpeeds takes the low-frequency motor speed first and the high-frequency one
            // second; both keep running until set again.
            gamePad.SetMotorSpeeds(lowFrequency, highFrequency);
        }

        BaseSystem baseSystem = NonPersistentSingleton<BaseSystem>.Get();

        baseSystem.asyncUtils.DelayedAction(delegate
		{
			StopVibration();
		}, duration, true);
    }

    /// <summary>
    /// Zeroes both motors of whichever pad currently sits at index, looked up again rather than
    /// remembered from Vibrate.
    /// </summary>
    public override void StopVibration()
    {
        Gamepad gamePad = GetGamePad();

        if (gamePad != null)
        {
            gamePad.SetMotorSpeeds(0f, 0f);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}
