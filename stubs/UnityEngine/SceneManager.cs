// Stand-in for Unity's SceneManager: scenes are names; loading one destroys the current scene's objects (not DontDestroyOnLoad ones) at the end of the frame, runs what the host put in StandIn.Engine.sceneContents for it, and raises sceneLoaded.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene
    {
        internal string _name;
        internal int _handle;

        public string name => _name;
        public int handle => _handle;
        public int buildIndex => SceneManager.buildScenes.IndexOf(_name);
        public bool IsValid() => _name != null;
        /// <summary>
        /// Made up from the name: Unity returns the scene asset's real path, and its handle is
        /// unique per loaded instance rather than the name's hash as here.
        /// </summary>
        public string path => _name == null ? null : "Assets/Scenes/" + _name + ".unity";

        public GameObject[] GetRootGameObjects()
        {
            string n = _name;
            return StandIn.Engine.AllObjects(typeof(GameObject), true).Cast<GameObject>().Where(g => g.transform.parent == null && g.scene.name == n).ToArray();
        }

        /// <summary>
        /// Compares by name, so two scenes with the same name are equal here; Unity compares
        /// handles.
        /// </summary>
        public static bool operator ==(Scene a, Scene b) => a._name == b._name;
        public static bool operator !=(Scene a, Scene b) => a._name != b._name;
        public override bool Equals(object other) => other is Scene s && s == this;
        public override int GetHashCode() => _name?.GetHashCode() ?? 0;
    }

    public static class SceneManager
    {
        public static readonly List<string> buildScenes = new List<string>();
        internal static readonly List<string> loaded = new List<string>();
        static Scene _active = Make("Boot");
        static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> _pending = new List<(string, LoadSceneMode, AsyncOperation)>();

        internal static readonly Scene dontDestroyOnLoadScene = new Scene { _name = "DontDestroyOnLoad", _handle = -1 };

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        static Scene Make(string name)
        {
            // A name that is already loaded is not added again, so loading it additively leaves
            // sceneCount unchanged, whereas Unity loads a second copy of the scene.
            if (!loaded.Contains(name))
            {
                loaded.Add(name);
            }
            return new Scene { _name = name, _handle = name.GetHashCode() };
        }

        public static int sceneCount => loaded.Count;

        public static Scene GetActiveScene() => _active;

        public static bool SetActiveScene(Scene scene)
        {
            // Accepts any scene and always returns true, raising activeSceneChanged even for an
            // invalid or unloaded scene; Unity rejects those instead.
            Scene old = _active;
            _active = scene;
            activeSceneChanged?.Invoke(old, scene);
            return true;
        }

        public static Scene GetSceneAt(int index) => new Scene { _name = loaded[index], _handle = loaded[index].GetHashCode() };

        public static Scene GetSceneByName(string name) => loaded.Contains(name) ? new Scene { _name = name, _handle = name.GetHashCode() } : default;

        static string NameOf(int index) => index >= 0 && index < buildScenes.Count ? buildScenes[index] : throw new ArgumentException("Scene " + index + " is not in the build settings");

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            LoadSceneAsync(sceneName, mode);
        }

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            LoadScene(NameOf(sceneBuildIndex), mode);
        }

        /// <summary>
        /// Any name is queued, even one missing from buildScenes; Unity logs an error for a scene
        /// not in the build settings and loads nothing.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var op = new AsyncOperation();
            _pending.Add((sceneName, mode, op));
            return op;
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            return LoadSceneAsync(NameOf(sceneBuildIndex), mode);
        }

        internal static void ApplyPendingLoad()
        {
            foreach (var pending in _pending.ToArray())
            {
                if (!pending.op.allowSceneActivation)
                {
                    pending.op.progress = 0.9f;
                    continue;
                }
                _pending.Remove(pending);
                if (pending.mode == LoadSceneMode.Single)
                {
                    foreach (string name in loaded.ToArray())
                    {
                        Scene old = GetSceneByName(name);
                        foreach (GameObject root in old.GetRootGameObjects())
                        {
                            StandIn.Engine.DestroyNow(root);
                        }
                        loaded.Remove(name);
                        sceneUnloaded?.Invoke(old);
                    }
                }
                Scene scene = Make(pending.name);
                if (pending.mode == LoadSceneMode.Single)
                {
                    SetActiveScene(scene);
                    Time.levelLoadTime = Time.time;
                }
                if (StandIn.Engine.sceneContents.TryGetValue(pending.name, out Action build))
                {
                    Scene active = _active;
                    _active = scene;
                    build();
                    _active = active;
                }
                sceneLoaded?.Invoke(scene, pending.mode);
                pending.op.Complete();
            }
        }

        internal static void Reset()
        {
            _pending.Clear();
            loaded.Clear();
            buildScenes.Clear();
            _active = Make("Boot");
        }
    }

    public static class SceneUtility
    {
        public static int GetBuildIndexByScenePath(string scenePath)
        {
            return SceneManager.buildScenes.IndexOf(System.IO.Path.GetFileNameWithoutExtension(scenePath));
        }
    }
}
