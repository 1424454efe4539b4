/*
 * Plays the AudioSource after `delay` seconds once the node is enabled. It reports the step done
 * on the first frame when `waitUntilStop` is off. With `waitUntilStop` on, it waits until the
 * delay has passed and the clip is not playing.
 */
using Fenmetro;
using UnityEngine;

public class PlaySoundNode : GameNode
{
    public AudioSource audioSource;
    public bool waitUntilStop;

    [SerializeField]
    private float delay;

    private bool jobDone;
    private float time;
    private bool started;

    void OnEnable()
    {
        jobDone = false;
        time = 0f;
        started = false;

        NonPersistentSingleton<BaseSystem>.Get().asyncUtils.DelayedAction(() =>
        {
            Debug.Log($"Play: {audioSource.clip}");
            audioSource.Play();
            started = true;
        }, delay);
    }

    public override void Dispose()
    {
    }

    void Update()
    {
        time += Time.deltaTime;

        // The node keeps itself active until the step is reported, playback has started and the
        // clip has stopped. A non-waiting node therefore still runs until its sound ends.
        gameObject.SetActive(!jobDone || !started || audioSource.isPlaying);

        if (waitUntilStop && (!audioSource.isPlaying && time >= delay) || !waitUntilStop)
        {
            if (!jobDone)
            {
                jobDone = true;
                onStepDone(this);            
            }           
        }
    }
}
