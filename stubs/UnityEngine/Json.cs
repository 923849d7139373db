// Stand-in for the Unity engine (UnityEngine): JsonUtility, handed on to System.Text.Json. Public fields are
// written and read (properties that are only read are not); a UnityEngine.Object field is written as
// {"instanceID":N} and read as null, as Unity does.
using System;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            IncludeFields = true,
            IgnoreReadOnlyProperties = true,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            Converters = { new ObjectConverterFactory() },
        };

        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);

        class ObjectConverterFactory : JsonConverterFactory
        {
            public override bool CanConvert(Type t) => typeof(Object).IsAssignableFrom(t);
            public override JsonConverter CreateConverter(Type t, JsonSerializerOptions o) =>
                (JsonConverter)Activator.CreateInstance(typeof(ObjectConverter<>).MakeGenericType(t));
        }

        class ObjectConverter<T> : JsonConverter<T> where T : Object
        {
            public override T Read(ref Utf8JsonReader r, Type t, JsonSerializerOptions o) { r.Skip(); return null; }
            public override void Write(Utf8JsonWriter w, T v, JsonSerializerOptions o)
            {
                w.WriteStartObject();
                w.WriteNumber("instanceID", v != null ? v.GetInstanceID() : 0);
                w.WriteEndObject();
            }
        }
    }
}
