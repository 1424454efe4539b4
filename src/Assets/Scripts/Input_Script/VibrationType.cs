/// <summary>
/// Vibration kinds; VibrationHandler maps each one to its own pair of frequencies.
/// </summary>
public enum VibrationType
{
    hit,
    kick,
    magic
}
