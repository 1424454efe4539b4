/*
 * Plays a single sound when any DynamicCollectible under this object is collected, and does not
 * restart it while it is still playing.
 */
using UnityEngine;

public class Bits : MonoBehaviour
{
    public AudioSource source;
    // Start is called before the first frame update
    void Start()
    {
        // Only collectibles that are children at Start get subscribed.
        var children = GetComponentsInChildren<DynamicCollectible>();

        foreach (DynamicCollectible item in children)
        {
            item.onCollected += OnCollected;
        }
    }

    void OnCollected()
    {
        if (!source.isPlaying)
        {
            source.Play();
        }
    }
}
