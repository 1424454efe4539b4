/*
 * Picks low and high frequencies by type (hit 0.5/0.5, kick 0.25/0.1, otherwise 0.1/0.4). After
 * delay seconds of real time, it vibrates every input source of that player in BaseSystem's
 * inputs.
 */
using Fenmetro;
using UnityEngine;

public class VibrationHandler : MonoBehaviour
{
    public void Vibrate(float delay, float duration, int player, VibrationType type)
    {
        BaseSystem baseSystem = NonPersistentSingleton<BaseSystem>.Get();
        float lowFrequency = type == VibrationType.hit ? 0.5f : type == VibrationType.kick ? 0.25f : 0.1f;
        float highFrequency = type == VibrationType.hit ? 0.5f : type == VibrationType.kick ? 0.1f : 0.4f;

        baseSystem.asyncUtils.DelayedAction(() =>
        {
            foreach (MLPInput input in baseSystem.inputs[player].inputs)
            {
                input.Vibrate(duration, lowFrequency, highFrequency);
            }
        }, delay, true);
    }
}
