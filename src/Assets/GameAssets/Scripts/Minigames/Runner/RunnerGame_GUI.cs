using Minigames.DashThroughTheSky;

/// <summary>
/// Extends the DashThroughTheSky GUI with a call that pauses its timer.
/// </summary>
public class RunnerGame_GUI : DashThroughTheSky_GUI
{
    public void StopTimerAnimation()
    {
        timer.Pause();
    }
}
