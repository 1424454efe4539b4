/*
 * Drives the menu scene. On start it fades in, fires an event when arriving from a minigame,
 * records itself as the previous scene, resumes time and shows the starting screen. SetCurrent
 * swaps screens by hiding the previous one, and ShowCurrent shows the current one and sets the
 * background animator. PlayClicked starts a single-player game in the scene stored in the data
 * object and falls back to the tutorial.
 */
using Fenmetro;
using Fenmetro.sceneManagement;
using UnityEngine;
using UnityEngine.Events;

public class MenuScene : MenuScreen
{
    public UnityEvent onPreviousMinigame;
    public Animator cameraAnimator;
    public Animator background;

    public MenuScreen current;
    public MenuScreen previous;
    public DataObject dataObject;

    void Start() {
        BaseSystem baseSystem = BaseSystem.Get();
        baseSystem.sceneLoadFader.FullFadeOut();

        if (baseSystem.gameSession.previousScene.Equals("Minigame")) {
            onPreviousMinigame?.Invoke();
        }

        // This is written after the check above, so the comparison sees the scene that was left,
        // not this one.
        baseSystem.gameSession.previousScene = "MenuScene";
        baseSystem.timeScaler.Resume();

        current.Show(true);
        BaseSystem.Get().mlpInputs.SetMultiplayerMode(false);
    }

    public override void SetCurrent(MenuScreen next) {
        previous = current;
        current = next;

        Focusable.Blur();

        if (null != previous) {
            previous.Show(false);
        } else {
            ShowCurrent();
        }
    }

    public override void ShowCurrent() {
        if (null != current) {
            current.Show(true);
            background.SetBool("in", current.showBackground);
        }
    }

    public void PlayClicked() {
        Focusable.Blur();

        BaseSystem baseSystem = BaseSystem.Get();

        var pscene = "Tutorial";

        var sceneObject = dataObject.data;
        if (sceneObject.ContainsKey("pscene")) {
            Debug.Log("······························ NEXT SCENE: " + (string)sceneObject["pscene"]);
            pscene = (string)sceneObject["pscene"];
        }

        baseSystem.gameSession.SetMinigameNumPlayers( 1 );
        baseSystem.gameSession.SetMinigamePlayer(1, MinigamePJ.Sunny );

        BaseSystem.Get().mlpInputs.SetMultiplayerMode(false);

        baseSystem.sceneLoadFader.LoadScene(pscene);
    }
}
