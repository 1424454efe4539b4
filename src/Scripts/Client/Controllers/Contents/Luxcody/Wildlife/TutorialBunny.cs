/*
 * Adds tutorial events to a wild bunny. Every hole it exits is disabled. Leaving the final hole
 * also hides the purse and drops the falling object a quarter second later. Reaching the end
 * trigger sends the bunny onto its path.
 */
using UnityEngine;

public class TutorialBunny : WildBunny
{
    [Header("Tutorial")]
    public FallingObject fallingObject;
    public Fenmetro.TriggerEventsDetector endTrigger;
    public TutorialWildBunnyStates bunnyStates;
    public GameObject sunnyPurse;

    public BunnyHole finalHole;

    protected override void OnEnable()
    {
        base.OnEnable();
        endTrigger.onTriggerEnterEvent += OnEndTriggerReached;
        bunnyStates.bunnyUsingHole.OnBunnyStartExitHole += OnExitHole;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        endTrigger.onTriggerEnterEvent -= OnEndTriggerReached;
        bunnyStates.bunnyUsingHole.OnBunnyStartExitHole -= OnExitHole;
    }

    private void OnExitHole(BunnyHole hole)
    {
        if (hole.gameObject == finalHole.gameObject)
        {
            sunnyPurse.SetActive(false);
            // Called by name, so the string must keep matching DropObject.
            Invoke("DropObject", 0.25f);
        }

        hole.DisableHole();
    }

    private void DropObject()
    {
        fallingObject.gameObject.SetActive(true);
        fallingObject.Fall();
    }

    private void OnEndTriggerReached(Collider other)
    {
        bunnyStates.SetCurrrent(bunnyStates.bunnyFollowPath);
        // Destroys only the detector component, not its GameObject.
        Destroy(endTrigger);
    }
}
