/*
 * Holds a gamepad button map for one controller setup. The constructor fills a dictionary from
 * each GamepadAction to a default GamepadButtons value, while the eighteen ButtonControl fields
 * start null because nothing here assigns them.
 */
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;

public class ButtonConfiguration
{
    /// <summary>
    /// Keys are unique but buttons may repeat: jump and select share BUTTONSOUTH, interact and back
    /// share BUTTONEAST, and deleteItem and equipment share BUTTONNORTH, so a reverse lookup from
    /// button to action is ambiguous.
    /// </summary>
    public Dictionary<GamepadAction, GamepadButtons> currentConfig;

    public ButtonControl up;

    public ButtonControl down;

    public ButtonControl left;

    public ButtonControl right;

    public ButtonControl jump;

    public ButtonControl back;

    public ButtonControl select;

    public ButtonControl interact;

    public ButtonControl pause;

    public ButtonControl menuLeft;

    public ButtonControl menuRight;

    public ButtonControl deleteItem;

    public ButtonControl equipment;

    public ButtonControl changeAccount;

    public ButtonControl up2;

    public ButtonControl down2;

    public ButtonControl left2;

    public ButtonControl right2;

    public ButtonConfiguration()
    {
        // The collection initializer calls Add for each entry, so listing an action twice would
        // throw ArgumentException at construction; up2 through right2 map to J_UP2 through
        // J_RIGHT2.
        currentConfig = new Dictionary<GamepadAction, GamepadButtons>
		{
			{
				GamepadAction.up,
				GamepadButtons.J_UP
			},
			{
				GamepadAction.down,
				GamepadButtons.J_DOWN
			},
			{
				GamepadAction.left,
				GamepadButtons.J_LEFT
			},
			{
				GamepadAction.right,
				GamepadButtons.J_RIGHT
			},
			{
				GamepadAction.jump,
				GamepadButtons.BUTTONSOUTH
			},
			{
				GamepadAction.interact,
				GamepadButtons.BUTTONEAST
			},
			{
				GamepadAction.select,
				GamepadButtons.BUTTONSOUTH
			},
			{
				GamepadAction.back,
				GamepadButtons.BUTTONEAST
			},
			{
				GamepadAction.pause,
				GamepadButtons.START
			},
			{
				GamepadAction.menuLeft,
				GamepadButtons.SHOULDERLEFT
			},
			{
				GamepadAction.menuRight,
				GamepadButtons.SHOULDERRIGHT
			},
			{
				GamepadAction.deleteItem,
				GamepadButtons.BUTTONNORTH
			},
			{
				GamepadAction.equipment,
				GamepadButtons.BUTTONNORTH
			},
			{
				GamepadAction.changeAccount,
				GamepadButtons.BUTTONWEST
			},
			{
				GamepadAction.up2,
				GamepadButtons.J_UP2
			},
			{
				GamepadAction.down2,
				GamepadButtons.J_DOWN2
			},
			{
				GamepadAction.left2,
				GamepadButtons.J_LEFT2
			},
			{
				GamepadAction.right2,
				GamepadButtons.J_RIGHT2
			}
		};
    }
}
