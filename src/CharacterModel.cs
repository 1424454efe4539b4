/*
 * Maps each event id to a list of callbacks. RegisterEvent and UnregisterEvent edit that map, and
 * OnEvent runs every callback registered for an id, ignoring ids it doesn't know.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterModel : MonoBehaviour
{
    public Animator animator;

    public Dictionary<string, List<System.Action>> actions = new Dictionary<string, List<System.Action>>();

    public void OnEvent(string id)
    {
        if (actions.ContainsKey(id))
        {
            // Loops over a copy, so a callback can register or unregister handlers for this id
            // without breaking the loop.
            foreach (var action in new List<System.Action>(actions[id]))
            {
                action.Invoke();
            }
        }
    }

    public void RegisterEvent(string id, System.Action action)
    {
        if (!actions.ContainsKey(id))
        {
            actions[id] = new List<System.Action>();
        }

        actions[id].Add(action);
    }

    public void UnregisterEvent(string id, System.Action action)
    {
        if (actions.ContainsKey(id))
        {
            actions[id].Remove(action);

            if (actions[id].Count == 0)
            {
                // Removing the emptied list lets a later RegisterEvent start the id fresh.
                actions.Remove(id);
            }
        }
    }
}
