// Stand-in for Unity's serializer: which fields Unity serializes, reading them from JSON, writing
// them as JSON (JsonUtility) and copying them (Instantiate). Shared by JsonUtility and the asset loader.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    internal static class Serial
    {
        const int MaxDepth = 10;
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        static bool Framework(Type t)
        {
            var n = t.Assembly.GetName().Name;
            return n.StartsWith("System") || n.StartsWith("Microsoft") || n == "mscorlib" || n == "netstandard";
        }
        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        static bool IsUnityObject(Type t) => typeof(Object).IsAssignableFrom(t);

        internal static bool Serializable(Type t, bool element = false)
        {
            if (t.IsPrimitive || t == typeof(string) || t.IsEnum || IsUnityObject(t)) return t != typeof(IntPtr) && t != typeof(UIntPtr);
            if (t.IsArray) return !element && t.GetArrayRank() == 1 && Serializable(t.GetElementType(), true);
            if (IsList(t)) return !element && Serializable(t.GetGenericArguments()[0], true);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface || t.IsGenericTypeDefinition) return false;
            if (t.Assembly == typeof(Object).Assembly && t.IsValueType) return true;
            return t.IsDefined(typeof(SerializableAttribute), false) && !Framework(t);
        }

        // The fields Unity serializes, base class first.
        internal static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var cached)) return cached;
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType) chain.Insert(0, t);
            var list = new List<FieldInfo>();
            foreach (var t in chain)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serializable(f.FieldType))
                        list.Add(f);
            return fieldCache[type] = list.ToArray();
        }

        internal static object New(Type t) => t.IsValueType ? Activator.CreateInstance(t) : Activator.CreateInstance(t, true);

        // An empty value as Unity gives it: no null strings, arrays, lists or serializable class instances.
        static object Empty(Type t, int depth)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (IsList(t)) return Activator.CreateInstance(t);
            if (t.IsClass && !IsUnityObject(t) && depth < MaxDepth) return New(t);
            return null;
        }

        // ---- JSON in ----
        // resolve turns a string naming a UnityEngine.Object into that object (the asset loader);
        // without it, object references are left null (JsonUtility).
        internal static object Read(JsonElement e, Type t, Func<string, Type, Object> resolve)
        {
            if (e.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            if (t == typeof(bool)) return e.ValueKind == JsonValueKind.Number ? e.GetDouble() != 0 : e.GetBoolean();
            if (t.IsEnum)
                return e.ValueKind == JsonValueKind.String ? Enum.Parse(t, e.GetString(), true) : Enum.ToObject(t, e.GetInt64());
            if (t.IsPrimitive)
            {
                if (e.ValueKind == JsonValueKind.String) return Convert.ChangeType(e.GetString(), t, CultureInfo.InvariantCulture);
                if (t == typeof(float) || t == typeof(double)) return Convert.ChangeType(e.GetDouble(), t);
                if (t == typeof(char)) return (char)e.GetInt32();
                return e.TryGetInt64(out var l) ? Convert.ChangeType(l, t) : Convert.ChangeType(Math.Round(e.GetDouble()), t);
            }
            if (IsUnityObject(t))
                return e.ValueKind == JsonValueKind.String && resolve != null ? resolve(e.GetString(), t) : null;
            if (t.IsArray || IsList(t))
            {
                var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var items = new List<object>();
                if (e.ValueKind == JsonValueKind.Array)
                    foreach (var x in e.EnumerateArray()) items.Add(Read(x, et, resolve));
                if (t.IsArray)
                {
                    var a = Array.CreateInstance(et, items.Count);
                    for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
                    return a;
                }
                var list = (IList)Activator.CreateInstance(t);
                foreach (var x in items) list.Add(x);
                return list;
            }
            var obj = New(t);
            if (e.ValueKind == JsonValueKind.Array)
            {
                // Unity's structs written as arrays: [x, y, z] or [r, g, b, a].
                var fs = Fields(t);
                int i = 0;
                foreach (var x in e.EnumerateArray())
                    if (i < fs.Length) fs[i].SetValue(obj, Read(x, fs[i++].FieldType, resolve));
                if (obj is Color c && i == 3) { c.a = 1; obj = c; }
            }
            else ReadFields(obj, e, resolve, null);
            return obj;
        }

        // Sets obj's serialized fields from a JSON object. With unknown set, keys that name no field
        // may set a public property of Unity's own classes, and keys that match nothing are reported.
        internal static void ReadFields(object obj, JsonElement e, Func<string, Type, Object> resolve, Action<string> unknown, params string[] skip)
        {
            var fs = Fields(obj.GetType());
            foreach (var p in e.EnumerateObject())
            {
                if (Array.IndexOf(skip, p.Name) >= 0) continue;
                var f = Array.Find(fs, x => x.Name == p.Name);
                if (f != null) { f.SetValue(obj, Read(p.Value, f.FieldType, resolve)); continue; }
                if (unknown == null) continue;
                var prop = obj.GetType().GetProperty(p.Name, BindingFlags.Instance | BindingFlags.Public);
                if (prop != null && prop.CanWrite && prop.DeclaringType.Assembly == typeof(Object).Assembly)
                    prop.SetValue(obj, Read(p.Value, prop.PropertyType, resolve));
                else unknown(p.Name);
            }
        }

        // ---- JSON out ----
        internal static void Write(StringBuilder sb, object v, Type t, int depth)
        {
            if (v == null) v = Empty(t, depth);
            if (t == typeof(string)) { Quote(sb, (string)v ?? ""); return; }
            if (t == typeof(bool)) { sb.Append((bool)v ? "true" : "false"); return; }
            if (t.IsEnum) { sb.Append(Convert.ToInt64(v).ToString(CultureInfo.InvariantCulture)); return; }
            if (t == typeof(float)) { sb.Append(((float)v).ToString("R", CultureInfo.InvariantCulture)); return; }
            if (t == typeof(double)) { sb.Append(((double)v).ToString("R", CultureInfo.InvariantCulture)); return; }
            if (t == typeof(char)) { sb.Append((int)(char)v); return; }
            if (t.IsPrimitive) { sb.Append(Convert.ToString(v, CultureInfo.InvariantCulture)); return; }
            // Every non-null object reference is written with instanceID 0 here, while Unity's
            // JsonUtility writes the referenced object's real instance ID.
            if (IsUnityObject(t)) { sb.Append("{\"instanceID\":0}"); return; }
            if (t.IsArray || IsList(t))
            {
                var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                sb.Append('[');
                bool first = true;
                foreach (var x in (IEnumerable)v)
                {
                    if (!first) sb.Append(',');
                    first = false;
                    Write(sb, x, et, depth + 1);
                }
                sb.Append(']');
                return;
            }
            sb.Append('{');
            if (v != null && depth < MaxDepth)
            {
                bool first = true;
                foreach (var f in Fields(t))
                {
                    if (!first) sb.Append(',');
                    first = false;
                    Quote(sb, f.Name);
                    sb.Append(':');
                    Write(sb, f.GetValue(v), f.FieldType, depth + 1);
                }
            }
            sb.Append('}');
        }

        static void Quote(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (var ch in s)
            {
                switch (ch)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (ch < 0x20) sb.Append("\\u").Append(((int)ch).ToString("x4")); else sb.Append(ch);
                        break;
                }
            }
            sb.Append('"');
        }

        // ---- copy (Instantiate) ----
        // map re-points object references (to the clone's own objects).
        internal static void CopyFields(object from, object to, Func<Object, Object> map)
        {
            foreach (var f in Fields(from.GetType())) f.SetValue(to, Copy(f.GetValue(from), f.FieldType, map, 0));
        }

        static object Copy(object v, Type t, Func<Object, Object> map, int depth)
        {
            if (IsUnityObject(t)) return Object.Dead((Object)v) ? null : map((Object)v);
            if (v == null) return Empty(t, depth);
            if (t.IsValueType || t == typeof(string)) return v;
            if (t.IsArray || IsList(t))
            {
                var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var src = (IList)v;
                IList dst = t.IsArray ? Array.CreateInstance(et, src.Count) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < src.Count; i++)
                {
                    var x = Copy(src[i], et, map, depth + 1);
                    if (t.IsArray) dst[i] = x; else dst.Add(x);
                }
                return dst;
            }
            var o = New(t);
            if (depth < MaxDepth)
                foreach (var f in Fields(t)) f.SetValue(o, Copy(f.GetValue(v), f.FieldType, map, depth + 1));
            return o;
        }
    }
}
