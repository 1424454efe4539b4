/*
 * A data object that keeps its dictionary inside the shared save slot: under its own key, or at
 * the slot's top level when it has no key. Data loads asynchronously on enable, and synchronously
 * when it is read before that has finished. Save copies every other loaded root in the same scene
 * into the slot, adds its own part, and writes the slot once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RootDataObject : DataObject
{
    public string key;
    public Action onRequiredSave = () => { };

    void OnEnable()
    {
        // The callback replaces the data with this object's part of the loaded slot each time the
        // object is enabled.
        BaseSystem.Get().saveDataHandler.GetData(slot => SetDataObject(GetPart(slot)));
    }

    protected override Dictionary<string, object> GetData(DataObject child)
    {
        // The root's data must be loaded before the base class looks up a child's section in it.
        GetObject();
        return base.GetData(child);
    }

    public override Dictionary<string, object> GetObject()
    {
        if (data == null)
        {
            SetDataObject(GetPart(BaseSystem.Get().saveDataHandler.GetDataSync()));
        }
        return data;
    }

    public override void Save(Action onDone = null)
    {
        // Listeners run before anything is copied, so changes they make are included in this save.
        onRequiredSave();
        DataHandler saveDataHandler = BaseSystem.Get().saveDataHandler;
        Dictionary<string, object> slot = saveDataHandler.GetDataSync();
        foreach (RootDataObject root in FindObjectsOfType<RootDataObject>())
        {
            // Roots whose data was never loaded are skipped, which avoids forcing a synchronous
            // load of each one. Roots in other scenes are not included.
            if (root != this && root.data != null && root.gameObject.scene == gameObject.scene)
            {
                root.SetPart(slot);
            }
        }
        SetPart(slot);
        saveDataHandler.SaveData(slot, () => onDone?.Invoke());
    }

    void SetPart(Dictionary<string, object> slot)
    {
        // With no key, only the keys listed in keyValues that exist in the data are copied into
        // the slot's top level.
        if (string.IsNullOrEmpty(key))
        {
            foreach (DataKeyValue dkv in keyValues)
            {
                if (GetObject().TryGetValue(dkv.key, out object part))
                {
                    slot[dkv.key] = part;
                }
            }
        }
        else
        {
            slot[key] = GetObject();
        }
    }

    Dictionary<string, object> GetPart(Dictionary<string, object> slot)
    {
        if (string.IsNullOrEmpty(key))
        {
            // With no key, the whole slot dictionary itself is used as this object's data.
            return slot;
        }
        // A missing key, or a value that is not a dictionary, gives a new empty dictionary. It is
        // added to the slot only when SetPart runs. For example, key "scores" returns
        // slot["scores"].
        return slot.TryGetValue(key, out object part) && part is Dictionary<string, object> partData ? partData : new Dictionary<string, object>();
    }
}
