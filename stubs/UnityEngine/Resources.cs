// Stand-in for Unity's Resources: assets the host registers under a path (there is no asset database), the loaded objects of a type, and unloading.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();

        public static void Register(string path, Object asset)
        {
            _assets[path] = asset;
        }

        public static Object Load(string path)
        {
            return _assets.TryGetValue(path, out Object asset) && asset != null ? asset : null;
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            return Object.FindObjectsOfType<T>(true).Concat(_assets.Values.OfType<T>().Where(a => a != null)).Distinct().ToArray();
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }
    }
}
