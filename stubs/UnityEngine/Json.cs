// Stand-in for the Unity engine (UnityEngine): JsonUtility over System.Text.Json, with Unity's field rules.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

#pragma warning disable SYSLIB0050 // [Serializable] / [NonSerialized] are what Unity goes by

namespace UnityEngine
{
    // Serialized: public instance fields and [SerializeField] private ones (never properties), of primitive,
    // string, enum, List<T>, T[] and [Serializable] types. A UnityEngine.Object field is {"instanceID":N}.
    public static class JsonUtility
    {
        const int MaxDepth = 10;
        static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();
        static readonly JsonElement Empty = JsonDocument.Parse("{}").RootElement.Clone(), EmptyArray = JsonDocument.Parse("[]").RootElement.Clone();

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var ms = new MemoryStream();
            var opts = new JsonWriterOptions { Indented = prettyPrint, IndentSize = 4, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
            using (var w = new Utf8JsonWriter(ms, opts)) WriteObject(w, obj, 0);
            return Encoding.UTF8.GetString(ms.ToArray());
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            if (string.IsNullOrEmpty(json)) return type.IsValueType ? Activator.CreateInstance(type) : null;
            object o = Activator.CreateInstance(type, true);
            FromJsonOverwrite(json, o);
            return o;
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            var opts = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
            using var doc = JsonDocument.Parse(json, opts);
            if (doc.RootElement.ValueKind == JsonValueKind.Object) ReadInto(doc.RootElement, objectToOverwrite, 0);
        }

        static FieldInfo[] Fields(Type type)
        {
            if (cache.TryGetValue(type, out var fs)) return fs;
            var chain = new List<Type>();
            bool engineObject = typeof(Object).IsAssignableFrom(type);
            for (var t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                if (engineObject && t.Assembly == typeof(Object).Assembly) break;
                chain.Insert(0, t);
            }
            var l = new List<FieldInfo>();
            foreach (var t in chain)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serializable(f.FieldType, true))
                        l.Add(f);
            return cache[type] = l.ToArray();
        }

        static Type Element(Type t) =>
            t.IsArray && t.GetArrayRank() == 1 ? t.GetElementType() :
            t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

        static bool Serializable(Type t, bool allowList)
        {
            if (t.IsPrimitive || t == typeof(string) || t.IsEnum || typeof(Object).IsAssignableFrom(t)) return t != typeof(IntPtr) && t != typeof(UIntPtr);
            var e = Element(t);
            if (e != null) return allowList && Serializable(e, false);
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            return !t.IsAbstract && !t.IsInterface && !t.ContainsGenericParameters && (t.Attributes & TypeAttributes.Serializable) != 0;
        }

        static void WriteObject(Utf8JsonWriter w, object obj, int depth)
        {
            w.WriteStartObject();
            if (depth <= MaxDepth)
                foreach (var f in Fields(obj.GetType()))
                {
                    w.WritePropertyName(f.Name);
                    Write(w, f.GetValue(obj), f.FieldType, depth + 1);
                }
            w.WriteEndObject();
        }

        static void Write(Utf8JsonWriter w, object v, Type t, int depth)
        {
            if (t == typeof(string)) w.WriteStringValue((string)v ?? "");
            else if (t == typeof(bool)) w.WriteBooleanValue((bool)v);
            else if (t.IsEnum) w.WriteNumberValue(Convert.ToInt64(v));
            else if (t == typeof(float) || t == typeof(double))
            {
                double d = Convert.ToDouble(v);
                if (double.IsFinite(d)) { if (t == typeof(float)) w.WriteNumberValue((float)v); else w.WriteNumberValue(d); }
                else w.WriteStringValue(d.ToString(CultureInfo.InvariantCulture));
            }
            else if (t.IsPrimitive) w.WriteNumberValue(Convert.ToDecimal(v is char c ? (object)(int)c : v));
            else if (typeof(Object).IsAssignableFrom(t))
            {
                w.WriteStartObject();
                w.WriteNumber("instanceID", v is Object o && o != null ? o.GetInstanceID() : 0);
                w.WriteEndObject();
            }
            else if (Element(t) is Type e)
            {
                w.WriteStartArray();
                if (v != null) foreach (var item in (IEnumerable)v) Write(w, item, e, depth);
                w.WriteEndArray();
            }
            else WriteObject(w, v ?? Activator.CreateInstance(t, true), depth);
        }

        static void ReadInto(JsonElement e, object target, int depth)
        {
            foreach (var f in Fields(target.GetType()))
            {
                object old = f.GetValue(target);
                if (e.TryGetProperty(f.Name, out var v)) f.SetValue(target, Read(v, f.FieldType, old, depth + 1));
                else if (old == null && f.FieldType != typeof(string) && !typeof(Object).IsAssignableFrom(f.FieldType) && depth < MaxDepth)
                    f.SetValue(target, Read(Element(f.FieldType) != null ? EmptyArray : Empty, f.FieldType, null, depth + 1));
            }
        }

        static object Read(JsonElement e, Type t, object old, int depth)
        {
            var k = e.ValueKind;
            if (t == typeof(string)) return k == JsonValueKind.String ? e.GetString() : k == JsonValueKind.Null ? old : e.GetRawText();
            if (t == typeof(bool)) return k == JsonValueKind.True || (k != JsonValueKind.False && old is bool b && b);
            if (typeof(Object).IsAssignableFrom(t)) return null;
            if (t.IsPrimitive || t.IsEnum)
            {
                double d;
                if (k == JsonValueKind.Number) d = e.GetDouble();
                else if (k != JsonValueKind.String || !double.TryParse(e.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return old;
                if (t == typeof(float)) return (float)d;
                if (t == typeof(double)) return d;
                if (k == JsonValueKind.Number && e.TryGetInt64(out long n)) d = n;
                if (t.IsEnum) return Enum.ToObject(t, (long)d);
                return t == typeof(char) ? (char)(long)d : Convert.ChangeType((long)d, t, CultureInfo.InvariantCulture);
            }
            if (Element(t) is Type et)
            {
                if (k != JsonValueKind.Array) return old;
                var items = new List<object>();
                foreach (var item in e.EnumerateArray()) items.Add(Read(item, et, null, depth));
                if (t.IsArray)
                {
                    var a = Array.CreateInstance(et, items.Count);
                    for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
                    return a;
                }
                var list = (IList)Activator.CreateInstance(t);
                foreach (var item in items) list.Add(item);
                return list;
            }
            if (k != JsonValueKind.Object) return old;
            object target = old ?? Activator.CreateInstance(t, true);
            if (depth <= MaxDepth) ReadInto(e, target, depth);
            return target;
        }
    }
}
