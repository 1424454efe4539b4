/*
 * Stores a string-keyed dictionary in one file as a JSON string and reads it back. SaveData
 * serializes it with MiniJSON and writes it with a BinaryWriter, and GetData reads that string
 * with a BinaryReader and deserializes it. Both methods first fill in a default folder when path
 * is empty, and both run their callbacks before returning.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;


public class DataHandler_Disk : DataHandler
{
    public string path;
    public string fileName = "pruebaSave.dat";

    private void EnsurePath()
    {
        if (string.IsNullOrEmpty(path))
            path = Application.dataPath + "\\MLP\\BaseSystem\\SaveDataHandler";
    }

    public override void GetData(System.Action<Dictionary<string, System.Object>> callback)
    {        
        EnsurePath();
        if (File.Exists(path + "/" + fileName))
        {
            BinaryReader br = new BinaryReader(new FileStream(path + "/" + fileName, FileMode.Open));
            // ReadString expects the length-prefixed string that BinaryWriter.Write(string)
            // produces in SaveData.
            string jsonDB = br.ReadString();
            br.Close();

            //load save data
            Dictionary<string, System.Object> dataObtained = (Dictionary<string, System.Object>)MiniJSON.Json.Deserialize(jsonDB);
            Debug.Log("READING data:::::::::::::::::: ");
            Debug.Log(jsonDB);
            if (callback != null)
            {
                callback(dataObtained);
            }
        }
        else
        {
            Debug.Log("READING data:::::::::::::::::: ");
            Debug.Log("Empty");
            if (callback != null)
            {
                callback(new Dictionary<string, System.Object>());
            }
        }
    }

    public override void SaveData(Dictionary<string, System.Object> data, System.Action onSaveDone)
    {
        EnsurePath();
        string jsonDB = MiniJSON.Json.Serialize(data);
        Debug.Log("SAVING data:::::::::::::::::: ");
        Debug.Log(jsonDB);
        // FileMode.Create replaces any earlier save file.
        BinaryWriter bw = new BinaryWriter(new FileStream(path + "/" + fileName, FileMode.Create));
        bw.Write(jsonDB);
        bw.Close();
        if (onSaveDone != null)
        {
            onSaveDone();
        }
    }

}
