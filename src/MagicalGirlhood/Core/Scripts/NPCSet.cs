/*
 * Gathers the SpeakerCharacter components on this object and its active descendants.
 */
using UnityEngine;
using Fenmetro;

public class NPCSet : MonoBehaviour
{
    public SpeakerCharacter[] GetSpeakerCharacters ()
    {
        return GetComponentsInChildren<SpeakerCharacter>();
    }
}
