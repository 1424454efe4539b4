/*
 * Holds a serializable set of facial animation settings: an animation ID plus flat and multiplier
 * durations. Equals and GetHashCode give it value equality, so two instances with the same three
 * fields compare equal and hash alike.
 */
using UnityEngine;

[System.Serializable]
public class FacialParameters
{
    public int animationID = 100;
    public float flatDuration;
    public float multiplierDuration;

    public override bool Equals(object obj)
    {
        FacialParameters otherParams = obj as FacialParameters;
        if (otherParams == null)
            return false;

        return (this.animationID == otherParams.animationID
            && this.flatDuration == otherParams.flatDuration
            && this.multiplierDuration == otherParams.multiplierDuration);
    }

    public override int GetHashCode()
    {
        int hashCode = -1702860452;
        hashCode = hashCode * -1521134295 + animationID.GetHashCode();
        hashCode = hashCode * -1521134295 + flatDuration.GetHashCode();
        return hashCode * -1521134295 + multiplierDuration.GetHashCode();
    }
}
