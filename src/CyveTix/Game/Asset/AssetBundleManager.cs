// The asset bundle manager: names bundles (a bundle and its variant) by key and loads their objects as queued tasks, from the folder Resources/AssetBundles/<bundle>/<variant> (written from its callers).
using System;
using System.Collections.Generic;
using RSG;
using UnityEngine;
using Object = UnityEngine.Object;

namespace CyveTix.Game.Asset
{
    public class AssetBundleManager
    {
        /// <summary>
        /// Resources folder of the bundles: one folder per bundle, one subfolder per variant.
        /// </summary>
        const string BundleFolder = "AssetBundles/";

        class Bundle
        {
            public string name;
            public string variant;
            public Dictionary<string, Object> objects = new Dictionary<string, Object>();
        }

        class Task
        {
            public string key;
            public Type type;
            public Promise promise;
        }

        /// <summary>
        /// Runs the queued tasks from the frames; lives across scenes.
        /// </summary>
        class TaskRunner : MonoBehaviour
        {
            float waited;

            void Update()
            {
                if (!Instance.HasTask())
                {
                    waited = 0f;
                    return;
                }

                waited += Time.unscaledDeltaTime;
                if (waited >= TaskWaitTime)
                {
                    waited = 0f;
                    Instance.RunTask(Instance.tasks.Dequeue());
                }
            }
        }

        static AssetBundleManager instance;

        public static AssetBundleManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new AssetBundleManager();
                }
                return instance;
            }
        }

        /// <summary>
        /// Seconds that each queued task waits before it runs.
        /// </summary>
        public static float TaskWaitTime = 0f;

        readonly Dictionary<string, Bundle> bundles = new Dictionary<string, Bundle>();
        // Loaded contents of a bundle variant by folder and type, shared by the keys that name it.
        readonly Dictionary<string, Object[]> cache = new Dictionary<string, Object[]>();
        readonly Queue<Task> tasks = new Queue<Task>();
        TaskRunner runner;

        /// <summary>
        /// Makes a new, empty entry for the key (an earlier one is dropped).
        /// </summary>
        public void CreateBundle(string key, string bundleName, string variant)
        {
            bundles[key] = new Bundle { name = bundleName, variant = variant };
        }

        /// <summary>
        /// Points the key at another bundle; its objects stay until the next load replaces them.
        /// </summary>
        public void ReplaceBundle(string key, string bundleName, string variant)
        {
            Bundle bundle;
            if (!bundles.TryGetValue(key, out bundle))
            {
                CreateBundle(key, bundleName, variant);
                return;
            }
            bundle.name = bundleName;
            bundle.variant = variant;
        }

        public void RemoveBundle(string key)
        {
            if (key != null)
            {
                bundles.Remove(key);
            }
        }

        /// <summary>
        /// Loads every object of the type from the key's bundle; asynchronous loads queue a task
        /// that the frames run. The promise is rejected if the key is gone or the bundle is empty.
        /// </summary>
        public IPromise LoadObjects(string key, Type type, bool asynchronous)
        {
            var task = new Task { key = key, type = type, promise = new Promise() };
            if (asynchronous)
            {
                tasks.Enqueue(task);
                StartRunner();
            }
            else
            {
                RunTask(task);
            }
            return task.promise;
        }

        public int Count(string key)
        {
            StartRunner();
            Bundle bundle;
            return bundles.TryGetValue(key, out bundle) ? bundle.objects.Count : 0;
        }

        public T Get<T>(string key, string name) where T : Object
        {
            Bundle bundle;
            Object asset;
            if (bundles.TryGetValue(key, out bundle) && bundle.objects.TryGetValue(name, out asset))
            {
                return asset as T;
            }
            return null;
        }

        public IDictionary<string, T> GetObjects<T>(string key) where T : Object
        {
            var result = new Dictionary<string, T>();
            Bundle bundle;
            if (key != null && bundles.TryGetValue(key, out bundle))
            {
                foreach (var pair in bundle.objects)
                {
                    T asset = pair.Value as T;
                    if (asset != null)
                    {
                        result.Add(pair.Key, asset);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Gives the target key the source's bundle and loaded objects.
        /// </summary>
        public void CopyAssets(string fromKey, string toKey)
        {
            Bundle from;
            if (bundles.TryGetValue(fromKey, out from))
            {
                bundles[toKey] = new Bundle { name = from.name, variant = from.variant, objects = new Dictionary<string, Object>(from.objects) };
            }
        }

        public bool HasTask()
        {
            return tasks.Count > 0;
        }

        /// <summary>
        /// Forgets the loaded bundle contents; the objects that keys already hold stay.
        /// </summary>
        public void ClearCache()
        {
            cache.Clear();
        }

        void StartRunner()
        {
            // The runner is made on demand, also again after everything was destroyed.
            if (runner == null && tasks.Count > 0)
            {
                var go = new GameObject("AssetBundleManager");
                Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<TaskRunner>();
            }
        }

        void RunTask(Task task)
        {
            Bundle bundle;
            if (!bundles.TryGetValue(task.key, out bundle))
            {
                task.promise.Reject(new InvalidOperationException("No bundle named " + task.key));
                return;
            }

            string folder = BundleFolder + bundle.name + "/" + bundle.variant;
            Object[] assets;
            if (!cache.TryGetValue(folder + "|" + task.type.Name, out assets))
            {
                assets = Resources.LoadAll(folder, task.type);
                cache[folder + "|" + task.type.Name] = assets;
            }

            if (assets.Length == 0)
            {
                Debug.LogWarning("AssetBundleManager: nothing to load in " + folder);
                task.promise.Reject(new InvalidOperationException("Bundle " + folder + " holds no " + task.type.Name));
                return;
            }

            var objects = new Dictionary<string, Object>();
            foreach (Object asset in assets)
            {
                objects[asset.name] = asset;
            }
            bundle.objects = objects;
            task.promise.Resolve();
        }
    }
}
