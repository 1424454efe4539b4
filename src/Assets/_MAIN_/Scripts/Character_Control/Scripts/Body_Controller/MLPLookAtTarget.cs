/*
 * Defines the serializable data a message uses to time character animation. There are
 * per-character lists of look targets and expression steps, each scaled by the spoken audio
 * length, and a character-code and look-animation pair with value equality.
 */
using UnityEngine;

[System.Serializable]
public class LookAnimParameters
{
    public string characterCode;
    public int lookAnim = -1;
    public override bool Equals(object obj)
    {
        LookAnimParameters otherParams = obj as LookAnimParameters;
        if (otherParams == null)
            return false;

        return (this.characterCode == otherParams.characterCode && this.lookAnim == otherParams.lookAnim);
    }

    public override int GetHashCode()
    {
        int hashCode = -1702860452;
        hashCode = hashCode * -1521134295 + characterCode.GetHashCode();
        return hashCode * -1521134295 + lookAnim.GetHashCode();
    }
}

[System.Serializable]
public class LookAnimTargets
{
    public string targetName;
    public float multiplierDuration = 1;
}

[System.Serializable]
public class CharacterLookTargets
{
    public string characterName;
    public LookAnimTargets[] targetParams;
    /// <summary>
    /// Holds the position of the last step already applied, with -1 meaning none yet.
    /// MessageObject.ResetParams sets it back to -1 and UpdateLookAtTargets advances it.
    /// </summary>
    internal int index = -1;
}

[System.Serializable]
public class ExpressionParameters
{
    public int animationID = 100;
    public float multiplierDuration = 1;
}

[System.Serializable]
public class Expressions
{
    public string characterName;
    public ExpressionParameters[] expressionParams;
    /// <summary>
    /// Holds the last applied expression step, with -1 meaning none yet. It is reset and advanced
    /// by MessageObject the same way as the look-target index.
    /// </summary>
    internal int index = -1;
}
