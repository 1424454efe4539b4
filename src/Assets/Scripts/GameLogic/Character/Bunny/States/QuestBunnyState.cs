/*
 * Runs the quest bunny's state machine by wiring the child states' events to transitions and
 * overriding GetCharacter so each child state resolves the questBunny field. A character entering
 * the detection area starts fleeing, leaving it starts stopping, and stopping ends in idling. A
 * detected hole switches to the hole state, and using the hole leads back to stopping. A stamping
 * kick starts a fall, path following ends by disabling the bunny, and jumping alternates with
 * jumping idle.
 */
using UnityEngine;

public class QuestBunnyStates : Character.State
{
    public QuestBunny questBunny;

    public BunnyIdling bunnyIdling;
    public BunnyFlee bunnyFlee;
    public BunnyStopping bunnyStopping;
    public BunnyUsingHole bunnyUsingHole;
    public BunnyFollowPath bunnyFollowPath;
    public BunnyFall bunnyFall;
    public BunnyJumpingIdle bunnyJumpingIdle;

    public WildBunnyJump bunnyJump;

    private void OnEnable()
    {
        questBunny.OnBunnyDetectHole += OnEnteredHole;

        bunnyStopping.OnStopped += OnBunnyStopped;
        bunnyUsingHole.onEnd += OnUsedHole;
        bunnyFollowPath.onEnd += OnBunnyReachedDestination;

        bunnyIdling.OnCharacterEnterArea += OnCharacterEnteredArea;
        bunnyStopping.OnCharacterEnterArea += OnCharacterEnteredArea;
        bunnyFlee.OnCharacterLeftArea += OnCharacterLeftArea;

        bunnyJump.onEnd += OnFinishedJumping;
        bunnyJumpingIdle.onEnd += StartJump;

        // Kick and fall transitions exist only for bunnies with a stamping node; the same check on
        // disable keeps subscribe and unsubscribe paired.
        if (questBunny.stampingNode)
        {
            questBunny.stampingNode.onKick += OnKick;

            bunnyFall.onEnd += OnFinishedFalling;
        }
    }

    private void OnDisable()
    {
        questBunny.OnBunnyDetectHole -= OnEnteredHole;

        bunnyStopping.OnStopped -= OnBunnyStopped;
        bunnyUsingHole.onEnd -= OnUsedHole;
        bunnyFollowPath.onEnd -= OnBunnyReachedDestination;

        bunnyIdling.OnCharacterEnterArea -= OnCharacterEnteredArea;
        bunnyStopping.OnCharacterEnterArea -= OnCharacterEnteredArea;
        bunnyFlee.OnCharacterLeftArea -= OnCharacterLeftArea;

        bunnyJump.onEnd -= OnFinishedJumping;
        bunnyJumpingIdle.onEnd -= StartJump;

        if (questBunny.stampingNode)
        {
            questBunny.stampingNode.onKick -= OnKick;

            bunnyFall.onEnd -= OnFinishedFalling;
        }

        // Deactivates the active child state so it stops running while the machine is off.
        current?.gameObject.SetActive(false);
    }


    private void OnBunnyReachedDestination()
    {
        GetCharacter<QuestBunny>().DisableBunny();
    }

    public void OnEnteredHole(BunnyHole bunnyHole)
    {
        // Keeps a second hole detection from replacing the hole while one is already being used.
        if (current != bunnyUsingHole)
        {
            bunnyUsingHole.SetHole(bunnyHole);
            SetCurrrent(bunnyUsingHole);
        }
    }

    private void OnBunnyStopped()
    {
        SetCurrrent(bunnyIdling);
    }

    private void OnCharacterEnteredArea(GameObject character)
    {
        bunnyFlee.SetCharacterTransform(character.transform);
        SetCurrrent(bunnyFlee);
    }

    private void OnCharacterLeftArea(GameObject character)
    {
        SetCurrrent(bunnyStopping);
    }

    private void OnUsedHole()
    {
        SetCurrrent(bunnyStopping);
    }

    private void OnKick()
    {
        SetCurrrent(bunnyFall);
    }

    private void OnFinishedFalling()
    {
        SetCurrrent(bunnyIdling);
    }

    private void OnFinishedJumping()
    {
        SetCurrrent(bunnyJumpingIdle);
        // Making the body kinematic while idling between jumps stops physics forces from moving
        // it.
        questBunny.body.isKinematic = true;
    }

    private void StartJump()
    {
        SetCurrrent(bunnyJump);
    }

    public override T GetCharacter<T>()
    {
        return questBunny as T;
    }
}
