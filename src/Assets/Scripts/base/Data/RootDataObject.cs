using System;
using System.Collections.Generic;
using UnityEngine;

public class RootDataObject : DataObject
{
    public Action onRequiredSave = () => { };

    void OnEnable()
    {
        BaseSystem.Get().saveDataHandler.GetData(SetDataObject);
    }

    protected override Dictionary<string, object> GetData(DataObject child)
    {
        if (data == null)
        {
            SetDataObject(BaseSystem.Get().saveDataHandler.GetDataSync());
        }
        return base.GetData(child);
    }

    public override Dictionary<string, object> GetObject()
    {
        if (data == null)
        {
            SetDataObject(BaseSystem.Get().saveDataHandler.GetDataSync());
        }
        return data;
    }

    public override void Save(Action onDone = null)
    {
        onRequiredSave();
        BaseSystem.Get().saveDataHandler.SaveData(GetObject(), () => onDone?.Invoke());
    }
}
