// Stand-in for UnityEngine.JsonUtility: Unity's field rules over System.Text.Json (see Serialization.cs).
using System;
using System.Collections;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var t = obj.GetType();
            if (t.IsPrimitive || t.IsEnum || obj is string || obj is IEnumerable) return "{}";
            return SerialJson.Write(obj, prettyPrint);
        }

        public static T FromJson<T>(string json) => FromJson(json, typeof(T)) is T t ? t : default;

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            var obj = SerialRules.Create(type);
            Fill(json, obj);
            return obj;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (objectToOverwrite == null) throw new ArgumentNullException(nameof(objectToOverwrite));
            if (string.IsNullOrEmpty(json)) return;
            Fill(json, objectToOverwrite);
        }

        static void Fill(string json, object obj)
        {
            JsonDocument doc;
            try { doc = SerialJson.Parse(json); }
            catch (JsonException ex) { throw new ArgumentException("JSON parse error: " + ex.Message); }
            using (doc)
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
                SerialJson.Fill(doc.RootElement, obj, ResolveInstanceId);
            }
        }

        // {"instanceID":N} names an object by its instance id, as in Unity (objects this process wrote to JSON).
        static Object ResolveInstanceId(JsonElement e, Type fieldType)
        {
            if (e.ValueKind != JsonValueKind.Object || !e.TryGetProperty("instanceID", out var id) || !id.TryGetInt32(out int n) || n == 0) return null;
            return SerialJson.FindWritten(n);
        }
    }
}
