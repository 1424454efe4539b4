using UnityEngine;
using System;

public class RalreliaIntroLogo : MonoBehaviour
{
    public Animator animator;

    public Action onAnimationOut = () => { };

    /// <summary>
    /// Call by Animation as event.
    /// </summary>
    public void AnimationOut() 
    {
        onAnimationOut();
    }


}
