/*
 * Each frame reads the source's spectrum into 512 bins and groups them into 8 bands of doubling
 * width. Each band is turned into values from 0 to 1, relative to the loudest that band has been
 * so far. Two series result: the raw band level, and a buffered level that jumps up with the band
 * but falls by a growing step. Per-band values go to the numbered fields; averages of bands 0-2,
 * 3-5 and 6-7 go to the L, M and H fields.
 */
using UnityEngine;

namespace Fenmetro
{
    public class GetAverageAmplitude : MonoBehaviour
    {
        public AudioSource _audioSource;

        public float _AmplitudeL, _AmplitudeM, _AmplitudeH;
        public float _amplitudeBufferL, _amplitudeBufferM, _amplitudeBufferH;
        public float _Amplitude1, _Amplitude2, _Amplitude3, _Amplitude4, _Amplitude5, _Amplitude6, _Amplitude7, _Amplitude8;
        public float _amplitudeBuffer1, _amplitudeBuffer2, _amplitudeBuffer3, _amplitudeBuffer4, _amplitudeBuffer5, _amplitudeBuffer6, _amplitudeBuffer7, _amplitudeBuffer8;

        /// <summary>
        /// 512 bins from channel 0; GetSpectrumData needs a power-of-two array length.
        /// </summary>
        private readonly float[] _samples = new float[512];
        private readonly float[] _freqBand = new float[8];
        private readonly float[] _bandBuffer = new float[8];
        private readonly float[] _bufferDecrease = new float[8];
        /// <summary>
        /// The per-band peak only ever grows, so one loud moment lowers that band's normalized
        /// values from then on.
        /// </summary>
        private readonly float[] _freqBandHighest = new float[8];
        private readonly float[] _audioBand = new float[8];
        private readonly float[] _audioBandBuffer = new float[8];

        void Update()
        {
            if (_audioSource == null)
            {
                return;
            }
            _audioSource.GetSpectrumData(_samples, 0, FFTWindow.Blackman);
            MakeFrequencyBands();
            for (int i = 0; i < 8; i++)
            {
                // A rise is followed at once and resets the fall step to 0.005. Otherwise the
                // buffer drops by the step, which grows 20% per frame (0.005, 0.006, 0.0072, ...),
                // and never goes below 0.
                if (_freqBand[i] > _bandBuffer[i])
                {
                    _bandBuffer[i] = _freqBand[i];
                    _bufferDecrease[i] = 0.005f;
                }
                else
                {
                    _bandBuffer[i] = Mathf.Max(0f, _bandBuffer[i] - _bufferDecrease[i]);
                    _bufferDecrease[i] *= 1.2f;
                }
                _freqBandHighest[i] = Mathf.Max(_freqBandHighest[i], _freqBand[i]);
                // Until a band has had a nonzero level, its normalized values stay 0, which avoids
                // dividing by zero.
                _audioBand[i] = _freqBandHighest[i] > 0f ? _freqBand[i] / _freqBandHighest[i] : 0f;
                _audioBandBuffer[i] = _freqBandHighest[i] > 0f ? _bandBuffer[i] / _freqBandHighest[i] : 0f;
            }
            _Amplitude1 = _audioBand[0];
            _Amplitude2 = _audioBand[1];
            _Amplitude3 = _audioBand[2];
            _Amplitude4 = _audioBand[3];
            _Amplitude5 = _audioBand[4];
            _Amplitude6 = _audioBand[5];
            _Amplitude7 = _audioBand[6];
            _Amplitude8 = _audioBand[7];
            _amplitudeBuffer1 = _audioBandBuffer[0];
            _amplitudeBuffer2 = _audioBandBuffer[1];
            _amplitudeBuffer3 = _audioBandBuffer[2];
            _amplitudeBuffer4 = _audioBandBuffer[3];
            _amplitudeBuffer5 = _audioBandBuffer[4];
            _amplitudeBuffer6 = _audioBandBuffer[5];
            _amplitudeBuffer7 = _audioBandBuffer[6];
            _amplitudeBuffer8 = _audioBandBuffer[7];
            _AmplitudeL = Average(_audioBand, 0, 3);
            _AmplitudeM = Average(_audioBand, 3, 6);
            _AmplitudeH = Average(_audioBand, 6, 8);
            _amplitudeBufferL = Average(_audioBandBuffer, 0, 3);
            _amplitudeBufferM = Average(_audioBandBuffer, 3, 6);
            _amplitudeBufferH = Average(_audioBandBuffer, 6, 8);
        }

        private void MakeFrequencyBands()
        {
            int count = 0;
            for (int i = 0; i < 8; i++)
            {
                // Bands span 2, 4, 8, ..., 128 bins and then 256 + 2 for the last one: 254 + 258 =
                // 512, so every bin is used exactly once.
                int sampleCount = (int)Mathf.Pow(2, i) * 2;
                if (i == 7)
                {
                    sampleCount += 2;
                }
                float average = 0f;
                for (int j = 0; j < sampleCount; j++)
                {
                    // Each bin is weighted by its 1-based position in the whole array, not within
                    // the band.
                    average += _samples[count] * (count + 1);
                    count++;
                }
                // count is the running total of bins so far, not this band's width: band 0 divides
                // by 2, band 1 by 6, band 7 by 512. The result is then multiplied by 10.
                _freqBand[i] = average / count * 10f;
            }
        }

        /// <summary>
        /// Mean of values from index from up to, but not including, to: L and M average 3 bands
        /// each, H averages 2.
        /// </summary>
        private static float Average(float[] values, int from, int to)
        {
            float sum = 0f;
            for (int i = from; i < to; i++)
            {
                sum += values[i];
            }
            return sum / (to - from);
        }
    }
}
