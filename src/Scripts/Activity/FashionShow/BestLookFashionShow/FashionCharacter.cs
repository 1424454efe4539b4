/*
 * Holds the animator and playable director of a fashion show character for other components to
 * drive.
 */
using UnityEngine;
using UnityEngine.Playables;

public class FashionCharacter : MonoBehaviour
{
    public Animator animator;
    public PlayableDirector playableDirector;
}
