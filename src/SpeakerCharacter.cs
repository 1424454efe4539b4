/*
 * Groups inspector references to speaker and look-at animators, a director and a target.
 */
using UnityEngine;

public class SpeakerCharacter : MonoBehaviour
{
    public Animator speakerAnimator;
    public LookAtTargetDirector lookAtTargetDirector;
    public Animator lookAtAnimator;
    public Transform target;
}
