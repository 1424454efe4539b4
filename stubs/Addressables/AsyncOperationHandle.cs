// Stand-in for Addressables' AsyncOperationHandle: a load that completes on a later frame, then calls its Completed listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    /// <summary>
    /// A hidden, persistent runner finishes each queued load on a later frame. The result is
    /// Succeeded when the stored object fits the requested type and Failed otherwise, after which
    /// the Completed listeners are called and cleared.
    /// </summary>
    public enum AsyncOperationStatus
    {
        None,
        Succeeded,
        Failed
    }

    public struct AsyncOperationHandle
    {
        internal readonly AssetLoad load;

        internal AsyncOperationHandle(AssetLoad load)
        {
            this.load = load;
        }

        public AsyncOperationStatus Status => Load.status;

        public object Result => Load.result;

        public event Action<AsyncOperationHandle> Completed
        {
            add
            {
                Load.completed.Add(value);
                if (load.done)
                {
                    AssetLoadRunner.Queue(load);
                }
            }
            remove => Load.completed.Remove(value);
        }

        AssetLoad Load
        {
            get
            {
                if (!IsValid())
                {
                    throw new Exception("Attempting to use an invalid operation handle");
                }
                return load;
            }
        }

        public bool IsValid()
        {
            return load != null && !load.released;
        }

        internal void Release()
        {
            Load.released = true;
        }
    }

    /// <summary>
    /// In this stub the typed handle only converts to the untyped one; the real
    /// AsyncOperationHandle&lt;TObject&gt; also exposes Status, a typed Result and Completed.
    /// </summary>
    public struct AsyncOperationHandle<TObject>
    {
        internal readonly AssetLoad load;

        internal AsyncOperationHandle(AssetLoad load)
        {
            this.load = load;
        }

        public static implicit operator AsyncOperationHandle(AsyncOperationHandle<TObject> handle)
        {
            return new AsyncOperationHandle(handle.load);
        }
    }

    class AssetLoad
    {
        public readonly Object asset;
        public readonly Type type;
        public readonly int frame = Time.frameCount;
        public readonly List<Action<AsyncOperationHandle>> completed = new List<Action<AsyncOperationHandle>>();
        public AsyncOperationStatus status;
        public object result;
        public bool done;
        public bool released;

        public AssetLoad(Object asset, Type type)
        {
            this.asset = asset;
            this.type = type;
            AssetLoadRunner.Queue(this);
        }

        public void Finish()
        {
            if (released)
            {
                return;
            }
            if (!done)
            {
                done = true;
                if (asset != null && type.IsInstanceOfType(asset))
                {
                    result = asset;
                    status = AsyncOperationStatus.Succeeded;
                }
                else
                {
                    status = AsyncOperationStatus.Failed;
                    Debug.LogError(asset == null
                        ? "InvalidKeyException: no asset is behind the AssetReference"
                        : "InvalidKeyException: the asset " + asset.name + " is not a " + type.Name);
                }
            }
            var handle = new AsyncOperationHandle(this);
            var listeners = completed.ToArray();
            completed.Clear();
            foreach (Action<AsyncOperationHandle> listener in listeners)
            {
                try
                {
                    listener(handle);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }

    class AssetLoadRunner : MonoBehaviour
    {
        static readonly List<AssetLoad> _pending = new List<AssetLoad>();
        static AssetLoadRunner _instance;

        public static void Queue(AssetLoad load)
        {
            if (!_pending.Contains(load))
            {
                _pending.Add(load);
            }
            if (_instance == null)
            {
                var go = new GameObject("AssetLoadRunner");
                go.hideFlags = HideFlags.HideAndDontSave;
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<AssetLoadRunner>();
            }
        }

        void Update()
        {
            foreach (AssetLoad load in _pending.ToArray())
            {
                if (load.done || load.frame != Time.frameCount)
                {
                    _pending.Remove(load);
                    load.Finish();
                }
            }
        }
    }
}
