// The engine stand-in's frame driver (not a Unity type): it keeps the live objects and calls the scripts'
// messages as Unity's player loop would. The host and the tests drive the game only through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        sealed class Routine
        {
            public MonoBehaviour owner;
            public readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
            public Coroutine handle;
            public object wait;
            public int waitFrame;
            public float resumeAt;
            public bool waitAtEnd;
        }

        sealed class PendingInvoke
        {
            public MonoBehaviour owner;
            public string method;
            public float time;
            public float rate;
        }

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Component> pendingStart = new List<Component>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static bool inEndOfFrame;

        // Runs one frame: Start, Update, Invoke, coroutines, LateUpdate, OnGUI, end of frame, destroys, scene loads.
        public static void Frame(float deltaTime)
        {
            Time.Advance(deltaTime);
            RunPendingStarts();
            // FixedUpdate is never called here, whereas Unity's loop calls it zero or more times
            // each frame before Update.
            foreach (MonoBehaviour b in Behaviours())
                if (b.started && b.isActiveAndEnabled)
                    Call(b, "Update");
            RunInvokes();
            ResumeRoutines(false);
            foreach (MonoBehaviour b in Behaviours())
                if (b.started && b.isActiveAndEnabled)
                    Call(b, "LateUpdate");
            foreach (Event e in Input.TakeEvents())
                SendGUIEvent(e);
            // OnGUI gets each input event and this Repaint with no Layout event before them,
            // whereas Unity sends a Layout event ahead of each one unless useGUILayout is false.
            SendGUIEvent(new Event { type = EventType.Repaint });
            inEndOfFrame = true;
            ResumeRoutines(true);
            inEndOfFrame = false;
            ProcessDestroys();
            SceneManagement.SceneManager.ProcessPending();
            Input.EndFrame();
        }

        // Runs frames of deltaTime until the given time has passed.
        public static void Run(float seconds, float deltaTime = 1f / 60f)
        {
            int frames = Math.Max(1, (int)Math.Ceiling(seconds / deltaTime - 1e-4));
            for (int i = 0; i < frames; i++)
                Frame(deltaTime);
        }

        // Destroys every object and clears what the stand-in keeps (for tests).
        public static void Reset()
        {
            // What OnDestroy creates while the objects go is destroyed too.
            for (int guard = 0; guard < 10 && objects.Count > 0; guard++)
                foreach (GameObject go in objects.ToList())
                    if (!go.isDestroyed && go.transform.parent == null)
                        DestroyNow(go);
            objects.Clear();
            pendingStart.Clear();
            pendingDestroy.Clear();
            routines.Clear();
            invokes.Clear();
            Time.Reset();
            Input.Reset();
            Resources.ClearCache();
            PlayerPrefs.Reset();
            SceneManagement.SceneManager.Reset();
            Application.Reset();
            AudioListener.pause = false;
            AudioListener.volume = 1f;
            Social.Active = null;
            Screen.Reset();
            QualitySettings.Reset();
            RemoteSettings.Reset();
            EventSystems.PointerInput.Reset();
            UI.LayoutRebuilder.Reset();
        }

        // Sends OnApplicationPause to every live script, as Unity does when the app goes to or comes from the background.
        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour b in Behaviours())
                if (b.isActiveAndEnabled)
                    Call(b, "OnApplicationPause", paused);
        }

        internal static void Quit()
        {
            foreach (MonoBehaviour b in Behaviours())
                if (b.isActiveAndEnabled)
                    Call(b, "OnApplicationQuit");
            PlayerPrefs.Save();
        }

        static List<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in objects.ToList())
                if (!go.isDestroyed)
                    list.AddRange(go.components.OfType<MonoBehaviour>());
            return list;
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
        }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            return objects.Where(g => !g.isDestroyed).ToList();
        }

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            foreach (GameObject go in LiveObjects())
            {
                if (!includeInactive && !go.IsAlive)
                    continue;
                if (type.IsInstanceOfType(go))
                    yield return go;
                foreach (Component c in go.components.ToList())
                    if (type.IsInstanceOfType(c))
                        yield return c;
            }
        }

        // ----- messages -----

        static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            string key = type.FullName + "." + name + "/" + argCount;
            MethodInfo found;
            if (methods.TryGetValue(key, out found))
                return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount && !m.IsGenericMethodDefinition);
            methods[key] = found;
            return found;
        }

        internal static bool HasMethod(Object target, string name, int argCount)
        {
            return FindMethod(target.GetType(), name, argCount) != null;
        }

        // Calls a message by name, private ones too; an IEnumerator result of a Start-like message becomes a coroutine.
        internal static object Call(Object target, string name, params object[] args)
        {
            MethodInfo method = FindMethod(target.GetType(), name, args.Length);
            if (method == null && args.Length > 0)
                method = FindMethod(target.GetType(), name, 0);
            if (method == null)
                return null;
            try
            {
                object result = method.Invoke(target, method.GetParameters().Length == 0 ? null : args);
                var behaviour = target as MonoBehaviour;
                if (result is IEnumerator routine && behaviour != null && IsMessage(name))
                    return behaviour.StartCoroutine(routine);
                return result;
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        static bool IsMessage(string name)
        {
            // Awake and OnEnable methods that return IEnumerator also become coroutines here,
            // whereas Unity runs only Start of these three as a coroutine and says Awake and
            // OnEnable cannot be coroutines.
            return name == "Start" || name == "OnEnable" || name == "Awake";
        }

        // ----- lifecycle -----

        internal static void RunAwake(Object target)
        {
            var component = target as Component;
            if (component != null)
                component.awoken = true;
            Call(target, "Awake");
            if (target is ScriptableObject)
                Call(target, "OnEnable");
        }

        internal static void AwakeAndEnable(Component component)
        {
            if (component.isDestroyed)
                return;
            if (!component.awoken)
                RunAwake(component);
            var behaviour = component as Behaviour;
            if (behaviour != null && behaviour.enabled && !behaviour.enableCalled && !component.isDestroyed && component.gameObject.IsAlive)
                Enable(behaviour);
        }

        internal static void Enable(Behaviour behaviour)
        {
            behaviour.enableCalled = true;
            Call(behaviour, "OnEnable");
            if (!behaviour.started && behaviour is MonoBehaviour && !pendingStart.Contains(behaviour))
                pendingStart.Add(behaviour);
        }

        internal static void Disable(Behaviour behaviour)
        {
            if (!behaviour.enableCalled)
                return;
            behaviour.enableCalled = false;
            Call(behaviour, "OnDisable");
        }

        internal static void Activate(GameObject root)
        {
            foreach (GameObject go in root.Descendants(false).ToList())
                foreach (Component c in go.components.ToList())
                    if (go.IsAlive)
                        AwakeAndEnable(c);
        }

        // Disables every enabled script under root and stops their coroutines (the tree is going inactive).
        internal static void Deactivate(GameObject root)
        {
            foreach (GameObject go in root.Descendants(true).ToList())
                foreach (Component c in go.components.ToList())
                {
                    var behaviour = c as Behaviour;
                    if (behaviour != null && behaviour.enableCalled)
                        Disable(behaviour);
                    var mono = c as MonoBehaviour;
                    if (mono != null)
                        StopCoroutines(mono, null);
                }
        }

        internal static void DisableTree(GameObject root)
        {
            Deactivate(root);
        }

        static void RunPendingStarts()
        {
            for (int guard = 0; guard < 100 && pendingStart.Count > 0; guard++)
            {
                bool ran = false;
                foreach (Component c in pendingStart.ToList())
                {
                    if (c.isDestroyed)
                    {
                        pendingStart.Remove(c);
                        continue;
                    }
                    var behaviour = (Behaviour)c;
                    if (!behaviour.isActiveAndEnabled)
                        continue;
                    pendingStart.Remove(c);
                    c.started = true;
                    ran = true;
                    Call(c, "Start");
                }
                if (!ran)
                    break;
            }
        }

        // ----- destroy -----

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        static void ProcessDestroys()
        {
            foreach (var pair in pendingDestroy.ToList())
            {
                if (pair.Value > Time.time + 1e-5f)
                    continue;
                pendingDestroy.Remove(pair);
                if (!pair.Key.isDestroyed)
                    DestroyNow(pair.Key);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            var go = obj as GameObject;
            if (go != null)
            {
                List<GameObject> tree = go.Descendants(true).ToList();
                Deactivate(go);
                foreach (GameObject g in tree)
                    foreach (Component c in g.components.ToList())
                        DestroyComponent(c);
                foreach (GameObject g in tree)
                {
                    g.isDestroyed = true;
                    objects.Remove(g);
                }
                go.transform.SetParentRaw(null, -1);
                return;
            }
            var component = obj as Component;
            if (component != null)
            {
                if (component is Transform)
                {
                    Debug.LogError("Can't destroy Transform component of '" + component.name + "'.");
                    return;
                }
                var behaviour = component as Behaviour;
                if (behaviour != null)
                    Disable(behaviour);
                DestroyComponent(component);
                component.gameObject.components.Remove(component);
                return;
            }
            if (obj is ScriptableObject)
            {
                Call(obj, "OnDisable");
                Call(obj, "OnDestroy");
            }
            obj.isDestroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.isDestroyed)
                return;
            if (c.awoken)
                Call(c, "OnDestroy");
            var mono = c as MonoBehaviour;
            if (mono != null)
            {
                StopCoroutines(mono, null);
                CancelInvokes(mono, null);
            }
            c.isDestroyed = true;
            pendingStart.Remove(c);
        }

        // ----- OnGUI -----

        static void SendGUIEvent(Event e)
        {
            Event.current = e;
            foreach (MonoBehaviour b in Behaviours())
                if (b.isActiveAndEnabled && HasMethod(b, "OnGUI", 0))
                    Call(b, "OnGUI");
            Event.current = null;
        }

        // ----- coroutines -----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var r = new Routine { owner = owner, handle = new Coroutine() };
            r.stack.Push(routine);
            Step(r);
            if (!r.handle.done)
                routines.Add(r);
            return r.handle;
        }

        internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Routine r in routines.ToList())
                if (r.owner == owner && (routine == null || r.stack.Contains(routine)))
                {
                    r.handle.stopped = true;
                    routines.Remove(r);
                }
        }

        static void Step(Routine r)
        {
            while (r.stack.Count > 0)
            {
                if (r.handle.stopped)
                    return;
                IEnumerator top = r.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    more = false;
                    r.stack.Clear();
                    break;
                }
                if (!more)
                {
                    r.stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    r.stack.Push(nested);
                    continue;
                }
                r.wait = current;
                r.waitFrame = Time.frameCount;
                r.waitAtEnd = inEndOfFrame;
                var seconds = current as WaitForSeconds;
                if (seconds != null)
                    r.resumeAt = Time.time + seconds.seconds;
                return;
            }
            r.handle.done = true;
        }

        static bool Ready(Routine r, bool endOfFrame)
        {
            object wait = r.wait;
            if (wait is WaitForEndOfFrame)
                return endOfFrame && (r.waitFrame < Time.frameCount || !r.waitAtEnd);
            if (endOfFrame)
                return false;
            if (wait is WaitForSeconds)
                return Time.time + 1e-5f >= r.resumeAt && r.waitFrame < Time.frameCount;
            if (wait is Coroutine other)
                return other.done || other.stopped;
            if (wait is AsyncOperation operation)
                return operation.isDone;
            return r.waitFrame < Time.frameCount;
        }

        static void ResumeRoutines(bool endOfFrame)
        {
            foreach (Routine r in routines.ToList())
            {
                if (r.handle.stopped || r.owner.isDestroyed)
                {
                    routines.Remove(r);
                    continue;
                }
                if (!Ready(r, endOfFrame))
                    continue;
                Step(r);
                if (r.handle.done)
                    routines.Remove(r);
            }
        }

        // ----- Invoke -----

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float rate)
        {
            invokes.Add(new PendingInvoke { owner = owner, method = method, time = Time.time + delay, rate = rate });
        }

        internal static void CancelInvokes(MonoBehaviour owner, string method)
        {
            invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));
        }

        internal static bool HasInvoke(MonoBehaviour owner, string method)
        {
            return invokes.Any(i => i.owner == (object)owner && (method == null || i.method == method));
        }

        static void RunInvokes()
        {
            foreach (PendingInvoke i in invokes.ToList())
            {
                if (!invokes.Contains(i) || i.time > Time.time + 1e-5f)
                    continue;
                if (i.owner.isDestroyed)
                {
                    invokes.Remove(i);
                    continue;
                }
                if (i.rate < 0f)
                    invokes.Remove(i);
                else
                    i.time += Math.Max(i.rate, 1e-4f);
                Call(i.owner, i.method);
            }
        }
    }
}
