/*
 * Stores the save dictionary as one JSON text file and reads it back with MiniJSON, resolving the
 * folder before each call and answering through callbacks before the method returns.
 */
using System.Collections.Generic;
using UnityEngine;

public class DataHandler_JSON : DataHandler
{
	public string path;
	public string fileName = "pruebaSave.txt";

	private void EnsurePath()
	{
		// A default folder under the application's data path is filled in only when none was set,
		// so a path assigned beforehand is kept.
		if (string.IsNullOrEmpty(path))
			path = Application.dataPath + "\\ZALVEVEL\\BaseSystem\\SaveDataHandler";
	}

    public override void GetData(System.Action<Dictionary<string, object>> callback)
	{
		EnsurePath();
		if(System.IO.File.Exists(path + "/" + fileName))
		{	
			string json = System.IO.File.ReadAllText(path + "/" + fileName);

			Dictionary < string, object > data = (Dictionary < string, object >)MiniJSON.Json.Deserialize(json);
			
			Debug.Log("READING data:::::::::::::::::: ");
			Debug.Log(json);

			callback?.Invoke(data);
		}
		else
		{
			Debug.Log("READING data:::::::::::::::::: ");
			Debug.Log("Empty");

			// A missing file yields an empty dictionary rather than null, so callers treat it as a
			// fresh save.
			callback?.Invoke(new Dictionary<string, object>());
		}
	}

	public override void SaveData(Dictionary<string, object> data, System.Action onSaveDone)
	{
		EnsurePath();
		string json = MiniJSON.Json.Serialize(data);
		Debug.Log("SAVING data:::::::::::::::::: ");
		Debug.Log(json);
		System.IO.File.WriteAllText(path + "/" + fileName, json);
		onSaveDone?.Invoke();
	}
}
