/*
 * A hole with a list of linked holes. Target picks one at random for a bunny's exit, and
 * PlayParticlesAndSound marks entry or exit. DisableHole turns off the detection collider, so
 * bunnies stop being triggered into the hole.
 */
using System.Collections.Generic;
using UnityEngine;

public class BunnyHole : MonoBehaviour
{
    [SerializeField] private HerdingMinigames_Positions position;
    [SerializeField] private Collider detectionArea;
    [SerializeField] private List<BunnyHole> targets;
    [SerializeField] private ParticleSystem groundParticles;
    [SerializeField] private AudioSource audioSource;
    [SerializeField] private List<AudioClip> holeIn;
    [SerializeField] private List<AudioClip> holeOut;
    public HerdingMinigames_Positions Position => position;
    /// <summary>
    /// At least one target must be set; on an empty list, Random.Range(0, 0) gives 0, which is out
    /// of range.
    /// </summary>
    public BunnyHole Target => targets[Random.Range(0, targets.Count)];

    public void Initialize()
    {
        if (targets == null)
        {
            targets = new List<BunnyHole>();
        }

        // Clears the links and hides the hole; SetTarget rebuilds the links afterwards.
        targets.Clear();
        gameObject.SetActive(false);
    }

    public void SetTarget(BunnyHole targetHole)
    {
        if (targets == null)
        {
            targets = new List<BunnyHole>();
        }

        // Duplicates are skipped, so each linked hole has equal odds in Target.
        if (!targets.Contains(targetHole))
        {
            targets.Add(targetHole);
        }
    }

    public void PlayParticlesAndSound(bool bunnyIn)
    {
        groundParticles.Play();
        
        // Particles play every time, but a clip starts only when the source is idle, so
        // overlapping entries and exits don't stack sounds.
        if(!audioSource.isPlaying)
        {
            if (bunnyIn)
            {
                audioSource.PlayOneShot(holeIn[Random.Range(0, holeIn.Count)]);
            }

            else
            {
                audioSource.PlayOneShot(holeOut[Random.Range(0, holeOut.Count)]);
            }
        }
        
    }

    public void DisableHole()
    {
        detectionArea.enabled = false;
    }
}
