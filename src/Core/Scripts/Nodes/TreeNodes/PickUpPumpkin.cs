/*
 * Only holds a trigger and an animator reference for other code to use.
 */
using UnityEngine;

public class PickUpPumpkin : MonoBehaviour
{
    public CharacterTrigger trigger;
    public Animator animator;
}
