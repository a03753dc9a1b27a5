// Part of the engine stand-in (not a Unity type): Unity's rules for serialized fields, shared by Instantiate,
// JsonUtility, and the ScriptableObject and prefab data that Resources.Load reads.
// A field is serialized when it is public or [SerializeField], not static, const, readonly or [NonSerialized].
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text.Json;

namespace UnityEngine
{
    internal static class SerializedFields
    {
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static object CreateInstance(Type type)
        {
            if (type.IsValueType)
                return Activator.CreateInstance(type);
            if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
                return FormatterServices.GetUninitializedObject(type);
            return Activator.CreateInstance(type, true);
        }

        static bool IsEngineBase(Type t)
        {
            return t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
                || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == typeof(ValueType);
        }

        internal static FieldInfo[] Fields(Type type)
        {
            FieldInfo[] fields;
            if (fieldCache.TryGetValue(type, out fields))
                return fields;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsInitOnly && !f.IsNotSerialized
                        && !f.IsDefined(typeof(NonSerializedAttribute), true) && IsSerializableType(f.FieldType))
                        list.Add(f);
            fields = list.ToArray();
            fieldCache[type] = fields;
            return fields;
        }

        static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
                return true;
            if (t.IsArray)
                return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return IsSerializableType(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsGenericTypeDefinition)
                return false;
            if (t.IsValueType)
                return t.Namespace != null && t.Namespace.StartsWith("UnityEngine") || t.IsSerializable;
            return t.IsSerializable && !(t.Namespace ?? "").StartsWith("System");
        }

        // ----- copies (Instantiate) -----

        internal static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in Fields(source.GetType()))
                f.SetValue(target, CopyValue(f.GetValue(source), f.FieldType, map));
        }

        static object CopyValue(object value, Type type, Dictionary<Object, Object> map)
        {
            // A null field stays null here, whereas Unity's serializer fills a null field of a
            // plain serializable class with a new instance.
            if (value == null)
                return null;
            var obj = value as Object;
            if (obj != null)
            {
                Object mapped;
                return map.TryGetValue(obj, out mapped) ? mapped : obj;
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string)
                return value;
            if (t.IsArray)
            {
                var source = (Array)value;
                Array copy = Array.CreateInstance(t.GetElementType(), source.Length);
                for (int i = 0; i < source.Length; i++)
                    copy.SetValue(CopyValue(source.GetValue(i), t.GetElementType(), map), i);
                return copy;
            }
            if (value is IList list && t.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (object item in list)
                    copy.Add(CopyValue(item, t.GetGenericArguments()[0], map));
                return copy;
            }
            object result = CreateInstance(t);
            CopyFields(value, result, map);
            return result;
        }

        // ----- JSON (JsonUtility, ScriptableObject and prefab data) -----

        // Fills the serialized fields of target from a JSON object; a property of the same name is set where no
        // field has it. resolve turns the string that names an Object into that Object.
        internal static void Read(JsonElement json, object target, Func<string, Type, Object> resolve)
        {
            Type type = target.GetType();
            FieldInfo[] fields = Fields(type);
            foreach (JsonProperty p in json.EnumerateObject())
            {
                FieldInfo field = fields.FirstOrDefault(f => f.Name == p.Name || FormerName(f) == p.Name);
                if (field != null)
                {
                    field.SetValue(target, Convert(p.Value, field.FieldType, field.GetValue(target), resolve));
                    continue;
                }
                // Unity's serializer reads fields only, but this stub also sets a public writable
                // property that has the JSON name.
                PropertyInfo property = type.GetProperty(p.Name, BindingFlags.Instance | BindingFlags.Public);
                if (property != null && property.CanWrite)
                    property.SetValue(target, Convert(p.Value, property.PropertyType, null, resolve));
            }
        }

        static string FormerName(FieldInfo f)
        {
            var attribute = f.GetCustomAttribute<UnityEngine.Serialization.FormerlySerializedAsAttribute>();
            return attribute == null ? null : attribute.oldName;
        }

        internal static object Convert(JsonElement e, Type type, object existing, Func<string, Type, Object> resolve)
        {
            if (e.ValueKind == JsonValueKind.Null)
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (typeof(Object).IsAssignableFrom(type))
                return e.ValueKind == JsonValueKind.String && resolve != null ? resolve(e.GetString(), type) : null;
            if (type == typeof(string))
                return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            if (type == typeof(bool))
                return e.ValueKind == JsonValueKind.True || e.ValueKind == JsonValueKind.Number && e.GetDouble() != 0;
            if (type.IsEnum)
                return e.ValueKind == JsonValueKind.String ? Enum.Parse(type, e.GetString()) : Enum.ToObject(type, e.GetInt64());
            if (type.IsPrimitive)
            {
                double number = e.ValueKind == JsonValueKind.String
                    ? double.Parse(e.GetString(), CultureInfo.InvariantCulture) : e.GetDouble();
                return System.Convert.ChangeType(number, type, CultureInfo.InvariantCulture);
            }
            if (type.IsArray)
            {
                Type element = type.GetElementType();
                JsonElement[] items = e.EnumerateArray().ToArray();
                Array array = Array.CreateInstance(element, items.Length);
                for (int i = 0; i < items.Length; i++)
                    array.SetValue(Convert(items[i], element, null, resolve), i);
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type element = type.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(type);
                foreach (JsonElement item in e.EnumerateArray())
                    list.Add(Convert(item, element, null, resolve));
                return list;
            }
            object value = existing ?? CreateInstance(type);
            Read(e, value, resolve);
            return value;
        }
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            // Any type is built here, including a MonoBehaviour or ScriptableObject, which Unity's
            // JsonUtility.FromJson rejects.
            object result = SerializedFields.CreateInstance(type);
            FromJsonOverwrite(json, result);
            return result;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            using (JsonDocument document = JsonDocument.Parse(json))
                SerializedFields.Read(document.RootElement, objectToOverwrite, null);
        }
    }
}
