/*
 * An asset wrapping one sprite used as a mission avatar.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "MissionAvatar", menuName = "ScriptableObjects/MissionAvatarImage")]
public class MissionAvatarImage : ScriptableObject
{
    public Sprite image;
}
