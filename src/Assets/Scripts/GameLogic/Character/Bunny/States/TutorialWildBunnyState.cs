/*
 * Runs the tutorial wild bunny's state machine. A spook request or a character entering the idle
 * detection area turns the bunny toward that character, and it then follows a path. A hole met on
 * the path sends it through the hole, after which it stops and idles. Reaching the path's end
 * destroys the bunny's game object, and GetCharacter returns the wildBunny field for every child
 * state.
 */
using UnityEngine;

public class TutorialWildBunnyStates : Character.State
{
    public WildBunny wildBunny;

    public BunnyIdling bunnyIdling;
    public BunnySpooked bunnySpooked;
    public BunnyFollowPath bunnyFollowPath;
    public BunnyUsingHole bunnyUsingHole;
    public BunnyStopping bunnyStopping;

    private void OnEnable()
    {
        wildBunny.SpookBunny += SpookBunny;
        wildBunny.OnBunnyDetectHole += OnEnteredHole;

        bunnyFollowPath.onEnd += OnBunnyReachedDestination;
        bunnySpooked.onEnd += OnSpookedFinished;

        bunnyIdling.OnCharacterEnterArea += OnCharacterEnteredArea;
        bunnyUsingHole.onEnd += OnUsedHole;
        bunnyStopping.OnStopped += OnBunnyStopped;
    }

    private void OnDisable()
    {
        wildBunny.SpookBunny -= SpookBunny;
        wildBunny.OnBunnyDetectHole -= OnEnteredHole;

        bunnyFollowPath.onEnd -= OnBunnyReachedDestination;
        bunnyIdling.OnCharacterEnterArea -= OnCharacterEnteredArea;
        bunnySpooked.onEnd -= OnSpookedFinished;
        bunnyUsingHole.onEnd -= OnUsedHole;
        bunnyStopping.OnStopped -= OnBunnyStopped;
    }

    private void OnBunnyReachedDestination()
    {
        // Destroying the game object removes the bunny together with this machine's subscriptions
        // once OnDisable runs.
        Destroy(wildBunny.gameObject);
    }

    private void OnCharacterEnteredArea(GameObject character)
    {
        bunnySpooked.lookAtTransform = character.transform;
        SetCurrrent(bunnySpooked);
    }

    private void SpookBunny(Transform character)
    {
        bunnySpooked.lookAtTransform = character;
        SetCurrrent(bunnySpooked);
    }

    public void OnEnteredHole(BunnyHole bunnyHole)
    {
        // Holes are used only while following the path, so detections in other states are ignored.
        if (current == bunnyFollowPath)
        {
            bunnyUsingHole.SetHole(bunnyHole);
            SetCurrrent(bunnyUsingHole);
        }
    }

    private void OnSpookedFinished()
    {
        SetCurrrent(bunnyFollowPath);
    }

    private void OnUsedHole()
    {
        SetCurrrent(bunnyStopping);
    }

    private void OnBunnyStopped()
    {
        SetCurrrent(bunnyIdling);
    }

    public override T GetCharacter<T>()
    {
        return wildBunny as T;
    }
}
