// Stand-in for the studio's JSON library (the global class JSON): a JSON object of fields, parsed and written with System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

/// <summary>
/// A JSON object. Values are kept as null, string, bool, numbers (long or double when parsed),
/// nested JSON objects and List&lt;object&gt; arrays; set values are turned into that shape
/// (enums to their number, dictionaries to JSON, lists and arrays to List&lt;object&gt;).
/// Numbers are converted to the type asked for when read.
/// </summary>
public class JSON : IEnumerable
{
    private static readonly JsonWriterOptions WriterOptions = new JsonWriterOptions
    {
        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
    };

    public JSON()
    {
        fields = new Dictionary<string, object>();
    }

    /// <summary>
    /// Parses the text of a JSON object; null or blank text gives an empty object.
    /// </summary>
    public JSON(string text)
    {
        fields = new Dictionary<string, object>();
        if (string.IsNullOrWhiteSpace(text))
        {
            return;
        }
        using (JsonDocument document = JsonDocument.Parse(text))
        {
            JSON root = Read(document.RootElement) as JSON;
            if (root == null)
            {
                throw new FormatException("JSON text is not an object.");
            }
            fields = root.fields;
        }
    }

    /// <summary>
    /// The fields by key, in the order they were added.
    /// </summary>
    public Dictionary<string, object> fields { get; private set; }

    /// <summary>
    /// The object as JSON text.
    /// </summary>
    public string serialized
    {
        get { return Text(this); }
    }

    /// <summary>
    /// The stored value, or null for a missing key.
    /// </summary>
    public object this[string key]
    {
        get
        {
            object value;
            return fields.TryGetValue(key, out value) ? value : null;
        }
        set { fields[key] = Normalize(value); }
    }

    /// <summary>
    /// For collection initialisers: new JSON { { "key", value } }.
    /// </summary>
    public void Add(string key, object value)
    {
        this[key] = value;
    }

    public IEnumerator GetEnumerator()
    {
        return fields.GetEnumerator();
    }

    public bool HasField(string key)
    {
        return fields.ContainsKey(key);
    }

    /// <summary>
    /// A string value as it is; any other value as its JSON text; null when missing.
    /// </summary>
    public string ToString(string key)
    {
        object value = this[key];
        if (value == null)
        {
            return null;
        }
        string text = value as string;
        return text ?? Text(value);
    }

    public int ToInt(string key)
    {
        return Convert.ToInt32(this[key], CultureInfo.InvariantCulture);
    }

    public long ToLong(string key)
    {
        return Convert.ToInt64(this[key], CultureInfo.InvariantCulture);
    }

    public float ToFloat(string key)
    {
        return Convert.ToSingle(this[key], CultureInfo.InvariantCulture);
    }

    public bool ToBoolean(string key)
    {
        return Convert.ToBoolean(this[key], CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The nested object, or null when missing or not an object.
    /// </summary>
    public JSON ToJSON(string key)
    {
        return this[key] as JSON;
    }

    /// <summary>
    /// The array's items as T (JSON objects, strings, or numbers converted), or null when missing.
    /// </summary>
    public T[] ToArray<T>(string key)
    {
        List<object> list = this[key] as List<object>;
        if (list == null)
        {
            return null;
        }
        T[] result = new T[list.Count];
        for (int i = 0; i < list.Count; i++)
        {
            object item = list[i];
            if (item is T)
            {
                result[i] = (T)item;
            }
            else if (typeof(T) == typeof(string))
            {
                result[i] = (T)(object)(item == null ? null : Text(item));
            }
            else if (item != null)
            {
                result[i] = (T)Convert.ChangeType(item, typeof(T), CultureInfo.InvariantCulture);
            }
        }
        return result;
    }

    private static object Normalize(object value)
    {
        if (value == null || value is string || value is JSON || value is bool)
        {
            return value;
        }
        if (value is Enum)
        {
            return Convert.ToInt64(value, CultureInfo.InvariantCulture);
        }
        IDictionary dictionary = value as IDictionary;
        if (dictionary != null)
        {
            JSON json = new JSON();
            foreach (DictionaryEntry entry in dictionary)
            {
                json[Convert.ToString(entry.Key, CultureInfo.InvariantCulture)] = entry.Value;
            }
            return json;
        }
        IEnumerable items = value as IEnumerable;
        if (items != null)
        {
            List<object> list = new List<object>();
            foreach (object item in items)
            {
                list.Add(Normalize(item));
            }
            return list;
        }
        return value;
    }

    private static object Read(JsonElement element)
    {
        switch (element.ValueKind)
        {
            case JsonValueKind.Object:
                JSON json = new JSON();
                foreach (JsonProperty property in element.EnumerateObject())
                {
                    json.fields[property.Name] = Read(property.Value);
                }
                return json;
            case JsonValueKind.Array:
                List<object> list = new List<object>();
                foreach (JsonElement item in element.EnumerateArray())
                {
                    list.Add(Read(item));
                }
                return list;
            case JsonValueKind.String:
                return element.GetString();
            case JsonValueKind.Number:
                long whole;
                return element.TryGetInt64(out whole) ? (object)whole : element.GetDouble();
            case JsonValueKind.True:
                return true;
            case JsonValueKind.False:
                return false;
            default:
                return null;
        }
    }

    private static string Text(object value)
    {
        using (MemoryStream stream = new MemoryStream())
        {
            using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, WriterOptions))
            {
                Write(writer, value);
            }
            return Encoding.UTF8.GetString(stream.ToArray());
        }
    }

    private static void Write(Utf8JsonWriter writer, object value)
    {
        JSON json = value as JSON;
        List<object> list = value as List<object>;
        if (value == null)
        {
            writer.WriteNullValue();
        }
        else if (value is string)
        {
            writer.WriteStringValue((string)value);
        }
        else if (value is bool)
        {
            writer.WriteBooleanValue((bool)value);
        }
        else if (json != null)
        {
            writer.WriteStartObject();
            foreach (KeyValuePair<string, object> field in json.fields)
            {
                writer.WritePropertyName(field.Key);
                Write(writer, field.Value);
            }
            writer.WriteEndObject();
        }
        else if (list != null)
        {
            writer.WriteStartArray();
            foreach (object item in list)
            {
                Write(writer, item);
            }
            writer.WriteEndArray();
        }
        else if (value is float)
        {
            writer.WriteNumberValue((float)value);
        }
        else if (value is double)
        {
            writer.WriteNumberValue((double)value);
        }
        else if (value is decimal)
        {
            writer.WriteNumberValue((decimal)value);
        }
        else if (value.GetType().IsPrimitive && !(value is char))
        {
            writer.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
        }
        else
        {
            writer.WriteStringValue(Convert.ToString(value, CultureInfo.InvariantCulture));
        }
    }
}
