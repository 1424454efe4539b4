/*
 * Holds a RandomAudioClip reference for pick sounds and has no behaviour.
 */
using UnityEngine;

public class LevelSounds : MonoBehaviour
{
    public RandomAudioClip pickSounds;
}
