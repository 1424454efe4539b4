/*
 * Applies fixed timing settings: VSync on every refresh, at most three queued frames and a 60 fps
 * target.
 */
using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// Configure frame rate and VSync
/// </summary>
public class FrameRateSet : MonoBehaviour
{

    private int _targetFrameRate = 60;
    private int _targetVSync = 1;
    private int _targetmaxQueuedFrames = 3;

    public void SetFrameRate()
    {
        _targetFrameRate = 60;
        _targetVSync = 1;
        _targetmaxQueuedFrames = 3;
        // With vSyncCount at 1, Unity paces to the display and ignores targetFrameRate where VSync
        // is honoured.
        QualitySettings.vSyncCount = _targetVSync;
        QualitySettings.maxQueuedFrames = _targetmaxQueuedFrames;
        Application.targetFrameRate = _targetFrameRate;
    }

}
