/*
 * Wires a bunny's states together. When idling ends, a jump starts, and a finished jump returns to
 * idling. A character entering the area during either state spooks the bunny toward that
 * character. Spooked leads to following the path, and reaching the path's end destroys the bunny.
 */
using UnityEngine;

public class WildBunnyStates : Character.State
{
    public WildBunny wildBunny;

    public BunnyIdling bunnyIdling;
    public WildBunnyJump bunnyJump;
    public BunnySpooked bunnySpooked;
    public BunnyFollowPath bunnyFollowPath;

    private void OnEnable()
    {
        bunnyFollowPath.onEnd += OnBunnyReachedDestination;
        bunnyIdling.onEnd += OnJumpTimer;
        bunnyJump.onEnd += OnJumpFinished;
        bunnySpooked.onEnd += OnSpookedFinished;

        bunnyIdling.OnCharacterEnterArea += OnCharacterEnteredArea;
        bunnyJump.OnCharacterEnterArea += OnCharacterEnteredArea;
    }

    private void OnDisable()
    {
        bunnyFollowPath.onEnd -= OnBunnyReachedDestination;
        bunnyIdling.onEnd -= OnJumpTimer;
        bunnyJump.onEnd -= OnJumpFinished;

        bunnyIdling.OnCharacterEnterArea -= OnCharacterEnteredArea;
        bunnyJump.OnCharacterEnterArea -= OnCharacterEnteredArea;

        bunnySpooked.onEnd -= OnSpookedFinished;
    }

    void OnBunnyReachedDestination()
    {
        Destroy(wildBunny.gameObject);
    }

    void OnCharacterEnteredArea(GameObject character)
    {
        // The target is set before switching, so the spooked state has it from its start.
        bunnySpooked.lookAtTransform = character.transform;
        SetCurrrent(bunnySpooked);
    }

    void OnSpookedFinished()
    {
        SetCurrrent(bunnyFollowPath);
    }

    private void OnJumpTimer()
    {
        SetCurrrent(bunnyJump);
    }

    private void OnJumpFinished()
    {
        SetCurrrent(bunnyIdling);
    }

    public override T GetCharacter<T>()
    {
        // Returns the assigned bunny, or null when T is not compatible with WildBunny.
        return wildBunny as T;
    }
}
