using System.Collections.Generic;
using UnityEngine;

public class DataHandler_JSON : DataHandler
{
	public string path = Application.dataPath + "\\ZALVEVEL\\BaseSystem\\SaveDataHandler";
	public string fileName = "pruebaSave.txt";

    public override void GetData(System.Action<Dictionary<string, object>> callback)
	{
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

			callback?.Invoke(new Dictionary<string, object>());
		}
	}

	public override void SaveData(Dictionary<string, object> data, System.Action onSaveDone)
	{
		string json = MiniJSON.Json.Serialize(data);
		Debug.Log("SAVING data:::::::::::::::::: ");
		Debug.Log(json);
		System.IO.File.WriteAllText(path + "/" + fileName, json);
		onSaveDone?.Invoke();
	}
}
