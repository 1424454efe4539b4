/*
 * A base input source that reports nothing: no button down, up or held, zero axes, and empty
 * vibration and OnDestroy methods. Subclasses such as the keyboard and gamepad sources added in
 * BuildPlayerInput override what they support, and PlayerInput combines a list of them.
 */
using UnityEngine;

public class MLPInput : MonoBehaviour
{
    public virtual bool GetButtonDown(MLPAction mlpAction)
    {
        return false;
    }

    public virtual bool GetButtonUp(MLPAction mlpAction)
    {
        return false;
    }

    public virtual bool GetButton(MLPAction mlpAction)
    {
        return false;
    }

    public virtual Vector3 GetAxis()
    {
        return Vector3.zero;
    }

    public virtual Vector3 GetRightAxis()
    {
        return Vector3.zero;
    }

    public virtual void Vibrate(float duration, float lowFrequency, float highFrequency)
    {
    }

    public virtual void StopVibration()
    {
    }

    protected virtual void OnDestroy()
    {
    }
}
