/*
 * Switches the crab between its idle, follow, burrow, delivered, celebrate and out-from-cave
 * states. Burrow and the cave exit return to idle through their onEnd events. Reaching a zone or
 * burrowing also reports the followed transform through OnStoppedFollowing. Follow requests are
 * ignored while the crab is delivered or burrowing.
 */
using Fenmetro;
using System;
using UnityEngine;
using UnityEngine.Events;

public class WildCrabStates : Character.State {

    [SerializeField]
    WildCrab crab;
    [SerializeField]
    private WildCrabIdle idle;
    [SerializeField]
    private WildCrabFollow follow;
    [SerializeField]
    private WildCrabBurrow burrow;
    [SerializeField]
    private WildCrabDelivered delivered;
    [SerializeField]
    private WildCrabCelebrate celebrate;
    [SerializeField]
    private WildCrabOutFromCave outFromCave;

    public System.Action<Transform, WildCrab> OnStoppedFollowing { get; internal set; }

    private void OnEnable()
    {
        burrow.onEnd += OnBurrowFinished;
        outFromCave.onEnd += OnCrabOut;
    }

    void OnCrabOut()
    {
        SetCurrrent(idle);
    }

    void OnBurrowFinished()
    {
        SetCurrrent(idle);
    }

    internal void OnZoneReached(GameNode node)
    {
        SetCurrrent(delivered);
        // Invoked after the switch, with the subject the follow state last held.
        OnStoppedFollowing?.Invoke(follow.FollowSubject, crab);
    }

    internal void Burrow(Collider collider)
    {
        // The collider is assigned before the switch, so the burrow state already has it when it
        // becomes current.
        burrow.BurrowCollider = collider;
        SetCurrrent(burrow);
        OnStoppedFollowing?.Invoke(follow.FollowSubject, crab);
    }

    internal void Follow(Transform followTransform)
    {
        if (current == delivered || current == burrow)
        {
            return;
        }

        follow.FollowSubject = followTransform;
        SetCurrrent(follow);
    }

    public override T GetCharacter<T>()
    {
        // Passes the serialized crab to the child states, or null if it is not a T.
        return crab as T;
    }

    internal void Celebrate(GameNode obj)
    {
        SetCurrrent(celebrate);
    }

    internal void MoveOut(GameObject character, GameObject other)
    {
        outFromCave.OnTriggerReached();
        other.gameObject.SetActive(false);
    }
}
