/*
 * Loads a prefab through Addressables when the component wakes, spawns it as a child at the local
 * origin, then calls the Config hook. Awake starts the asynchronous load, the Completed callback
 * instantiates on success, and OnDestroy releases the loaded asset. A path helper walks
 * slash-separated names down from this transform.
 */
using System;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

[Serializable]
public class NPCConfig
{
    public NewAddressableConfig configScript;
    public AssetReference assetReference;
}


public class CharacterAddressableAssign : MonoBehaviour
{
    public NPCConfig npcConfig;

    public AssetReference hitchRaw;
    private Transform returnT;
    private int idx;
    private int newIdx;
    void Awake()
    {
        ReplaceNPC();
    }
    void ReplaceNPC()
    {
        ((AsyncOperationHandle)hitchRaw.LoadAssetAsync<GameObject>()).Completed += Handle_NPC_Completed;
    }

    /// <summary>
    /// Runs only when the load succeeded with a non-null result; otherwise nothing is spawned and
    /// Config is not called.
    /// </summary>
    void Handle_NPC_Completed(AsyncOperationHandle obj)
    {
        if (obj.Status == AsyncOperationStatus.Succeeded && obj.Result != null)
        {
            GameObject loadedPrefab = Instantiate((GameObject)obj.Result, transform);
            loadedPrefab.transform.parent = transform;
            loadedPrefab.transform.localPosition = Vector3.zero;
            // Sets world rotation, not local, so the child ignores this object's rotation.
            loadedPrefab.transform.rotation = Quaternion.identity;
            loadedPrefab.name = ((GameObject)obj.Result).name;
            Config();
        }
    }

    void OnDestroy()
    {
        if (hitchRaw != null)
        {
            hitchRaw.ReleaseAsset();
        }
    }
    public void Config()
    {
    }


    /// <summary>
    /// The segment before the first slash and anything after the last slash are skipped: "a/b/c/"
    /// gives idx 1, then finds "b" (2..3) and "c" (4..5), stopping at 5. With no slash, this
    /// transform is returned.
    /// </summary>
    private Transform GetTransformFromHierarchy(string route)
    {
        returnT = transform;
        Debug.Log(route);
        idx = route.IndexOf("/", 0);
        while (route.LastIndexOf("/") != idx)
        {
            newIdx = route.IndexOf("/", idx + 1);
            returnT = returnT.Find(route.Substring(idx + 1, newIdx - 1 - idx));
            idx = newIdx;
        }
        return returnT;
    }
}
