// Stand-in for Unity's Resources and TextAsset (engine core). Data lives in the Resources folder beside the build:
// - <path>.txt, .bytes or .json: a TextAsset;
// - <path>.json: a ScriptableObject holding its serialized fields (an Object field names a Resources path);
// - <path>.prefab.json: a prefab, {"name", "active", "tag", "components": [{"type", "enabled", "fields"}], "children"},
//   where an Object field names another object of the prefab by its path in the tree ("" for the root,
//   "A/B" below it; "path#Type" picks a component), or else a Resources path;
// - <path>.png: a Texture2D or Sprite; missing art and sound are blank placeholders. Loaded assets are kept, so a path gives the same object each time.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;

        public TextAsset() : this("")
        {
        }

        public TextAsset(string text)
        {
            data = Encoding.UTF8.GetBytes(text);
        }

        internal TextAsset(byte[] bytes)
        {
            data = bytes;
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(data); }
        }

        public byte[] bytes
        {
            get { return data; }
        }

        public override string ToString()
        {
            return text;
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        internal static string Root
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static Object Load(string path, Type type)
        {
            string key = path + "|" + type.FullName;
            Object asset;
            if (cache.TryGetValue(key, out asset) && asset != null)
                return asset;
            asset = LoadFile(Path.Combine(Root, path), type);
            if (asset != null)
            {
                if (string.IsNullOrEmpty(asset.name))
                    asset.name = Path.GetFileName(path);
                cache[key] = asset;
            }
            return asset;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            return LoadAll(path, typeof(T)).Cast<T>().ToArray();
        }

        public static Object[] LoadAll(string path, Type type)
        {
            string folder = Path.Combine(Root, path);
            // A path that names a single asset rather than a folder gives an empty array in this
            // stub, whereas Unity returns that one asset.
            if (!Directory.Exists(folder))
                return new Object[0];
            return Directory.GetFiles(folder)
                .Select(f => Path.GetRelativePath(Root, f).Replace('\\', '/'))
                .Select(f => f.EndsWith(".prefab.json") ? f.Substring(0, f.Length - 12) : Path.ChangeExtension(f, null))
                .Distinct().OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => Load(f, type)).Where(a => a != null).ToArray();
        }

        /// <summary>
        /// This stub does nothing here, so the asset stays in the cache and Load keeps returning
        /// the same object. Unity unloads the asset from memory, and a later Load reads it again.
        /// </summary>
        public static void UnloadAsset(Object asset)
        {
        }

        internal static void ClearCache()
        {
            cache.Clear();
        }

        static Object LoadFile(string basePath, Type type)
        {
            bool wantsObject = type == typeof(Object);
            if ((wantsObject || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) && File.Exists(basePath + ".prefab.json"))
            {
                GameObject prefab = LoadPrefab(File.ReadAllText(basePath + ".prefab.json"));
                return type == typeof(GameObject) || wantsObject ? prefab : prefab.GetComponent(type);
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type) && File.Exists(basePath + ".json"))
            {
                var asset = (ScriptableObject)SerializedFields.CreateInstance(type);
                using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(basePath + ".json")))
                    SerializedFields.Read(document.RootElement, asset, (p, t) => Load(p, t));
                EngineLoop.RunAwake(asset);
                return asset;
            }
            if ((wantsObject || typeof(Texture).IsAssignableFrom(type) || type == typeof(Sprite)) && File.Exists(basePath + ".png"))
            {
                var texture = new Texture2D(2, 2);
                texture.LoadImage(File.ReadAllBytes(basePath + ".png"));
                texture.name = Path.GetFileName(basePath);
                if (type != typeof(Sprite))
                    return texture;
                return Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            }
            if (wantsObject || type == typeof(TextAsset))
                foreach (string extension in new[] { ".txt", ".bytes", ".json" })
                    if (File.Exists(basePath + extension))
                        return new TextAsset(File.ReadAllBytes(basePath + extension));
            // Missing art and sound are blank placeholders.
            if (type == typeof(Texture2D) || type == typeof(Sprite))
            {
                // For a path with no asset, Unity's Resources.Load returns null. This stub instead
                // returns a blank 2x2 Texture2D or a Sprite over it, and for sound a one-second
                // clip of 44100 samples.
                var blank = new Texture2D(2, 2);
                return type == typeof(Texture2D) ? (Object)blank : Sprite.Create(blank, new Rect(0f, 0f, 2f, 2f), new Vector2(0.5f, 0.5f));
            }
            if (type == typeof(AudioClip))
                return AudioClip.Create(Path.GetFileName(basePath), 44100, 1, 44100, false);
            return null;
        }

        // Builds a prefab as an asset: it is never alive; Instantiate makes live copies of it.
        internal static GameObject LoadPrefab(string json)
        {
            using (JsonDocument document = JsonDocument.Parse(json))
            {
                var filled = new List<KeyValuePair<Component, JsonElement>>();
                GameObject root = Build(document.RootElement, null, filled);
                Func<string, Type, Object> resolve = (path, type) => Resolve(root, path, type);
                foreach (var pair in filled)
                    SerializedFields.Read(pair.Value, pair.Key, resolve);
                return root;
            }
        }

        static GameObject Build(JsonElement node, Transform parent, List<KeyValuePair<Component, JsonElement>> filled)
        {
            JsonElement value;
            var go = new GameObject(node.TryGetProperty("name", out value) ? value.GetString() : "GameObject", true);
            if (node.TryGetProperty("tag", out value))
                go.tag = value.GetString();
            if (parent != null)
                go.transform.SetParentRaw(parent, -1);
            if (node.TryGetProperty("components", out value))
                foreach (JsonElement entry in value.EnumerateArray())
                {
                    string typeName = entry.GetProperty("type").GetString();
                    Type type = FindType(typeName);
                    if (type == null)
                    {
                        // As in Unity, a prefab whose script is missing loads without it.
                        Debug.LogWarning("The referenced script (" + typeName + ") on " + go.name + " is missing!");
                        continue;
                    }
                    Component component = go.AddComponent(type);
                    JsonElement setting;
                    if (entry.TryGetProperty("enabled", out setting) && component is Behaviour behaviour)
                        behaviour.SetEnabledRaw(setting.GetBoolean());
                    if (entry.TryGetProperty("fields", out setting))
                        filled.Add(new KeyValuePair<Component, JsonElement>(component, setting));
                }
            if (node.TryGetProperty("children", out value))
                foreach (JsonElement child in value.EnumerateArray())
                    Build(child, go.transform, filled);
            if (node.TryGetProperty("active", out value) && !value.GetBoolean())
                go.SetActive(false);
            return go;
        }

        static Object Resolve(GameObject root, string path, Type type)
        {
            string typeName = null;
            int hash = path.IndexOf('#');
            if (hash >= 0)
            {
                typeName = path.Substring(hash + 1);
                path = path.Substring(0, hash);
            }
            Transform found = path.Length == 0 || path == "." ? root.transform : root.transform.Find(path);
            if (found == null)
                return Load(path, type);
            if (typeName != null)
                return found.gameObject.GetComponent(typeName);
            if (type == typeof(GameObject) || type == typeof(Object))
                return found.gameObject;
            return found.gameObject.GetComponent(type);
        }

        internal static Type FindType(string name)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = assembly.GetType(name);
                if (type != null)
                    return type;
            }
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = assembly.GetTypes().FirstOrDefault(t => t.Name == name && typeof(Component).IsAssignableFrom(t));
                if (type != null)
                    return type;
            }
            return null;
        }
    }
}
