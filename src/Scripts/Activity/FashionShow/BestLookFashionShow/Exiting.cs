/*
 * Exit state of a signal. While enabled, it sets its animator bool to true and listens for the
 * model's OnEnd event, which calls Signal.OnExit to hide and destroy the signal; disabling clears
 * the bool.
 */
using UnityEngine;

public class Exiting : MonoBehaviour
{
    public Signal signal;
    public string parameterName;

    void OnEnable()
    {
        signal.buttonFashion.model.animator.SetBool(parameterName, true);
        signal.buttonFashion.model.RegisterEvent("OnEnd", OnAnimationEnd);
    }

    void OnDisable()
    {
        signal.buttonFashion.model.animator.SetBool(parameterName, false);
        signal.buttonFashion.model.UnregisterEvent("OnEnd", OnAnimationEnd);
    }

    void OnAnimationEnd()
    {
        signal.OnExit();
    }
}
