/*
 * Holds the multiplayer flag, checks whether enough devices are connected, and notifies every
 * MenuScreen through SendMessage("OnAppletClosed"); screens without that method ignore the
 * message.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class MLPInputs : MonoBehaviour
{
    private bool multiplayerMode;

    public bool GetMultiplayerMode()
    {
        return multiplayerMode;
    }

    public void SetMultiplayerMode(bool multiplayer)
    {
        multiplayerMode = multiplayer;
    }

    public bool ArePadsConnected(int players)
    {
        // The keyboard counts only when exactly one player is asked for: with one pad and a
        // keyboard, 1 player passes, but 2 players need 2 pads.
        int devices = Gamepad.all.Count + (players == 1 && Keyboard.current != null ? 1 : 0);
        return players <= devices;
    }

    public void callControllerApplet()
    {
        foreach (MenuScreen screen in FindObjectsOfType<MenuScreen>())
        {
            screen.SendMessage("OnAppletClosed", SendMessageOptions.DontRequireReceiver);
        }
    }
}
