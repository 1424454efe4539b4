/*
 * Sets every object in the array to enableObject on enable and on skip, then completes from
 * Update; the array must not contain null entries.
 */
using UnityEngine;

public class EnableGameObjectsNode : GameNode
{
    public bool enableObject = true;
    public GameObject[] enablingObjects;

    void OnEnable()
    {
        Enable();
    }

    private void Enable()
    {
        foreach (var item in enablingObjects)
        {
            item.SetActive(enableObject);
        }
    }

    private void Update()
    {
       onStepDone.Invoke(this); 
    }

    public override void Skip(System.Action skipDone)
    {
        Enable();
        base.Skip(skipDone);
    }
}
