/*
 * Asset pairing one audio clip with its playback settings: looping, pitch range, spatial blend,
 * per-axis distance attenuation and limits on repeated copies of the same sound.
 */
using UnityEngine;

namespace Fenmetro
{
    [CreateAssetMenu(menuName = "Fenmetro/Audio/Sfx")]
    public class Sfx : ScriptableObject
    {
        /// <summary>
        /// Serializable so Unity saves and shows it inline within the Sfx asset.
        /// </summary>
        [System.Serializable]
        public class SfxProps
        {
            public bool _loop;

            public bool _randomPitched;

            public bool _spatialBlended;

            public bool _checkConsecutiveSfx;

            public float _maxVolume = 1;

            /// <summary>
            /// The equal defaults give a pitch range of exactly 1 to 1.
            /// </summary>
            public float _minPitch = 1;

            public float _maxPitch = 1;

            public Vector3 _minDistance = Vector3.one;

            /// <summary>
            /// Distances are per axis, with separate attenuation curves for the XY plane and for Z.
            /// </summary>
            public Vector3 _maxDistance = new Vector3(100f, 100f, 200f);

            public AnimationCurve _attenuationCurveXY = HAnimationCurve.linear_00_11;

            public AnimationCurve _attenuationCurveZ = HAnimationCurve.linear_00_11;

            public int _maxSameSfx = 2;

            public float _sameSfxTimeThrehold = 0.2f;
        }

        public AudioClip _audioClip;

        public SfxProps _props;
    }
}
