/*
 * On enable, has the tutorial screen prepare its first video if the screen exists. Update reports
 * done every frame the node is enabled.
 */
using UnityEngine;

public class PrepareTutorialVideo : GameNode
{
    public TutorialScreenConfig tutorialScreenConfig;

    void OnEnable()
    {
        TutorialScreen tutorialScreen = GetResource<TutorialScreen>();
        if (tutorialScreen)
        {
            tutorialScreen.PrepareFirstVideo(tutorialScreenConfig);
        }
    }

    void Update()
    {
        onStepDone(this);
    }
}
