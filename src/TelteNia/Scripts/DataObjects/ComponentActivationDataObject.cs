using UnityEngine;
using MiniJSON;
using System.Collections.Generic;

/// <summary>
/// Toggle a component on target gameobject based on the Interaction usage with previous Data interaction in DataObject
/// </summary>
public class ComponentActivationDataObject : MonoBehaviour
{
    public MonoBehaviour component;
    public DataObject dataObject;
    public bool defaultState;

    public void OnData()
    {
        Dictionary<string, System.Object> dict = dataObject.GetObject();
        if (dict.ContainsKey("on"))
        {
            if (dict["on"] is bool)
            {
                bool b = (bool)dict["on"];
                component.enabled = b;
            }
        }
        else
        {
            component.enabled = defaultState;
        }
    }
}
