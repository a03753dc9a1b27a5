// Stand-in for Unity's UnityEngine.SceneManagement (engine core). Scenes are not written: loading a scene
// destroys the objects of the scene that is left (not DontDestroyOnLoad ones), makes the named scene active and
// raises the events; the host and the tests create the objects that the scene would hold.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        internal int handle;
        internal string sceneName;

        public string name
        {
            get { return sceneName; }
        }

        public int buildIndex
        {
            // The index follows the order in which scene names are first met after Reset, not the
            // build settings as in Unity. The unnamed start scene gives 0, and the next name
            // loaded gives 1.
            get { return handle - 1; }
        }

        public bool isLoaded
        {
            get { return handle != 0 && SceneManager.loaded.Contains(this); }
        }

        public bool IsValid()
        {
            return handle != 0;
        }

        public GameObject[] GetRootGameObjects()
        {
            Scene self = this;
            return EngineLoop.LiveObjects().Where(g => g.transform.parent == null && g.sceneHandle == self).ToArray();
        }

        public static bool operator ==(Scene a, Scene b)
        {
            return a.handle == b.handle;
        }

        public static bool operator !=(Scene a, Scene b)
        {
            return a.handle != b.handle;
        }

        public override bool Equals(object other)
        {
            return other is Scene s && s.handle == handle;
        }

        public override int GetHashCode()
        {
            return handle;
        }
    }

    public static class SceneManager
    {
        sealed class PendingLoad
        {
            public string name;
            public LoadSceneMode mode;
            public AsyncOperation operation;
        }

        static readonly List<string> names = new List<string>();
        internal static readonly List<Scene> loaded = new List<Scene>();
        static readonly List<PendingLoad> pending = new List<PendingLoad>();
        static Scene active;
        static Scene keptScene;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        static SceneManager()
        {
            Reset();
        }

        static Scene SceneNamed(string name)
        {
            int index = names.IndexOf(name);
            if (index < 0)
            {
                names.Add(name);
                index = names.Count - 1;
            }
            return new Scene { handle = index + 1, sceneName = name };
        }

        // The scene of the objects that DontDestroyOnLoad keeps.
        internal static Scene DontDestroyOnLoadScene
        {
            get { return keptScene; }
        }

        public static int sceneCount
        {
            get { return loaded.Count; }
        }

        public static Scene GetActiveScene()
        {
            return active;
        }

        public static Scene GetSceneByName(string name)
        {
            return loaded.FirstOrDefault(s => s.name == name);
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded)
                return false;
            Scene previous = active;
            active = scene;
            activeSceneChanged?.Invoke(previous, scene);
            return true;
        }

        // Loads at the end of the current frame (or of the next one, if called between frames), as Unity does.
        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            // Any name is accepted and loads as an empty scene, whereas Unity refuses a scene that
            // is not in the build settings.
            pending.Add(new PendingLoad { name = sceneName, mode = mode });
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return LoadSceneAsync(sceneName, LoadSceneMode.Single);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var operation = new AsyncOperation();
            pending.Add(new PendingLoad { name = sceneName, mode = mode, operation = operation });
            return operation;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            var operation = new AsyncOperation();
            Scene scene = GetSceneByName(sceneName);
            if (scene.IsValid())
                Unload(scene);
            // The operation completes at once, inside this call, whereas Unity's operation
            // finishes on a later frame.
            operation.Complete();
            return operation;
        }

        static void Unload(Scene scene)
        {
            foreach (GameObject go in scene.GetRootGameObjects())
                EngineLoop.DestroyNow(go);
            loaded.Remove(scene);
            sceneUnloaded?.Invoke(scene);
        }

        internal static void ProcessPending()
        {
            foreach (PendingLoad load in pending.ToList())
            {
                if (load.operation != null && !load.operation.allowSceneActivation)
                {
                    load.operation.progress = 0.9f;
                    continue;
                }
                pending.Remove(load);
                Scene scene = SceneNamed(load.name);
                if (load.mode == LoadSceneMode.Single)
                {
                    foreach (Scene old in loaded.Where(s => s != keptScene).ToList())
                        Unload(old);
                }
                // Loading an already loaded name in Additive mode adds a second entry with the
                // same handle, so the two compare equal. Unity gives each loaded copy its own
                // handle.
                loaded.Add(scene);
                Time.LevelLoaded();
                // The new scene is active before sceneLoaded, so that what its handlers create belongs to it.
                Scene previous = active;
                if (load.mode == LoadSceneMode.Single)
                    active = scene;
                sceneLoaded?.Invoke(scene, load.mode);
                if (load.mode == LoadSceneMode.Single)
                    activeSceneChanged?.Invoke(previous, scene);
                load.operation?.Complete();
            }
        }

        internal static void Reset()
        {
            sceneLoaded = null;
            sceneUnloaded = null;
            activeSceneChanged = null;
            names.Clear();
            loaded.Clear();
            pending.Clear();
            keptScene = new Scene { handle = -1, sceneName = "DontDestroyOnLoad" };
            active = SceneNamed("");
            loaded.Add(active);
            loaded.Add(keptScene);
        }
    }
}
