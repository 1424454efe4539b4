/*
 * Sets a GameObject active from the "on" value in a DataObject's dictionary, XORed with inverted,
 * or to defaultState when the key is missing.
 */
using MiniJSON;
using System.Collections.Generic;
using UnityEngine;

public class ActivationDataObject : MonoBehaviour
{
    public GameObject _gameObject;
    public DataObject dataObject;
    public bool defaultState;
    public bool inverted;

    public void OnData()
    {
        Dictionary<string, System.Object> dict = dataObject.GetObject();
        if (dict.ContainsKey("on"))
        {
            bool b = Json.GetBool(dict, "on", false);
            // For example, on=true with inverted=true deactivates the object.
            _gameObject.SetActive(b ^ inverted);
        }
        else
        {
            _gameObject.SetActive(defaultState);
        }
    }
}
