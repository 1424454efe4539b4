/*
 * Shows or hides a list of scene objects from a saved "completed" flag in a DataObject. When the
 * flag has never been stored, each entry uses its defaultState instead.
 */
using Fenmetro;
using System.Collections.Generic;
using UnityEngine;

public class QuestDataObject : MonoBehaviour
{
    public DataObject dataObject;
    public List<CompletedObjectState> completedGameObjects = new List<CompletedObjectState>();

    [System.Serializable]
    public struct CompletedObjectState
    {
        public GameObject gameObject;
        public bool state;
        public bool defaultState;
    }

    public void OnData()
    {
        var data = dataObject.GetObject();
        if (data.ContainsKey("completed"))
        {
            var state = (bool)data["completed"];
            foreach (var cgo in completedGameObjects)
            {
                // When completed is true, on equals cgo.state. When it is false, on is !cgo.state,
                // so each entry flips between the two cases.
                var on = !state ^ cgo.state;
                cgo.gameObject.SetActive(on);
            }
        }
        else
        {
            foreach (var cgo in completedGameObjects)
            {
                cgo.gameObject.SetActive(cgo.defaultState);
            }
        }
    }
}
