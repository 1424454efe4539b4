/*
 * Gameplay phase that, after the base entry logic, also calls GoOut on setShotScreen when it is
 * entered.
 */
using UnityEngine;

public class DashThroughTheSkyGameplayPhase : GameplayPhase
{
    public override void EnterPhase()
    {
        base.EnterPhase();
        setShotScreen.GoOut();
    }

    public override void ExitPhase()
    {
        base.ExitPhase();
    }
}
