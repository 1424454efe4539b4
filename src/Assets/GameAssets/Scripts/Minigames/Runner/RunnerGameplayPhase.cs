/*
 * Runner gameplay phase: after the base phase entry, it sends setShotScreen out with no callback.
 */
using UnityEngine;

public class RunnerGameplayPhase : GameplayPhase
{
    public override void EnterPhase()
    {
        base.EnterPhase();
        setShotScreen.GoOut(null);
    }

    public override void ExitPhase()
    {
        base.ExitPhase();
    }
}
