// Stand-in for Addressables' AssetReference: loads the asset the host put behind it, completing on a later frame.
using System;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.AddressableAssets
{
    /// <summary>
    /// Holds the asset object itself and loads it through the stub handle, whereas the real
    /// AssetReference resolves a GUID key through Addressables.
    /// </summary>
    [Serializable]
    public class AssetReference
    {
        [SerializeField]
        Object m_Asset;

        AsyncOperationHandle m_Operation;

        public AssetReference()
        {
        }

        public AssetReference(Object asset)
        {
            m_Asset = asset;
        }

        public AsyncOperationHandle OperationHandle => m_Operation;

        public Object Asset => m_Operation.IsValid() ? m_Operation.Result as Object : null;

        public AsyncOperationHandle<TObject> LoadAssetAsync<TObject>()
        {
            if (m_Operation.IsValid())
            {
                Debug.LogError("Attempting to load AssetReference that has already been loaded. Handle is exposed through getter OperationHandle");
                return default;
            }
            var handle = new AsyncOperationHandle<TObject>(new AssetLoad(m_Asset, typeof(TObject)));
            m_Operation = handle;
            return handle;
        }

        public void ReleaseAsset()
        {
            if (!m_Operation.IsValid())
            {
                Debug.LogWarning("Cannot release a null or unloaded asset.");
                return;
            }
            m_Operation.Release();
            m_Operation = default;
        }
    }
}
