/*
 * Asset that picks a random clip from a list, optionally never the same clip twice in a row.
 */
using Fenmetro;
using System;
using UnityEngine;

namespace Fenmetro
{
    [CreateAssetMenu(menuName = "Fenmetro/Audio/RandomSfx")]
    public class RandomSfx : ScriptableObject
    {
        public AudioClip[] _audioClips;

        public bool _canRepeat = false;

        /// <summary>
        /// Not serialized, so the memory of the previous pick resets when the asset reloads.
        /// </summary>
        AudioClip lastClip;

        public AudioClip Pick()
        {
            AudioClip newClip;

            // When repeats are off, this rerolls until the pick differs from the last one. With a
            // single clip, repeats are allowed so the loop cannot spin forever.
            do
            {
                newClip = _audioClips[UnityEngine.Random.Range(0, _audioClips.Length)];

            } while (_canRepeat == false && _audioClips.Length > 1 && lastClip == newClip);

            lastClip = newClip;

            return newClip;
        }
    }
}
