/*
 * Looks up each named resource as a Transform and sets its object's active state to enableObject,
 * on enable and on skip. Names that resolve to nothing are skipped, and completion is reported
 * from Update.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EnableResourceObjects : GameNode
{
    public bool enableObject = true;
    public List<string> resourceNames = new List<string>();

    void OnEnable()
    {
        Enable();
    }

    private void Enable()
    {
        foreach (var resourceName in resourceNames)
        {
            var transform = GetResource<Transform>(resourceName);
            if (transform)
            {
                transform.gameObject.SetActive(enableObject);
            }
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
