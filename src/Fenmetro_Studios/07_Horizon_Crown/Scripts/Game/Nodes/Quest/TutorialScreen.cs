/*
 * Points the video player at the first tutorial step's file under StreamingAssets. It fails if
 * there are no steps.
 */
using UnityEngine;
using UnityEngine.Video;

public class TutorialScreen : MonoBehaviour
{
    public VideoPlayer videoPlayer;

    public void PrepareFirstVideo(TutorialScreenConfig tutorialScreenConfig)
    {
        videoPlayer.url = Application.streamingAssetsPath + "/" + tutorialScreenConfig.tuturialSteps[0].videoURL;
    }
}
