/*
 * Loads the IntroSceneXBOX scene as soon as this object starts, replacing the current scene.
 */
using UnityEngine;

public class IntroSceneBlank : MonoBehaviour
{
    void Start()
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene("IntroSceneXBOX");
    }

}
