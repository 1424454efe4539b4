/*
 * Unity Animator state behaviour that keeps a private landed flag.
 */
using UnityEngine;

public class JumpAnimatorHelper : StateMachineBehaviour
{
    private bool landed;
}
