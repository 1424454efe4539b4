/*
 * Pauses by setting the global time scale to zero and resumes at normalTimeScale. This affects
 * every system that uses scaled time.
 */
using UnityEngine;

namespace Fenmetro
{
    public class TimeScaler : MonoBehaviour
    {
        public float normalTimeScale = 1f;

        public void Pause()
        {
            Time.timeScale = 0f;
        }

        public void Resume()
        {
            Time.timeScale = normalTimeScale;
        }
    }
}
