/*
 * Writes configured Animator parameters when its state is entered or exited, and repeatedly while
 * the state plays. Each Param names one parameter and carries a value for every kind, but only the
 * field matching paramType is written, and a Trigger uses only the name. OnStateEnter and
 * OnStateExit apply their lists once. OnStateUpdate applies updateSetParam each time the shared
 * timer passes updateSetDelay, then restarts the timer. The exiting flag set on exit turns the
 * next timer expiry into a flag reset instead of a write.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AnimatorSetParam : StateMachineBehaviour
{
    [Serializable]
    public class Param
    {
        /// <summary>
        /// Selects which one of the value fields below is written; the others are ignored for this
        /// entry.
        /// </summary>
        public ParamType paramType;
        public bool paramBool;
        public float paramFloat;
        public int paramInt;
        public string paramName;
    }
    public enum ParamType
    {
        Bool,
        Trigger,
        Float,
        Int
    }

    /// <summary>
    /// Entries are applied in list order, so a later entry with the same name overwrites an earlier
    /// one within a call.
    /// </summary>
    public List<Param> enterSetParam = new List<Param>();
    public List<Param> exitSetParam = new List<Param>();
    public List<Param> updateSetParam = new List<Param>();

    /// <summary>
    /// Seconds between repeats of updateSetParam; the test is strict, so even 0 skips the update on
    /// which the timer was reset to zero.
    /// </summary>
    public float updateSetDelay = 0f;
    private float timer;
    /// <summary>
    /// Set by OnStateExit so that the next expiry of the timer only clears this flag rather than
    /// writing updateSetParam.
    /// </summary>
    private bool exiting = false;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        timer = 0f;
        exiting = false;
        foreach (var param in enterSetParam)
        {
            if (param.paramType == ParamType.Bool)
            {
                animator.SetBool(param.paramName, param.paramBool);
            }
            else if (param.paramType == ParamType.Trigger)
            {
                animator.SetTrigger(param.paramName);
            }
            else if (param.paramType == ParamType.Float)
            {
                animator.SetFloat(param.paramName, param.paramFloat);
            }
            else if (param.paramType == ParamType.Int)
            {
                animator.SetInteger(param.paramName, param.paramInt);
            }
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Example: with updateSetDelay 0.5 and 0.2 s frames, the tested timer reads 0, 0.2, 0.4,
        // 0.6, so the list is written on the fourth update and the timer restarts at 0.
        if (timer > updateSetDelay)
        {
            if (!exiting)
            {
                foreach (var param in updateSetParam)
                {
                    if (param.paramType == ParamType.Bool)
                    {
                        animator.SetBool(param.paramName, param.paramBool);
                    }
                    else if (param.paramType == ParamType.Trigger)
                    {
                        animator.SetTrigger(param.paramName);
                    }
                    else if (param.paramType == ParamType.Float)
                    {
                        animator.SetFloat(param.paramName, param.paramFloat);
                    }
                    else if (param.paramType == ParamType.Int)
                    {
                        animator.SetInteger(param.paramName, param.paramInt);
                    }
                }
            }
            else
            {
                exiting = false;
            }
            // Restarts the interval both after writing the list and after clearing the exit flag.
            timer = 0f;
        }
        // Added after the check, so each test sees only the time from earlier frames.
        timer += Time.deltaTime;
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        exiting = true;
        timer = 0f;
        foreach (var param in exitSetParam)
        {
            if (param.paramType == ParamType.Bool)
            {
                animator.SetBool(param.paramName, param.paramBool);
            }
            else if (param.paramType == ParamType.Trigger)
            {
                animator.SetTrigger(param.paramName);
            }
            else if (param.paramType == ParamType.Float)
            {
                animator.SetFloat(param.paramName, param.paramFloat);
            }
            else if (param.paramType == ParamType.Int)
            {
                animator.SetInteger(param.paramName, param.paramInt);
            }
        }
    }
}
