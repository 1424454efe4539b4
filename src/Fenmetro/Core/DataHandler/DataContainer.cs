/*
 * Stores the whole save as one JSON string under the PlayerPrefs key "data" and reads it back as a
 * dictionary, calling the callbacks synchronously.
 */
using System.Collections.Generic;
using UnityEngine;

public class DataContainer : MonoBehaviour
{
    public virtual void GetData(System.Action<Dictionary<string, System.Object>> callback)
    {
        // With no saved value the default "{}" gives an empty dictionary; the cast assumes the
        // stored JSON is an object.
        string jsonText = PlayerPrefs.GetString("data", "{}");
        Debug.Log("READING data:::::::::::::::::: ");
        Debug.Log(jsonText);

        Dictionary<string, System.Object> dataObtained = (Dictionary<string, System.Object>)MiniJSON.Json.Deserialize(jsonText);

        callback(dataObtained);
    }

    public virtual void SaveData(Dictionary<string, System.Object> data, System.Action onSaveDone)
    {
        string jsonDB = MiniJSON.Json.Serialize(data);
        Debug.Log("SAVING data:::::::::::::::::: ");
        Debug.Log(jsonDB);

        PlayerPrefs.SetString("data", jsonDB);

        // PlayerPrefs.SetString only buffers the value; onSaveDone is called right away without
        // PlayerPrefs.Save.
        onSaveDone();
    }

}
