/*
 * Activates a GameObject as completedState when the data's "completed" flag is true, and as its
 * opposite when the flag is false or absent.
 */
using MiniJSON;
using System.Collections.Generic;
using UnityEngine;

public class CompletedActivationDataObject : MonoBehaviour
{
    public GameObject _gameObject;
    public DataObject dataObject;
    public bool completedState;

    public void OnData()
    {
        Dictionary<string, System.Object> dict = dataObject.GetObject();
        if (dict.ContainsKey("completed"))
        {
            // A non-bool value under "completed" leaves the active state unchanged and logs
            // nothing.
            if (dict["completed"] is bool)
            {
                bool b = (bool)dict["completed"];
                Debug.Log(name + " data: " + b);
                if (b) { _gameObject.SetActive(completedState); }
                else { _gameObject.SetActive(!completedState); }
            }
        }
        else
        {
            _gameObject.SetActive(!completedState);
        }

    }
}
