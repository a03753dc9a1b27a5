// Stand-in for Unity's UnityEngine.GameObject (engine core): components, activation with Awake/OnEnable/
// OnDisable as Unity calls them, Find, and the tree copy that Object.Instantiate uses.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform transformComponent;
        internal Scene sceneHandle;
        internal bool isAsset;      // a prefab or other template loaded as an asset: never alive
        internal bool isBuilding;   // being copied: lifecycle waits for Wake()
        bool active = true;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (Type type in components)
                AddComponent(type);
        }

        internal GameObject(string name, bool asAsset)
        {
            this.name = name;
            isAsset = asAsset;
            transformComponent = new Transform();
            transformComponent.gameObject = this;
            components.Add(transformComponent);
            if (!asAsset)
            {
                sceneHandle = SceneManager.GetActiveScene();
                EngineLoop.Register(this);
            }
        }

        public Transform transform
        {
            get { return transformComponent; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        /// <summary>
        /// Any string is accepted here, while Unity throws when the tag is not one defined in the
        /// project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        /// <summary>
        /// Any int is stored here; Unity accepts only layers 0 to 31 and reports an error for other
        /// values.
        /// </summary>
        public int layer { get; set; }

        public bool isStatic { get; set; }

        public Scene scene
        {
            get { return transform.root.gameObject.sceneHandle; }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (isAsset || isDestroyed)
                    return false;
                Transform parent = transform.parent;
                return active && (parent == null || parent.gameObject.activeInHierarchy);
            }
        }

        internal bool IsAlive
        {
            get { return activeInHierarchy && !isBuilding; }
        }

        public bool CompareTag(string tagName)
        {
            return tag == tagName;
        }

        public void SetActive(bool value)
        {
            if (value == active)
                return;
            bool wasAlive = IsAlive;
            if (!value && wasAlive)
                EngineLoop.Deactivate(this);
            active = value;
            if (value && IsAlive)
                EngineLoop.Activate(this);
        }

        internal void MoveToScene(Scene scene)
        {
            sceneHandle = scene;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>
        /// DisallowMultipleComponent is not checked here, so a second copy of such a component is
        /// added; Unity refuses it and returns null.
        /// </summary>
        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type required in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
                    if (required != null && GetComponent(required) == null)
                        AddComponent(required);
            if (componentType == typeof(RectTransform) || componentType == typeof(Transform))
            {
                if (componentType == typeof(RectTransform) && !(transformComponent is RectTransform))
                    ReplaceTransform(new RectTransform());
                return transformComponent;
            }
            var component = (Component)SerializedFields.CreateInstance(componentType);
            component.gameObject = this;
            components.Add(component);
            if (IsAlive)
                EngineLoop.AwakeAndEnable(component);
            return component;
        }

        void ReplaceTransform(Transform replacement)
        {
            replacement.gameObject = this;
            replacement.CopyLocal(transformComponent);
            Transform parent = transformComponent.parent;
            int index = transformComponent.GetSiblingIndex();
            foreach (Transform child in transformComponent.Children.ToList())
                child.SetParentRaw(replacement, -1);
            transformComponent.SetParentRaw(null, -1);
            components[components.IndexOf(transformComponent)] = replacement;
            transformComponent = replacement;
            if (parent != null)
                replacement.SetParentRaw(parent, index);
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public Component GetComponent(Type type)
        {
            return components.FirstOrDefault(type.IsInstanceOfType);
        }

        public Component GetComponent(string typeName)
        {
            return components.FirstOrDefault(c => c.GetType().Name == typeName);
        }

        public T[] GetComponents<T>()
        {
            return components.OfType<T>().ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            results.AddRange(components.OfType<T>());
        }

        public Component[] GetComponents(Type type)
        {
            return components.Where(type.IsInstanceOfType).ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public Component GetComponentInChildren(Type type)
        {
            return Descendants(false).SelectMany(g => g.components).FirstOrDefault(type.IsInstanceOfType);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return Descendants(includeInactive).SelectMany(g => g.components.OfType<T>()).ToArray();
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponentsInChildren<T>(includeInactive));
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy && !isAsset)
                    continue;
                T found = t.gameObject.GetComponent<T>();
                if (found != null)
                    return found;
            }
            return default(T);
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            for (Transform t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy)
                    list.AddRange(t.gameObject.components.OfType<T>());
            return list.ToArray();
        }

        // This object and its descendants in depth-first order; inactive branches only when asked for.
        internal IEnumerable<GameObject> Descendants(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy && !isAsset)
                yield break;
            yield return this;
            foreach (Transform child in transform.Children.ToList())
                foreach (GameObject go in child.gameObject.Descendants(includeInactive))
                    yield return go;
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        // Calls the method on every script of this object that has it.
        public void SendMessage(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList())
                if (EngineLoop.HasMethod(b, methodName, value == null ? 0 : 1) || EngineLoop.HasMethod(b, methodName, 0))
                {
                    received = true;
                    if (value == null)
                        EngineLoop.Call(b, methodName);
                    else
                        EngineLoop.Call(b, methodName, value);
                }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                string rootName = slash < 0 ? path : path.Substring(0, slash);
                foreach (GameObject root in EngineLoop.LiveObjects().Where(g => g.transform.parent == null && g.name == rootName))
                {
                    Transform found = slash < 0 ? root.transform : root.transform.Find(path.Substring(slash + 1));
                    if (found != null && found.gameObject.activeInHierarchy)
                        return found.gameObject;
                }
                return null;
            }
            return EngineLoop.LiveObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        public static GameObject FindWithTag(string tag)
        {
            return FindGameObjectsWithTag(tag).FirstOrDefault();
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return FindWithTag(tag);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return EngineLoop.LiveObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
        }

        // Copies this tree without running any lifecycle; map receives every original -> copy (objects and components).
        internal static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, false);
            copy.isBuilding = true;
            copy.active = source.active;
            copy.tag = source.tag;
            copy.layer = source.layer;
            if (source.transformComponent is RectTransform)
                copy.ReplaceTransform(new RectTransform());
            map[source] = copy;
            map[source.transformComponent] = copy.transformComponent;
            foreach (Component component in source.components)
            {
                if (component is Transform)
                    continue;
                var clone = (Component)SerializedFields.CreateInstance(component.GetType());
                clone.gameObject = copy;
                if (component is Behaviour b)
                    ((Behaviour)clone).SetEnabledRaw(b.enabled);
                copy.components.Add(clone);
                map[component] = clone;
            }
            foreach (Transform child in source.transform.Children)
            {
                GameObject childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.SetParentRaw(copy.transform, -1);
            }
            return copy;
        }

        // Ends a copy or a build: runs Awake and OnEnable on the tree as Unity does after Instantiate.
        internal void Wake()
        {
            foreach (GameObject go in Descendants(true).ToList())
                go.isBuilding = false;
            if (IsAlive)
                EngineLoop.Activate(this);
        }
    }
}

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }
}
