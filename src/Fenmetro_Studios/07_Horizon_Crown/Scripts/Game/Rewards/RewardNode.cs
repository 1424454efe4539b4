/*
 * Activates a reward loaded by `rewardName` and reports the step done once that reward's magic
 * bits are all collected or End is called. The reward receives this node and may register bits
 * through SubscribeToMagicBits.
 */
using Fenmetro;
using System;
using System.Collections.Generic;
using UnityEngine;

public class RewardNode : GameNode, IHandles<Event_MagicBitCollected>
{
    public string rewardName = "Reward";

    private IReward reward;

    private List<MagicBit> magicBits = new List<MagicBit>();
    private bool eventRegistered;

    private bool canEnd;

    void Update()
    {
        // onStepDone is called on every frame while canEnd stays true, not just once.
        if (canEnd)
        {
            onStepDone(this);
        }
    }

    public void SubscribeToMagicBits(MagicBit magicBit)
    {
        if (!eventRegistered)
        {
            Fenmetro.NonPersistentSingleton<BaseSystem>.Get().eventManager.Register<Event_MagicBitCollected>(Handle);
            eventRegistered = true;
        }

        magicBits.Add(magicBit);
    }

    public void Handle(Event_MagicBitCollected args)
    {
        for (int i = 0; i < magicBits.Count; ++i)
        {
            if (magicBits[i].ID == args.ID)
            {
                magicBits.RemoveAt(i);
                break;
            }
        }

        // With every tracked bit collected, the next Update ends the step.
        if (magicBits.Count <= 0)
        {
            canEnd = true;
        }
    }

    void OnEnable()
    {
        canEnd = false;
        // Registration state is reset on each enable, so the handler is registered again on first
        // subscription.
        eventRegistered = false;
        magicBits.Clear();

        // The resource must exist and carry an IReward component, otherwise the dereference fails.
        reward = GetResource<MonoBehaviour>(rewardName).GetComponent<IReward>();
        reward.GetReward(this);
    }

    void OnDisable()
    {
        if (eventRegistered)
        {
            Fenmetro.NonPersistentSingleton<BaseSystem>.Get().eventManager.Unregister<Event_MagicBitCollected>(Handle);
        }
    }

    public void End()
    {
        canEnd = true;
    }
}
