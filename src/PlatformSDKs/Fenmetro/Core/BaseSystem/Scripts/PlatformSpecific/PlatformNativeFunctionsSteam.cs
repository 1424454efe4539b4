/*
 * Pauses every PauseScreen when the Steam overlay opens and resumes them when it closes. It
 * listens for GameOverlayActivated_t through a Steamworks callback registered in OnEnable.
 */
using Steamworks;
using UnityEngine;

public class PlatformNativeFunctionsSteam : PlatformNativeFunctions
{
    /// <summary>
    /// Held in a field so the callback object stays referenced for as long as this component lives.
    /// </summary>
    protected Callback<GameOverlayActivated_t> overlayCallback;
    PauseScreen[] pauseScreens;
    void OnGameOverlay(GameOverlayActivated_t callback)
    {
        // A nonzero m_bActive means the overlay has opened.
        if (callback.m_bActive != 0)
        {
            pauseScreens = GameObject.FindObjectsOfType<PauseScreen>();
            foreach (PauseScreen pauseScreen in pauseScreens)
            {
                if(pauseScreen != null)
                pauseScreen.ForcePause();
            }
        }
        //overlay just closed
        else
        {
            pauseScreens = GameObject.FindObjectsOfType<PauseScreen>();
            foreach (PauseScreen pauseScreen in pauseScreens)
            {
                if (pauseScreen != null)
                    pauseScreen.ForceResume();
            }
        }
    }

    void OnEnable()
    {
        // The callback is created only once Steam is initialized; otherwise no overlay pausing
        // happens for this enable.
        if (SteamManager.Initialized)
        {
          
            overlayCallback = Callback<GameOverlayActivated_t>.Create(OnGameOverlay);
        }
    }
}
