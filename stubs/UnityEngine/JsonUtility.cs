// Stand-in for Unity's JsonUtility: public and [SerializeField] fields of serializable types; no
// dictionaries, no properties; enums as numbers.
using System;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj)
        {
            if (obj == null) return "";
            var sb = new StringBuilder();
            Serial.Write(sb, obj, obj.GetType(), 0);
            return sb.ToString();
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        // Empty text gives null (default for a struct).
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrWhiteSpace(json)) return type.IsValueType ? Activator.CreateInstance(type) : null;
            using var doc = JsonDocument.Parse(json);
            if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
            var obj = Serial.New(type);
            Serial.ReadFields(obj, doc.RootElement, null, null);
            return obj;
        }
    }
}
