/*
 * Score phase that, on entering, hides the shot screen and turns off its three cameras through a
 * delayed action given 2. On repeat it first brings the shot screen in and runs the base repeat
 * only after the screen is in.
 */
using UnityEngine;
using Fenmetro;

public class DashThroughTheSkyScorePhase : ScorePhase
{
    public SetShotScreen setShotScreen;
    public Transform[] endPositions;

    [SerializeField] protected Camera cam;
    [SerializeField] protected Camera cam21;
    [SerializeField] protected Camera cam22;

    public override void EnterPhase()
    {
        base.EnterPhase();

        NonPersistentSingleton<BaseSystem>.Get().asyncUtils.DelayedAction(() =>
        {
            cam.gameObject.SetActive(false);
            cam21.gameObject.SetActive(false);
            cam22.gameObject.SetActive(false);
        }, 2);

        for (int i = 0; i < minigame.Characters.Count; i++)
        {
        }

        setShotScreen.GoOut();
    }


    /// <summary>
    /// The stage is cleaned right away, while the base repeat waits for the OnShotScreenIn
    /// callback.
    /// </summary>
    protected override void OnRepeatClicked()
    {
        setShotScreen.GoIn(OnShotScreenIn);
        ((DashThroughTheSkyMiniGame)minigameBase).CleanStage();
    }

    void OnShotScreenIn()
    {
        base.OnRepeatClicked();
    }

    public override void ExitPhase()
    {
        base.ExitPhase();
        setShotScreen.GoOut();
        cam.gameObject.SetActive(false);
        cam21.gameObject.SetActive(false);
        cam22.gameObject.SetActive(false);
    }
}
