/*
 * Chains crabs behind the player: a crab that detects the player follows the list's last
 * transform, which starts as the character, then appends itself. When a crab stops following, the
 * crab behind it follows that crab's former target, and the crab leaves the list.
 */
using System.Collections.Generic;
using UnityEngine;

public class CrabFollowChain : GameNode
{
    [SerializeField]
    private List<WildCrab> wildCrabs = new List<WildCrab>();

    private List<Transform> transformChain = new List<Transform>();

    private void OnEnable()
    {
        foreach (var crab in wildCrabs)
        {
            crab.OnPlayerDetected += OnCrabDetectedPlayer;
            crab.states.OnStoppedFollowing += OnCrabStopFollowing;

            foreach(var crab2 in wildCrabs)
            {
                // Turns off collisions between the ground colliders of every pair of listed crabs.
                Physics.IgnoreCollision(crab.groundCollider, crab2.groundCollider);
            }
        }

        transformChain.Add(GetCharacter().transform);
    }

    private void OnDisable()
    {
        foreach (var crab in wildCrabs)
        {
            crab.OnPlayerDetected -= OnCrabDetectedPlayer;
            crab.states.OnStoppedFollowing -= OnCrabStopFollowing;
        }
    }

    private void OnCrabDetectedPlayer(GameObject player, WildCrab crab)
    {
        crab.states.Follow(transformChain[transformChain.Count - 1]);
        transformChain.Add(crab.transform);
    }

    private void OnCrabStopFollowing(Transform followTransform, WildCrab crab)
    {
        var index = transformChain.IndexOf(crab.transform);
        if (index > -1)
        {
            // Only a crab with a follower needs relinking; for chain player, A, B, if A stops, B
            // follows A's target.
            if (index != transformChain.Count - 1)
            {
                var nextTransform = transformChain[index + 1];
                wildCrabs.Find(t => t.transform == nextTransform).states.Follow(followTransform);
            }
            transformChain.Remove(crab.transform);
        }
    }
}
