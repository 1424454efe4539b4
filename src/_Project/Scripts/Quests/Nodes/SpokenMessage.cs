/*
 * Drives speaker animations for quest messages. SpeakIt finds the message's speaking character and
 * fires its Talk trigger with the sound duration after clearing exit triggers; StopIt fires the
 * exit triggers. Both rely on GetSpeakerCharacter, which looks up a SpeakerCharacter resource by
 * name through questNode and falls back to the player character's own speaker when the message's
 * character code matches the player's code.
 */
using I2.Loc;
using UnityEngine;

public class SpokenMessage : MonoBehaviour
{
    public string NPCSUBSTRING => NPCSubstring;

    public GameNode questNode;

    [SerializeField] private string NPCSubstring = "_NPC";
    
    /// <summary>
    /// Speak
    /// </summary>
    /// <param name="messageObject"></param>
    /// <param name="soundDuration"></param>
    public void SpeakIt(MessageObject messageObject, float soundDuration)
    {
        // Nothing happens for a zero or negative duration or a null message.
        if (0.0 < soundDuration && null != messageObject)
        {
            // ResetParams
            messageObject.ResetParams();

            // Character to talk
            SpeakerCharacter spokener = GetSpeakerCharacter(messageObject);

            // Only animation if someone does it
            if (null != spokener &&
                !string.IsNullOrEmpty(LocalizationManager.GetTranslation(messageObject.textTerm)))
            {
                // Reset exit
                spokener.speakerAnimator.ResetTrigger("AltAnimExit");
                // Animator triggers stay set until consumed, so a leftover exit trigger could end
                // the new talk animation at once.
                spokener.speakerAnimator.ResetTrigger("TalkExit");
                spokener.speakerAnimator.ResetTrigger("EmoteExit");

                spokener.speakerAnimator.SetTrigger("Talk");
                spokener.speakerAnimator.SetFloat("TalkDuration", soundDuration);
            }
        }
    }
    
    /// <summary>
    /// Stop
    /// </summary>
    /// <param name="messageObject"></param>
    public void StopIt(MessageObject messageObject)
    {
        if (null != messageObject)
        {
            SpeakerCharacter spokener = GetSpeakerCharacter(messageObject);
            if (null != spokener)
            {
                spokener.speakerAnimator.SetTrigger("AltAnimExit");
                spokener.speakerAnimator.SetTrigger("TalkExit");
            }
        }
    }

    /// <summary>
    /// GetSpeakerCharacter
    /// </summary>
    /// <param name="messageObject"></param>
    /// <returns></returns>
	public SpeakerCharacter GetSpeakerCharacter(MessageObject messageObject)
    {
        string code = messageObject.GetCharacterCode();
        // An explicit speakerCharacterName wins; otherwise the name is the character code plus
        // NPCSubstring, so code X with the default becomes X_NPC.
        string characterName = string.IsNullOrEmpty(messageObject.speakerCharacterName) ? code + NPCSubstring : messageObject.speakerCharacterName;
        
        SpeakerCharacter character = questNode.GetResource<SpeakerCharacter>(characterName);
        MLPCharacter character2 = questNode.GetCharacter();

        // The player-character fallback applies only when no resource of that name was found.
        if (null == character && code == character2.code)
        {
            character = character2.speakerCharacter;
        }
        return character;
    }

    public SpeakerCharacter GetSpeakerCharacter(string characterCode)
    {

        // Same lookup as the message overload, but the name is always the given code plus
        // NPCSubstring.
        SpeakerCharacter character = questNode.GetResource<SpeakerCharacter>(characterCode + NPCSubstring);
        MLPCharacter character2 = questNode.GetCharacter();

        if (null == character && characterCode == character2.code)
        {
            character = character2.speakerCharacter;
        }
        return character;
    }
}
