/*
 * Sets the shared character look-at target animator's lookAnim to -1 if that resource exists, then
 * completes from Update.
 */
using UnityEngine;

public class DisableCharacterLookAtTargetAnimator : GameNode
{
    private void OnEnable()
    {

        Animator lookAtTarget = GetResource<Animator>("CharacterLooAtTargetAnimator");
        if (lookAtTarget)
        {
            lookAtTarget.SetInteger("lookAnim", -1);
        }
    }

    private void Update()
    {
       onStepDone.Invoke(this); 
    }
}
