/*
 * Shows a clue mission screen and waits for all listed interaction nodes to finish, counting each
 * completion. Each finished node is deactivated, and the running count is passed to the mission
 * screen.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;


public class FindCluesNode : GameNode
{

    public CluesMissionScreenData cluesMissionData;
    public List<GameNode> interactionNodes = new List<GameNode>();

    MissionScreen missionScreen;
    int count;

    void OnEnable()
    {
        count = 0;
        foreach (GameNode interactionNode in interactionNodes)
        {
            interactionNode.onStepDone += OnInteractionCompleted;
        }

        missionScreen = GetResource<MissionScreen>("");
        missionScreen.Show(cluesMissionData);
    }

    void OnDisable()
    {
        foreach (GameNode interactionNode in interactionNodes)
        {
            interactionNode.onStepDone -= OnInteractionCompleted;
        }
    }

    void OnInteractionCompleted(GameNode node)
    {
        count++;
        node.gameObject.SetActive(false);

        missionScreen.OnElementPicked(cluesMissionData, count);
        // The check only runs in the handler, so an empty list never completes, and a node that
        // finishes twice is counted twice.
        if (count >= interactionNodes.Count)
        {
            onStepDone.Invoke(this);
        }
    }
}
