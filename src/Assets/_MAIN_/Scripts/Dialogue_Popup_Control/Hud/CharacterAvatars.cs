/*
 * Switches the dialogue HUD's speaker portrait. For an NPC it hides every character avatar and
 * shows the generic NPC avatar with a localized title term; otherwise it shows only the avatar
 * matching the speaker title.
 */
using I2.Loc;
using UnityEngine;

public class CharacterAvatars : MonoBehaviour
{
    public GameObject[] avatars;
    public GameObject npcAvatar;
    public Localize npcTitle;

    public void Enable(SpeakerTitle speakerTitle, bool isNPC, string npcTerm = "")
    {
        int avatarIndex;
        if (isNPC)
        {
            for (avatarIndex = 0; avatarIndex < avatars.Length; avatarIndex++)
            {
                avatars[avatarIndex].SetActive(false);
            }
            npcAvatar.SetActive(true);
            npcTitle.SetTerm(npcTerm);
        }
        else
        {
            // Title values are offset by one from avatar slots: a title of value 1 shows
            // avatars[0], while a value of 0 gives -1 and matches no slot, so every avatar hides.
            avatarIndex = ((int)speakerTitle) - 1;
            npcAvatar.SetActive(false);
            for (int i = 0; i < avatars.Length; i++)
            {
                avatars[i].SetActive(i == avatarIndex);
            }
        }
    }
}
