// Stand-in for Unity's ScriptableObject (engine core): Awake and OnEnable run on creation.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            var instance = (ScriptableObject)SerializedFields.CreateInstance(type);
            EngineLoop.RunAwake(instance);
            return instance;
        }
    }
}
