/*
 * Sets the animator's "open" bool to close or open the box animation.
 */
using UnityEngine;

public class RunnerBoxCloser : MonoBehaviour
{
    [SerializeField] private Animator animator;

    public void CloseBox()
    {
        animator.SetBool("open", false);
    }

    public void OpenBox()
    {
        animator.SetBool("open", true);
    }

}
