/*
 * The base class for mission screen data, holding the mission's avatar image.
 */
using UnityEngine;

public class MissionScreenData : ScriptableObject
{
    public MissionAvatarImage avatarImage;
}
