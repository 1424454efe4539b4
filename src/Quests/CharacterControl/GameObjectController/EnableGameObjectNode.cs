/*
 * Sets one object's active state to enableObject on enable and again on skip; a null object is
 * ignored. Completion is reported from Update.
 */
using UnityEngine;

public class EnableGameObjectNode : GameNode
{
    public bool enableObject = true;
    public GameObject enablingObject;

    void OnEnable()
    {
        Enable();
    }

    private void Update()
    {
       onStepDone.Invoke(this); 
    }

    private void Enable()
    {
        if (enablingObject != null)
        {
            enablingObject.SetActive(enableObject);
        }
    }

    public override void Skip(System.Action skipDone)
    {
        Enable();
        base.Skip(skipDone);
    }
}
