// Stand-in for Unity's UnityEngine.Events (engine core): UnityAction delegates and UnityEvents with runtime
// listeners and persistent calls (set in prefab data: a target, a method name and an optional argument).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    /// <summary>
    /// Persistent calls differ from Unity's here: Unity stores a listener mode with a typed
    /// argument (object, int, float, string or bool) and an on/off call state per call. This stub
    /// keeps only the target, the method name and a string. At each Invoke it takes the first
    /// method of that name with a fitting parameter count, parses the string into the parameter's
    /// type, and runs every stored call.
    /// </summary>
    [Serializable]
    public class PersistentCall
    {
        public Object m_Target;
        public string m_MethodName;
        public string m_Argument;

        internal void Invoke(object[] args)
        {
            if (m_Target == null || string.IsNullOrEmpty(m_MethodName))
                return;
            MethodInfo[] candidates = m_Target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(m => m.Name == m_MethodName).ToArray();
            MethodInfo method;
            object[] values;
            if (!string.IsNullOrEmpty(m_Argument) && (method = candidates.FirstOrDefault(m => m.GetParameters().Length == 1)) != null)
            {
                Type type = method.GetParameters()[0].ParameterType;
                values = new[] { type.IsEnum ? Enum.Parse(type, m_Argument) : Convert.ChangeType(m_Argument, type, System.Globalization.CultureInfo.InvariantCulture) };
            }
            else if ((method = candidates.FirstOrDefault(m => m.GetParameters().Length == args.Length)) != null)
                values = args;
            else if ((method = candidates.FirstOrDefault(m => m.GetParameters().Length == 0)) != null)
                values = null;
            else
                return;
            method.Invoke(m_Target, values);
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField]
        List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        [NonSerialized]
        readonly List<Delegate> listeners = new List<Delegate>();

        public int GetPersistentEventCount()
        {
            return m_PersistentCalls.Count;
        }

        public string GetPersistentMethodName(int index)
        {
            return m_PersistentCalls[index].m_MethodName;
        }

        public Object GetPersistentTarget(int index)
        {
            return m_PersistentCalls[index].m_Target;
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        protected void AddDelegate(Delegate listener)
        {
            listeners.Add(listener);
        }

        protected void RemoveDelegate(Delegate listener)
        {
            listeners.Remove(listener);
        }

        // Persistent calls first, then the listeners added at run time, as Unity does.
        protected void InvokeAll(params object[] args)
        {
            try
            {
                foreach (PersistentCall call in m_PersistentCalls.ToList())
                    call.Invoke(args);
                foreach (Delegate listener in listeners.ToList())
                    listener.DynamicInvoke(args);
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddDelegate(call); }
        public void RemoveListener(UnityAction call) { RemoveDelegate(call); }
        public void Invoke() { InvokeAll(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddDelegate(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveDelegate(call); }
        public void Invoke(T0 arg0) { InvokeAll(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { AddDelegate(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { RemoveDelegate(call); }
        public void Invoke(T0 arg0, T1 arg1) { InvokeAll(arg0, arg1); }
    }
}
