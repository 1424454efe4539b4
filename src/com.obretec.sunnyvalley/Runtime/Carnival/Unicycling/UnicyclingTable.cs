/*
 * Tracks whether a carnival table has been collected. The first time its conditional flow finishes
 * a step, the table marks itself collected and raises an event carrying its ID.
 */
using Fenmetro;
using UnityEngine;

public class UnicyclingTable : MonoBehaviour
{
    [Header("Save Values")]
    public int ID = -1;

    public bool collected;

    public ConditionalFlowNode conditionalFlow;

    public void SetTableStatus(bool collected)
    {
        this.collected = collected;
    }

    void OnEnable()
    {
        conditionalFlow.onStepDone += OnFlowDone;
    }

    void OnDisable()
    {
        conditionalFlow.onStepDone -= OnFlowDone;
    }

    void OnFlowDone(GameNode node)
    {
        // Makes the event fire at most once, unless SetTableStatus(false) clears the flag again.
        if (!collected)
        {
            collected = true;
            NonPersistentSingleton<BaseSystem>.Get().eventManager.Raise(new Event_UnicyclingTableCollected(ID, collected));
        }
    }
}
