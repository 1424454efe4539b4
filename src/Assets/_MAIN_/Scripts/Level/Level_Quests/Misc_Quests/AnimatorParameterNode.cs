/*
 * Quest step that sets one bool or fires one trigger on an Animator when enabled, then reports
 * itself done on Update. Skip applies the same change before finishing, so skipping leaves the
 * Animator in the same state.
 */
using UnityEngine;

public class AnimatorParameterNode : GameNode
{
    /// <summary>
    /// Describes one parameter change for NPCAnimatorParameterNode lists; Value is ignored for
    /// triggers.
    /// </summary>
    [System.Serializable]
    public struct AnimatorParameterPacket
    { 
        public AnimatorParameterType Type;
        public string Name;
        public bool Value;
    }
    public enum AnimatorParameterType
    {
        BOOL,
        TRIGGER
    }

    public AnimatorParameterType parameterType;
    public Animator animator;
    public new string name;
    public bool value;

    private void OnEnable()
    {
        SetParameter();
    }

    private void Update()
    {
        onStepDone.Invoke(this);
    }

    private void SetParameter() 
    {
        switch (parameterType)
        {
            case AnimatorParameterType.BOOL:
                animator.SetBool(name, value);
                break;
            case AnimatorParameterType.TRIGGER:
                animator.SetTrigger(name);
                break;
        }
    }

    public override void Skip(System.Action skipDone)
    {
        SetParameter();
        base.Skip(skipDone);
    }
}
