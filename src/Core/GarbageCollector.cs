/*
 * Periodically forces a managed garbage collection and then unloads unreferenced Unity assets, on
 * an interval counted in scaled frame time.
 */
using UnityEngine;

namespace Fenmetro
{
    public class GarbageCollector : MonoBehaviour
    {
        [SerializeField] private float _secondsToCollect = 10;

        private float _timerUpdateGarbageCollection = 0;

        void Update()
        {
            // Time.deltaTime is scaled, so a time scale of zero pauses the countdown.
            _timerUpdateGarbageCollection += Time.deltaTime;
            if (_timerUpdateGarbageCollection >= _secondsToCollect)
            {
                // Resetting to zero drops any overshoot past the interval.
                _timerUpdateGarbageCollection = 0;
                System.GC.Collect();
                Resources.UnloadUnusedAssets();
            }
        }
    }
}
