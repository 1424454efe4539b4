/*
 * Activating the object pauses every PauseScreen in the scene, and deactivating it resumes them;
 * the search is repeated each time.
 */
using UnityEngine;

public class ControllerDisconnectedCanvas : MonoBehaviour
{
    private PauseScreen[] pauseScreens;

    private void OnEnable()
    {
        //Pausar juego

        pauseScreens = GameObject.FindObjectsOfType<PauseScreen>();
        // The array is rebuilt on each call, so screens created or destroyed while the canvas is
        // up are still handled.
        if (pauseScreens.Length != 0)
        {
            foreach (PauseScreen pauseScreen in pauseScreens)
            {
                if (pauseScreen != null)
                    pauseScreen.ForcePause();
            }
        }

    }

    private void OnDisable()
    {
        //Reanudar juego

        pauseScreens = GameObject.FindObjectsOfType<PauseScreen>();
        if (pauseScreens.Length != 0)
        {
            foreach (PauseScreen pauseScreen in pauseScreens)
            {
                if (pauseScreen != null)
                    pauseScreen.ForceResume();
            }
        }
    }

   
}
