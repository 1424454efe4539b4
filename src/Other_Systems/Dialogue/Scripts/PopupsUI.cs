/*
 * Entry point for showing a dialogue message: it points the canvas at the current camera, updates
 * the HUD and starts the voice audio, returning the clip length. While enabled it listens to the
 * pause screen, so the voice pauses with the game and resumes afterwards.
 */
using UnityEngine;

public class PopupsUI : GameNode
{
    public PopupHud popupHud;
    public PopupAudio popupAudio;

    private void OnEnable()
    {
        var pauseScreenCanvas = this.GetResource<PauseScreen>("");
        if (null != pauseScreenCanvas)
        {
            pauseScreenCanvas.onPauseToggled += this.OnPauseToggled;
        }
    }
    private void OnDisable()
    {
        var pauseScreenCanvas = this.GetResource<PauseScreen>("");
        if (null != pauseScreenCanvas)
        {
            pauseScreenCanvas.onPauseToggled -= this.OnPauseToggled;
        }
    }
    private void OnPauseToggled(bool paused)
    {
        if (paused && popupAudio.audioSource.isPlaying)
            popupAudio.audioSource.Pause();
        else if (!paused && popupAudio.audioSource.time > 0f)
            popupAudio.audioSource.Play();    
    }
    public float Show(MessageObject messageObject = null)
    {
        CameraSet.instance?.SetCanvasCamera(GetComponent<Canvas>());
        popupHud.Show(messageObject);
        return popupAudio.Play(messageObject);
    }
}
