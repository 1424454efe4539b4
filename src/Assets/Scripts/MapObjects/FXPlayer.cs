/*
 * Starts and stops a group of particle systems together.
 */
using UnityEngine;

public class FXPlayer : MonoBehaviour
{
    public ParticleSystem[] particles;

    /// <summary>
    /// Reports only the first system's state, so the array must not be empty.
    /// </summary>
    public bool IsPlaying() { return particles[0].isPlaying; }

    public void Play()
    {
        foreach(ParticleSystem particle in particles) 
        { 
            particle.Play();
        }
    }

    public void Stop()
    {
        foreach (ParticleSystem particle in particles)
        {
            particle.Stop();
        }
    }
}
