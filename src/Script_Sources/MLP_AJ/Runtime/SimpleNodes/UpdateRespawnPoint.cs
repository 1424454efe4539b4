/*
 * Moves this object to a saved spawn position and rotation. The data is applied at once if already
 * loaded, otherwise when it arrives, and again whenever the exploration root requests a save.
 */
using System.Collections.Generic;
using UnityEngine;

public class UpdateRespawnPoint : GameNode {
    [SerializeField] private string spawnPointName = "SpawnPoint";

    private DataObject dataObject;
    private RootDataObject rootDataObject;

    void Start() {
        // Without a data object of this name, the node subscribes to nothing.
        dataObject = GetResource<DataObject>(spawnPointName);
        if (dataObject == null) {
            return;
        }

        if (dataObject.data != null) {
            ReadSpawnPosition();
        }
        else {
            // This listener covers data that arrives after Start.
            dataObject.onData.AddListener(ReadSpawnPosition);
        }

        rootDataObject = GetResource<RootDataObject>("LevelExploration");
        if (rootDataObject != null) {
            rootDataObject.onRequiredSave += ReadSpawnPosition;
        }
    }

    void OnDestroy() {
        // Both subscriptions are removed so that neither source keeps calling into a destroyed
        // node.
        if (dataObject != null) {
            dataObject.onData.RemoveListener(ReadSpawnPosition);
        }
        if (rootDataObject != null) {
            rootDataObject.onRequiredSave -= ReadSpawnPosition;
        }
    }

    private void ReadSpawnPosition() {
        // The check matters because the save event can fire before any data exists.
        if (dataObject.data != null) {
            var dictionary = dataObject.data;
            // The data must hold "pos" and "rot" entries that are themselves dictionaries, since
            // the casts expect them.
            var posDictionary = (Dictionary<string, object>) dictionary["pos"];
            var rotDictionary = (Dictionary<string, object>) dictionary["rot"];
            transform.position = MiniJSON.Json.ObjectToVector(posDictionary);
            transform.rotation = MiniJSON.Json.ObjectToQuaternion(rotDictionary);
        }
    }
}
