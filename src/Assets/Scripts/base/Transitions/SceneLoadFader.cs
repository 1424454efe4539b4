/*
 * Handles scene changes behind transitions. LoadScene fades audio out and the full-screen cover
 * in, and only once the cover has finished does it show the save indicator, raise onSaveShown and
 * load the scene. FullFadeOut reverses all three fades.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Fenmetro.sceneManagement
{
    public class SceneLoadFader : MonoBehaviour
    {
        public FullScreenTransition fullScreenTransition;
        public AudioTransition audioTransition;
        public SaveTransition saveTransition;
        public Animator logoTransitionAnimator;

        public Action onSaveShown = () => { };

        public void LoadScene(string sceneName)
        {
            audioTransition.FadeOut();
            // Loading in the completion callback means the scene switch happens while the screen
            // is fully covered.
            fullScreenTransition.FadeIn(() =>
            {
                saveTransition.FadeIn();
                onSaveShown();
                SceneManager.LoadScene(sceneName);
            });
        }

        public void FullFadeOut()
        {
            // Nothing here waits between the three fade-outs; they all start in the same call.
            saveTransition.FadeOut();
            audioTransition.FadeIn();
            fullScreenTransition.FadeOut();
        }
    }
}
