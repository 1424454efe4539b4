/*
 * Decides when an idle or alternate animation state should end, working through Animator
 * parameters in one of two roles. In the Idle role it counts cycles of the state's normalized time
 * against a random target picked on entry. When the target is reached it sets AltAnimBlend to 1 or
 * 2 unless Expectant is set. Cycles that pass while an exit condition holds are added to an offset
 * and do not count. In the Other role it leaves on AltAnimExit, on a time limit for loopable
 * states, or when an exit condition holds, and sets the AltAnimExit trigger itself in the last two
 * cases.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class IdleAnimator : StateMachineBehaviour
{
    [Serializable]
    public class ExitCondition
    {
        public ConditionType conditionType;
        /// <summary>
        /// Used only for Float conditions: how the parameter's value is compared with exitFloat.
        /// </summary>
        public GreaterLessOrEquals conditionFloat;
        public TrueOrFalse conditionBool;
        public string exitParameterName;
        public float exitFloat;
    }

    public enum ConditionType
    {
        Float,
        Bool
    }

    public enum GreaterLessOrEquals
    {
        Greater,
        GreaterOrEqual,
        Equal,
        LessOrEqual,
        Less
    }

    public enum TrueOrFalse
    {
        True,
        False
    }

    /// <summary>
    /// Conditions are ORed: CheckCondition returns true as soon as any one is met, and false for an
    /// empty list.
    /// </summary>
    public List<ExitCondition> exitConditions = new List<ExitCondition>();

    public IdleAnimatorRole role;

    public float normalizedTime;
    private float prevNormalizedTime;
    /// <summary>
    /// Counts loops that passed while an exit condition held; it is subtracted from loopCounter so
    /// those loops do not advance toward loopTarget.
    /// </summary>
    public int loopCounter;
    public int loopCounterOffset = 0;
    public int loopTarget;
    public int idleLoopMin;
    public int idleLoopMax;

    public enum IdleAnimatorRole
    {
        Idle,
        Other
    }

    public bool loopable;
    private float loopTimer;
    /// <summary>
    /// Overwritten from AltAnimLoopTime on every entry, so the serialized value matters only before
    /// the first entry.
    /// </summary>
    public float maxLoopTime = 2f;

    public bool exiting;
    public bool entering;
    /// <summary>
    /// Set to 1 s in the Other role when AltAnimExit is seen; exiting stays true until it counts
    /// down to zero.
    /// </summary>
    private float exitTimer;
    public bool hasExitCondition;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo,
        int layerIndex)
    {
        // Clears AltAnimExit so a value already set before entry does not end this state on its
        // first update.
        animator.SetBool("AltAnimExit", false);
        maxLoopTime = animator.GetFloat("AltAnimLoopTime");
        exiting = false;
        entering = true;
        if (role == IdleAnimatorRole.Idle)
        {
            loopCounter = 0;
            loopCounterOffset = 0;
            // The int overload of Random.Range excludes its upper bound, so the +1 makes
            // idleLoopMax reachable; example: min 2, max 4 gives 2, 3 or 4.
            loopTarget = UnityEngine.Random.Range(idleLoopMin, idleLoopMax + 1);
        }
        else if (role == IdleAnimatorRole.Other)
        {
            animator.SetInteger("AltAnimBlend", 0);
            loopTimer = 0f;
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo,
        int layerIndex)
    {
        if (exiting)
        {
            exitTimer -= Time.deltaTime;
            if (exitTimer <= 0f)
            {
                exiting = false;
            }
        }
        if (role == IdleAnimatorRole.Idle && !exiting)
        {
            if(animator.GetBool("AltAnimExit"))
            {
                animator.SetBool("AltAnimExit", false);
            }
            // Adds the last frame's advance to the progress in the current cycle so that the
            // crossing of 1 is caught a frame early; example: loopCounter 0, previous 0.95, now
            // 0.98 gives 1.01.
            normalizedTime = stateInfo.normalizedTime - loopCounter +
                (stateInfo.normalizedTime - prevNormalizedTime);
            prevNormalizedTime = stateInfo.normalizedTime;
            bool checkLoopCount = false;
            // Loops count toward the target when there are no conditions or when none of them is
            // met.
            if (exitConditions.Count > 0)
            {
                if (!CheckCondition(animator))
                {
                    checkLoopCount = true;
                }
                else
                {
                    checkLoopCount = false;
                }
            }
            else
            {
                checkLoopCount = true;
            }
            if (normalizedTime > 1f)
            {
                loopCounter++;
                // While a condition holds the offset grows with the counter, so their difference
                // stays the same and the exit is postponed.
                if(!checkLoopCount)
                {
                    loopCounterOffset++;
                }
                // Example: loopTarget 3 with no conditions ends the idle on the third counted
                // crossing, when loopCounter reaches 3 with offset 0.
                if (loopCounter - loopCounterOffset >= this.loopTarget)
                {
                    if(!animator.GetBool("Expectant"))
                    {
                        // The int Range gives 1 or 2, choosing one of two alternate animations.
                        animator.SetInteger("AltAnimBlend",
                            UnityEngine.Random.Range(1, 3));
                    }
                    exiting = true;
                }
            }
        }
        else if (role == IdleAnimatorRole.Other)
        {
            // Each update that sees AltAnimExit set restarts the one-second hold on exiting.
            if(animator.GetBool("AltAnimExit"))
            {
                exiting = true;
                exitTimer = 1f;
            }
            if (loopable && !exiting)
            {
                loopTimer += Time.deltaTime;
                // Example: with AltAnimLoopTime 2, the trigger fires on the first update after the
                // state has run for more than 2 s.
                if (loopTimer > maxLoopTime)
                {
                    exiting = true;
                    animator.SetTrigger("AltAnimExit");
                }
            }

            if (exitConditions.Count > 0)
            {
                if (!exiting)
                {
                    var exit = CheckCondition(animator);

                    if (exit)
                    {
                        exiting = true;
                        animator.SetTrigger("AltAnimExit");
                    }
                }
            }
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo,
        int layerIndex)
    {

    }

    public override void OnStateMachineExit(Animator animator, int stateMachinePathHash)
    {
        // Returns the blend to 0 when leaving the sub-state machine, so the next entry does not
        // start from a stale alternate choice.
        animator.SetInteger("AltAnimBlend", 0);
        base.OnStateMachineExit(animator, stateMachinePathHash);
    }

    /// <summary>
    /// Checks conditions in list order and returns at the first one met; the Equal comparison is an
    /// exact float test.
    /// </summary>
    private bool CheckCondition(Animator animator)
    {
        foreach (var exitCondition in exitConditions)
        {
            if (exitCondition.conditionType == ConditionType.Float)
            {
                if (exitCondition.conditionFloat == GreaterLessOrEquals.Greater)
                {
                    if (animator.GetFloat(exitCondition.exitParameterName) > exitCondition.exitFloat)
                    {
                        return true;
                    }
                }
                else if (exitCondition.conditionFloat == GreaterLessOrEquals.GreaterOrEqual)
                {
                    if (animator.GetFloat(exitCondition.exitParameterName) >= exitCondition.exitFloat)
                    {
                        return true;
                    }
                }
                else if (exitCondition.conditionFloat == GreaterLessOrEquals.Equal)
                {
                    if (animator.GetFloat(exitCondition.exitParameterName) == exitCondition.exitFloat)
                    {
                        return true;
                    }
                }
                else if (exitCondition.conditionFloat == GreaterLessOrEquals.LessOrEqual)
                {
                    if (animator.GetFloat(exitCondition.exitParameterName) <= exitCondition.exitFloat)
                    {
                        return true;
                    }
                }
                else if (exitCondition.conditionFloat == GreaterLessOrEquals.Less)
                {
                    if (animator.GetFloat(exitCondition.exitParameterName) < exitCondition.exitFloat)
                    {
                        return true;
                    }
                }
            }
            else if (exitCondition.conditionType == ConditionType.Bool)
            {
                if (exitCondition.conditionBool == TrueOrFalse.True)
                {
                    if (animator.GetBool(exitCondition.exitParameterName))
                    {
                        return true;
                    }
                }
                else if (exitCondition.conditionBool == TrueOrFalse.False)
                {
                    if (!animator.GetBool(exitCondition.exitParameterName))
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }
}
