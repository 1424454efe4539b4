/*
 * Base data handler whose virtual members are no-op defaults: empty data, slot 0, "{}" slot data,
 * and callbacks invoked right away.
 */
using System.Collections.Generic;
using UnityEngine;

public class DataHandler : MonoBehaviour
{
    /// <summary>
    /// Slot count constant; no member here checks slot arguments against it.
    /// </summary>
    public const long slots = 4;

    public virtual void GetData(System.Action<Dictionary<string, System.Object>> callback)
    {
        Dictionary<string, System.Object> dataObtained = new Dictionary<string, System.Object>();
        // The callback runs synchronously with a new empty dictionary, so callers see no saved
        // data.
        callback(dataObtained);
    }

    public virtual void SaveData(Dictionary<string, System.Object> data, System.Action onSaveDone)
    {
        onSaveDone();
    }

    public virtual Dictionary<string, System.Object> GetDataSync()
    {
        Dictionary<string, System.Object> dataObtained = new Dictionary<string, System.Object>();
        return dataObtained;
    }

    public virtual string GetSlotData(int slot)
    {
        // Empty JSON object, matching what an empty save serializes to.
        return "{}";
    }

    public virtual void ChangeSlot(int slot)
    { }

    public virtual int GetSlot()
    {
        return 0;
    }

    public virtual void DeleteSlot(int slot)
    { }

    public virtual void UnlockAllDBG() { }
}
