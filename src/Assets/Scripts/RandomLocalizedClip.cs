/*
 * Sets a random localization term on the Localize component, then plays the audio source's current
 * clip once at the given volume scale.
 */
using I2.Loc;
using UnityEngine;

public class RandomLocalizedClip : MonoBehaviour
{
    public AudioSource audioSource;
    public Localize localize;
    [TermsPopup]
    public string[] terms = new string[0];

    public void PlayRandom()
    {
        PlayRandom(1f);
    }

    public void PlayRandom(float volumeScale)
    {
        // An empty terms array plays nothing.
        if (terms.Length == 0)
        {
            return;
        }
        // The integer Random.Range excludes its upper bound, so any index from 0 to Length-1 can
        // be picked.
        localize.Term = terms[Random.Range(0, terms.Length)];
        if (audioSource.clip != null)
        {
            audioSource.PlayOneShot(audioSource.clip, volumeScale);
        }
    }
}
