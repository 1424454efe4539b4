/*
 * Start logs a round trip of a one-entry map through MiniJSON. The string key "up" paired with
 * GamepadButtons.BUTTONSOUTH is serialized, logged and deserialized, and each key and value is
 * parsed back by enum name into a typed dictionary whose entries are then logged.
 */
using System;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

public class pruebas : MonoBehaviour
{
    public void Start()
    {
        Dictionary<string, object> dictionary = new Dictionary<string, object>();
        Dictionary<GamepadAction, GamepadButtons> dictionary2 = new Dictionary<GamepadAction, GamepadButtons>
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

        // The key is the enum name and the value is stored as the boxed enum; reading it back
        // works only if the serializer writes it as its name string, since the loop casts each
        // value to string.
        dictionary.Add(GamepadAction.up.ToString(), GamepadButtons.BUTTONSOUTH);
        string text = Json.Serialize(dictionary);
        Debug.Log(text);
        Dictionary<string, object> dictionary3 = (Dictionary<string, object>)Json.Deserialize(text);
        Dictionary<GamepadAction, GamepadButtons> dictionary4 = new Dictionary<GamepadAction, GamepadButtons>();

        foreach (string item in dictionary3.Keys)
        {
            // Enum.Parse is case-sensitive and throws ArgumentException for a name with no
            // matching member.
            GamepadAction key = (GamepadAction)Enum.Parse(typeof(GamepadAction), item);
            GamepadButtons value = (GamepadButtons)Enum.Parse(typeof(GamepadButtons), (string)dictionary3[item]);
            dictionary4.Add(key, value);
        }

        foreach (GamepadAction key2 in dictionary4.Keys)
        {
            // Prints entries as name:name, e.g. up:BUTTONSOUTH.
            Debug.Log($"{key2}:{dictionary4[key2]}");
        }
    }
}
