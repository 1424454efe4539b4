using System;
using System.Collections.Generic;
using Fenmetro;
using MiniJSON;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class DataKeyValue {
    public string key;
    public DataObject dataObject;
}

public class DataObject : MonoBehaviour
{
    public DataObject parent;
    public Dictionary<string, object> data;
    public DataKeyValue[] keyValues;
    public UnityEvent onData;

    void Update()
    {
#if UNITY_EDITOR
        if (Input.GetKeyDown(KeyCode.I))
        {
            if (parent == null)
            {
                Debug.Log(MiniJSON.Json.Serialize(data));
            }
        }
#endif
    }

    public virtual void SetDataObject(Dictionary<string, object> data)
    {
        this.data = data;
        onData.Invoke();

        foreach (DataKeyValue dkv in keyValues)
        {
            Dictionary<string, object> dataOfObject = null;

            if (data.ContainsKey(dkv.key))
            {
                object datafromkeyvalue = data[dkv.key];
                if (datafromkeyvalue != null)
                {
                    dataOfObject = (Dictionary<string, object>)data[dkv.key];
                }
                else
                {
                    data[dkv.key] = dataOfObject = new Dictionary<string, object>();
                }
            }
            else
            {

                dataOfObject = new Dictionary<string, object>();

                data.Add(dkv.key, dataOfObject);
            }


            dkv.dataObject.SetDataObject(dataOfObject);
        }
    }

    protected virtual Dictionary<string, object> GetData(DataObject child)
    {

        Dictionary<string, object> dataOfObject = null;

        if (data == null)
        {
            data = parent.GetData(this);
        }


        if (data != null)
        {
            foreach (DataKeyValue dkv in keyValues)
            {
                if (dkv.dataObject == child)
                {
                    if (data.ContainsKey(dkv.key))
                    {
                        dataOfObject = (Dictionary<string, object>)data[dkv.key];
                    }
                    else
                    {
                        dataOfObject = new Dictionary<string, object>();
                        data.Add(dkv.key, dataOfObject);
                    }
                }

            }
        }


        return dataOfObject;
    }

    public virtual Dictionary<string, object> GetObject()
    {
        if (data == null)
        {
            data = parent.GetData(this);
        }
        
        return data;
    }

    public virtual void Save(Action onDone = null)
    {
        parent.Save(onDone);
    }
}
