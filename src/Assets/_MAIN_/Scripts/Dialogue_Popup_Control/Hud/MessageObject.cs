/*
 * A ScriptableObject asset describing one dialogue line: its text and audio localization terms,
 * speaker, answer options, camera shot, and timed per-character body, facial and look-at cues.
 * ResetParams must run when the line starts so that startTime and every cue index are fresh. Each
 * call to an Update method then compares elapsed time with cumulative step lengths, derived from
 * the audio length, so each step fires once. AutoComplete and GetCharacterCode derive settings
 * from marker substrings in the text term.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/MessageObject", order = 1)]
public class MessageObject : ScriptableObject
{
    [I2.Loc.TermsPopup]
    public string textTerm;
    [I2.Loc.TermsPopup]
    public string audioTerm;
    public SpeakerTitle title;
    public string npcName;
    public string speakerCharacterName = "";
    [SerializeField]
    public LocalizedTerm[] options;
    public bool autoComplete;
    public float gap = 0.5f;

    /// <summary>
    /// Passed to CameraShots.Activate by CameraMessageOptionsNode; AutoComplete resets it to -1.
    /// </summary>
    public int cameraIndex = -1;

    /// <summary>
    /// The cue arrays default to empty, so the Update loops simply do nothing for a message without
    /// cues.
    /// </summary>
    public Expressions[] bodyExpressions = new Expressions[0];
    public Expressions[] facialExpressions = new Expressions[0];
    public CharacterLookTargets[] lookAtTargets = new CharacterLookTargets[0];

    public LookAnimParameters[] lookAnimParameters = new LookAnimParameters[0];

    /// <summary>
    /// When true, PopupAudio stops the other audio source as this line starts.
    /// </summary>
    public bool stopPrevoiusAudio = true;

    /// <summary>
    /// Set by ResetParams; the three Update methods measure elapsed time from it.
    /// </summary>
    internal float startTime;

    public void AutoComplete() {
        // Terms marked as a question, retry or repeat get two answer options, taken from entries 1
        // and 2 of the ListOfLocalizedTerms resource. Every other term gets none, which makes
        // PopupHudConversation show the conversation panel instead of the selection panel.
        if (textTerm.Contains("_QUESTION_") || textTerm.Contains("_RETRY_") || textTerm.Contains("_REPEAT_"))
        {
            options = new LocalizedTerm[2];
            options[0] = (Resources.Load("ListOfLocalizedTerms") as ListOfLocalizedTerms).localizedTerms[1];
            options[1] = (Resources.Load("ListOfLocalizedTerms") as ListOfLocalizedTerms).localizedTerms[2];
        }
        else 
        {
            options = new LocalizedTerm[0];
        }
        // The speaker comes from the first marker found, in the order SN, HC, IZ, PP, ZP; for
        // example, a term containing both _SN_ and _HC_ yields SUNNY. No marker gives NONE.
        title = textTerm.Contains("_SN_") ? SpeakerTitle.SUNNY : (textTerm.Contains("_HC_") ? SpeakerTitle.HITCH : (textTerm.Contains("_IZ_") ? SpeakerTitle.IZZY : (textTerm.Contains("_PP_") ? SpeakerTitle.PIPP : (textTerm.Contains("_ZP_") ? SpeakerTitle.ZIPP : SpeakerTitle.NONE))));
        // The audio term is derived by prefix, so a text term X becomes Audio_X.
        audioTerm = "Audio_" + textTerm;
        cameraIndex = -1;
    }

    public string GetCharacterCode() {
        // Returns the code for the first marker found in the fixed order below. A null term or no
        // match gives an empty string. Matching is by substring with underscores on both sides, so
        // _PaintShop3_ is not caught by the earlier _PaintShop_ test.
        return textTerm == null ? "" :
            textTerm.Contains("_SN_") ? "SN" : 
            (textTerm.Contains("_HC_") ? "HC"  : 
            (textTerm.Contains("_IZ_") ? "IZ" : 
            (textTerm.Contains("_PP_") ? "PP" : 
            (textTerm.Contains("_ZP_") ? "ZP" :
            (textTerm.Contains("_Narrator_") ? "Narrator" :
            (textTerm.Contains("_Sprout_") ? "Sprout" :
            (textTerm.Contains("_Thunder_") ? "Thunder" :
            (textTerm.Contains("_Primrose_") ? "Primrose" :
            (textTerm.Contains("_SmoothieShop_") ? "SmoothieShop" :
            (textTerm.Contains("_PaintShop_") ? "PaintShop" :
            (textTerm.Contains("_FashionPony_") ? "FashionPony" :
            (textTerm.Contains("_FlowerShop_") ? "FlowerShop" :
            (textTerm.Contains("_ShopKeeper1_") ? "ShopKeeper1" :
            (textTerm.Contains("_ShopKeeper2_") ? "ShopKeeper2" :
            (textTerm.Contains("_ShopKeeper3_") ? "ShopKeeper3" :
            (textTerm.Contains("_Zoom_") ? "Zoom" :
            (textTerm.Contains("_PumpkinLady_") ? "PumpkinLady" :
            (textTerm.Contains("_PaintGuy2_") ? "PaintGuy2" :
            (textTerm.Contains("_PaintShop3_") ? "PaintShop3" :
            (textTerm.Contains("_RedFloatGuy_") ? "RedFloatGuy" :
            (textTerm.Contains("_Crowd1_") ? "Crowd1" :
            (textTerm.Contains("_Crowd2_") ? "Crowd2" :
            (textTerm.Contains("_ScaredNPC_") ? "ScaredNPC" : "")
        )))))))))))))))))))))); 
    }

    public void StartEmotions()
    {
        
    }

    internal void ResetParams()
    {
        // Backdating by 0.0001 s makes elapsed time strictly positive even on a call in the same
        // frame. The first step, which starts at 0, therefore passes the elapsed > duration test
        // at once.
        startTime = Time.time - 0.0001f;
        // Returning every index to -1 lets all steps fire again when the line restarts.
        foreach (var characterBodyExpressions in bodyExpressions)
        {
            characterBodyExpressions.index = -1;
        }
        foreach (var characterFacialExpressions in facialExpressions)
        {
            characterFacialExpressions.index = -1;
        }
        foreach (var characterLookTargets in lookAtTargets)
        {
            characterLookTargets.index = -1;
        }
    }

    /// <summary>
    /// Fires at most one new body animation step per character per call. Step i becomes due once
    /// elapsed time passes the summed lengths of steps 0 to i-1, where each length is
    /// multiplierDuration × soundDuration. For example, with 4 s of sound and multipliers 0.5 and
    /// 1, step 0 fires on the first call and step 1 once elapsed time exceeds 2 s, with a length of
    /// 4 s.
    /// </summary>
    public void UpdateBodyExpressions(MessageSequenceQuestNode messageSequenceQuestNode, float soundDuration)
    {
        var elapsed = Time.time - startTime;
        foreach (var characterBodyExpressions in bodyExpressions)
        {
            var duration = 0f;
            for (var expressionsIndex = 0; expressionsIndex < characterBodyExpressions.expressionParams.Length; expressionsIndex++)
            {
                var currentExpressionParams = characterBodyExpressions.expressionParams[expressionsIndex];
                var currentDuration = currentExpressionParams.multiplierDuration * soundDuration;
                // The index test skips steps already applied. The first due step wins and the loop
                // breaks, so a call that comes late catches up only one step at a time.
                if (characterBodyExpressions.index < expressionsIndex && elapsed > duration)
                {
                    characterBodyExpressions.index = expressionsIndex;
                    var character = messageSequenceQuestNode.GetCharacter();
                    // The node's current speaker is used directly; any other character name is
                    // looked up as a scene resource.
                    var speakerCharacter = characterBodyExpressions.characterName == character.code ? character.speakerCharacter : messageSequenceQuestNode.GetResource<SpeakerCharacter>(characterBodyExpressions.characterName);
                    // The index is advanced before this check, so a missing character skips the
                    // step instead of retrying it on the next call.
                    if (!speakerCharacter)
                        break;

                    // The step's animation ID and its length in seconds go to the AltAnimBlend and
                    // AltAnimLoopTime Animator parameters.
                    speakerCharacter.speakerAnimator.SetInteger("AltAnimBlend", currentExpressionParams.animationID);
                    speakerCharacter.speakerAnimator.SetFloat("AltAnimLoopTime", currentDuration);
                    break;
                }
                duration += currentDuration;
            }
        }
    }

    /// <summary>
    /// Uses the same scheduling as UpdateBodyExpressions, but sets the Emote and EmoteDuration
    /// Animator parameters instead.
    /// </summary>
    public void UpdateFacialExpressions(MessageSequenceQuestNode messageSequenceQuestNode, float soundDuration)
    {
        var elapsed = Time.time - startTime;
        foreach (var characterFacialExpressions in facialExpressions)
        {
            var duration = 0f;
            for (var expressionsIndex = 0; expressionsIndex < characterFacialExpressions.expressionParams.Length; expressionsIndex++)
            {
                var currentExpressionParams = characterFacialExpressions.expressionParams[expressionsIndex];
                var currentDuration = currentExpressionParams.multiplierDuration * soundDuration;
                if (characterFacialExpressions.index < expressionsIndex && elapsed > duration)
                {
                    characterFacialExpressions.index = expressionsIndex;
                    var character = messageSequenceQuestNode.GetCharacter();
                    var speakerCharacter = characterFacialExpressions.characterName == character.code ? character.speakerCharacter : messageSequenceQuestNode.GetResource<SpeakerCharacter>(characterFacialExpressions.characterName);
                    if (!speakerCharacter)
                        break;

                    speakerCharacter.speakerAnimator.SetInteger("Emote", currentExpressionParams.animationID);
                    speakerCharacter.speakerAnimator.SetFloat("EmoteDuration", currentDuration);
                    break;
                }
                duration += currentDuration;
            }
        }
    }

    /// <summary>
    /// Uses the same scheduling, but points each character's look-at director at a target. The
    /// target is the speaker's own LookAtTarget when the target name equals the speaker's code,
    /// otherwise a named resource.
    /// </summary>
    public void UpdateLookAtTargets(MessageSequenceQuestNode messageSequenceQuestNode, float soundDuration)
    {
        var elapsed = Time.time - startTime;
        foreach (var characterLookTargets in lookAtTargets)
        {
            var duration = 0f;
            for (var lookTargetsIndex = 0; lookTargetsIndex < characterLookTargets.targetParams.Length; lookTargetsIndex++)
            {
                var currentLookTargetsParams = characterLookTargets.targetParams[lookTargetsIndex];
                var currentDuration = currentLookTargetsParams.multiplierDuration * soundDuration;
                if (characterLookTargets.index < lookTargetsIndex && elapsed > duration)
                {
                    characterLookTargets.index = lookTargetsIndex;
                    var character = messageSequenceQuestNode.GetCharacter();
                    var speakerCharacter = characterLookTargets.characterName == character.code ? character.speakerCharacter : messageSequenceQuestNode.GetResource<SpeakerCharacter>(characterLookTargets.characterName);
                    // When the character is missing, the loop goes on to the next step within this
                    // same call instead of breaking.
                    if (speakerCharacter)
                    {
                        var target = currentLookTargetsParams.targetName == character.code ? character.GetComponent<LookAtTarget>() : messageSequenceQuestNode.GetResource<LookAtTarget>(currentLookTargetsParams.targetName);
                        if (!target)
                            break;

                        // The override flag and the override transform are set together, taken
                        // from the target's own target field.
                        speakerCharacter.lookAtTargetDirector.useLookAtTargetOverride = true;
                        speakerCharacter.lookAtTargetDirector.lookAtTargetOverride = target.target;
                        break;
                    }
                }
                duration += currentDuration;
            }
        }
    }
}
