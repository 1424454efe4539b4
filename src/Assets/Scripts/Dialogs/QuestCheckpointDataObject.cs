/*
 * Keeps a checkpoint's unlocked flag under the "on" key of a DataObject and shows it on scene
 * objects. The first time OnEnable runs, it stores the flag, copies this checkpoint's spawnPoint
 * into the disable node's "SpawnPoint" resource and saves. After that it subscribes to the node's
 * onStepDone. DisableCheckpoint then clears the flag, saves and unsubscribes. OnData reads the
 * flag back, and only when it is true does it toggle the listed objects and activate this object.
 */
using Fenmetro;
using System.Collections.Generic;
using UnityEngine;

public class QuestCheckpointDataObject : MonoBehaviour
{
    [SerializeField] List<QuestDataObject.CompletedObjectState> checkpointGameObjects = new List<QuestDataObject.CompletedObjectState>();

    [SerializeField] GameNode disableCheckpointNode;

    [SerializeField] DataObject dataObject;

    [SerializeField] Transform spawnPoint;

    public void OnData()
    {
        var data = dataObject.GetObject();
        if (data.ContainsKey("on")) // Checkpoint unlocked
        {
            var state = (bool)data["on"];
            if (state)
            {
                foreach (var cgo in checkpointGameObjects)
                {
                    // With state true, !state is false, so on equals cgo.state: an entry marked
                    // true is shown and one marked false is hidden.
                    var on = !state ^ cgo.state;
                    cgo.gameObject.SetActive(on);
                }
                gameObject.SetActive(true);
            }
        }
    }

    private void OnEnable()
    {
        var data = dataObject.GetObject();
        if (!data.ContainsKey("on")) // First time reaching checkpoint
        {
            data.Add("on", true); // Checkpoint unlocked

            // Set spawn position
            var disableCheckpointNodeData = disableCheckpointNode.GetResource<DataObject>("SpawnPoint");
            // The spawn pose is copied only when the resource holds data, and that data must then
            // contain "pos" and "rot" dictionaries because of the casts.
            if (disableCheckpointNodeData.data != null)
            {
                var pDict = disableCheckpointNodeData.data;

                var posJSON = (Dictionary<string, object>)pDict["pos"];
                var rotJSON = (Dictionary<string, object>)pDict["rot"];

                MiniJSON.Json.ToJSONObject(spawnPoint.position, posJSON);
                MiniJSON.Json.ToJSONObject(spawnPoint.rotation, rotJSON);
            }
            dataObject.Save(null);
        }

        disableCheckpointNode.onStepDone += DisableCheckpoint;
    }

    public void DisableCheckpoint(GameNode gameNode)
    {
        var data = dataObject.GetObject();
        data["on"] = false;
        dataObject.Save(null);

        // Unsubscribes here, so later onStepDone calls from the node no longer reach this
        // checkpoint.
        disableCheckpointNode.onStepDone -= DisableCheckpoint;
    }
}
