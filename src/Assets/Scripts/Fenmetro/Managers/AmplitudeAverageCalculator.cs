/*
 * Turns the amplitude readings of whichever music source is playing into smoothed values for
 * inspection, for three bands plus a weighted total, and for eight finer bands. Init adds a
 * GetAverageAmplitude analyzer to every music AudioSource of the AudioManager. Each Update then
 * reads that analyzer on the playing source. It maps each reading into the range valueMin to
 * valueMax and eases it toward the new value. The previous frame's result is kept in a matching
 * prev field.
 */
using UnityEngine;
using Fenmetro;

namespace Fenmetro
{
    /// <summary>
    /// Unity adds an AudioManager when this component is added, so the audioManager lookup has one
    /// on the same GameObject.
    /// </summary>
    [RequireComponent(typeof(AudioManager))]
    public class AmplitudeAverageCalculator : MonoBehaviour
    {
        [Header("Amplitude")]
        public float       valueMin=0.1f;
        public float       valueMax=1;
        /// <summary>
        /// Each frame the smoothed value closes Time.deltaTime * lerpSpeed of the gap. At 60 fps
        /// that is about 0.17 of the gap. Mathf.Lerp clamps the factor to 1, so at 10 fps or slower
        /// the raw mapped value is used unsmoothed.
        /// </summary>
        public float       lerpSpeed=10;

        //Inspector:Debug
        public float valueL;
        public float valueM;
        public float valueH;
        public float valueT;
        public float value1;
        public float value2;
        public float value3;
        public float value4;
        public float value5;
        public float value6;
        public float value7;
        public float value8;

        //Private
        private CompGetter<AudioManager> _audioManager = new CompGetter<AudioManager>();
        /// <summary>
        /// Every prev field starts at 0, so smoothed values ramp up from 0 over the first frames
        /// rather than jumping to the first reading.
        /// </summary>
        private float                    prevValueL;
        private float                    prevValueM;
        private float                    prevValueH;
        private float                    prevValue1;
        private float                    prevValue2;
        private float                    prevValue3;
        private float                    prevValue4;
        private float                    prevValue5;
        private float                    prevValue6;
        private float                    prevValue7;
        private float                    prevValue8;
        /// <summary>
        /// The three weights sum to 1, so valueT is a weighted average of the three smoothed bands.
        /// </summary>
        private float                    weightL  =0.6f;
        private float                    weightM  =0.3f;
        private float                    weightH  =0.1f;
        /// <summary>
        /// Selects the buffered amplitude fields over the raw ones in every band's mapping.
        /// </summary>
        private bool                     bBuffer  =true;


        AudioManager audioManager => _audioManager.Get(this);

        /// <summary>
        /// Must run before the first Update. Otherwise the playing source has no
        /// GetAverageAmplitude, and gAmpl is null when Update reads from it. Calling it again adds
        /// another analyzer to each source.
        /// </summary>
        public void Init()
        {
            AudioSource[] musicAudioSources = audioManager.musicAudioSources;
            for (int i = 0; i < musicAudioSources.Length; i++)
            {
                GameObject musicChannelObj = musicAudioSources[i].gameObject;
                var getAMpl = musicChannelObj.AddComponent<GetAverageAmplitude>();
                getAMpl._audioSource = musicAudioSources[i];
            }
        }
        // Update is called once per frame
        void Update()
        {
            // Looking this up every frame lets the values follow a switch to a different playing
            // music source.
            GetAverageAmplitude gAmpl = audioManager.GetMusicPlayingAudioSource().GetComponent<GetAverageAmplitude>();

            ////
            //Amplitudewith 8 bands
            ////

            valueL = 0;
            if (bBuffer)
                valueL = valueMin+(gAmpl._amplitudeBufferL*(valueMax-valueMin));
            else
                valueL = valueMin+(gAmpl._AmplitudeL*(valueMax-valueMin));

            // Example: with prevValueL 0.1, a target of 0.55 and a factor of 0.167, the result is
            // 0.1 + 0.45 * 0.167 ≈ 0.175.
            valueL    = Mathf.Lerp(prevValueL, valueL, Time.deltaTime*lerpSpeed);
            prevValueL= valueL;

            valueM = 0;
            if (bBuffer)
                valueM = valueMin+(gAmpl._amplitudeBufferM*(valueMax-valueMin));
            else
                valueM = valueMin+(gAmpl._AmplitudeM*(valueMax-valueMin));

            valueM    = Mathf.Lerp(prevValueM, valueM, Time.deltaTime*lerpSpeed);
            prevValueM= valueM;

            valueH = 0;
            if (bBuffer)
                valueH = valueMin+(gAmpl._amplitudeBufferH*(valueMax-valueMin));
            else
                valueH = valueMin+(gAmpl._AmplitudeH*(valueMax-valueMin));

            valueH    = Mathf.Lerp(prevValueH, valueH, Time.deltaTime*lerpSpeed);
            prevValueH= valueH;

            valueT = 0;
            // Example: L 0.55, M 0.3 and H 0.1 give 0.33 + 0.09 + 0.01 = 0.43.
            valueT = (valueL*weightL) + (valueM*weightM) + (valueH*weightH);

            // The eight finer bands use the same mapping and smoothing, but none of them feeds
            // valueT.
            if (bBuffer)
                value1 = valueMin+(gAmpl._amplitudeBuffer1*(valueMax-valueMin));
            else
                value1 = valueMin+(gAmpl._Amplitude1*(valueMax-valueMin));

            value1    = Mathf.Lerp(prevValue1, value1, Time.deltaTime*lerpSpeed);
            prevValue1= value1;

            if (bBuffer)
                value2 = valueMin+(gAmpl._amplitudeBuffer2*(valueMax-valueMin));
            else
                value2 = valueMin+(gAmpl._Amplitude2*(valueMax-valueMin));

            value2    = Mathf.Lerp(prevValue2, value2, Time.deltaTime*lerpSpeed);
            prevValue2= value2;

            if (bBuffer)
                value3 = valueMin+(gAmpl._amplitudeBuffer3*(valueMax-valueMin));
            else
                value3 = valueMin+(gAmpl._Amplitude3*(valueMax-valueMin));

            value3    = Mathf.Lerp(prevValue3, value3, Time.deltaTime*lerpSpeed);
            prevValue3= value3;

            if (bBuffer)
                value4 = valueMin+(gAmpl._amplitudeBuffer4*(valueMax-valueMin));
            else
                value4 = valueMin+(gAmpl._Amplitude4*(valueMax-valueMin));

            value4    = Mathf.Lerp(prevValue4, value4, Time.deltaTime*lerpSpeed);
            prevValue4= value4;

            if (bBuffer)
                value5 = valueMin+(gAmpl._amplitudeBuffer5*(valueMax-valueMin));
            else
                value5 = valueMin+(gAmpl._Amplitude5*(valueMax-valueMin));

            value5    = Mathf.Lerp(prevValue5, value5, Time.deltaTime*lerpSpeed);
            prevValue5= value5;

            if (bBuffer)
                value6 = valueMin+(gAmpl._amplitudeBuffer6*(valueMax-valueMin));
            else
                value6 = valueMin+(gAmpl._Amplitude6*(valueMax-valueMin));

            value6    = Mathf.Lerp(prevValue6, value6, Time.deltaTime*lerpSpeed);
            prevValue6= value6;

            if (bBuffer)
                value7 = valueMin+(gAmpl._amplitudeBuffer7*(valueMax-valueMin));
            else
                value7 = valueMin+(gAmpl._Amplitude7*(valueMax-valueMin));

            value7    = Mathf.Lerp(prevValue7, value7, Time.deltaTime*lerpSpeed);
            prevValue7= value7;

            if (bBuffer)
                value8 = valueMin+(gAmpl._amplitudeBuffer8*(valueMax-valueMin));
            else
                value8 = valueMin+(gAmpl._Amplitude8*(valueMax-valueMin));

            value8    = Mathf.Lerp(prevValue8, value8, Time.deltaTime*lerpSpeed);
            prevValue8= value8;

        }
    }
}
