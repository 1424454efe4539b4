/*
 * Raises a conversation event for the asset's element names: enable true raises the ended event
 * and false raises the started event. With no asset set, nothing is raised, but completion still
 * comes from Update.
 */
using UnityEngine;

public class EnableExternalElements: GameNode
{
    public bool enable;

    public InternalElements internalElements;

    private void OnEnable()
    {
        if(null != internalElements)
        {
            BaseSystem baseSystem = Fenmetro.NonPersistentSingleton<BaseSystem>.Get();
            if (enable)
            {
                var endedEvent = new CameraMessageEndedEvent(internalElements.elements);
                baseSystem.eventManager.Raise(endedEvent);
            }
            else
            {
                var startedEvent = new CameraMessageStartedEvent(internalElements.elements);
                baseSystem.eventManager.Raise(startedEvent);
            }
        }
    }

    private void Update()
    {
       onStepDone.Invoke(this); 
    }
}
