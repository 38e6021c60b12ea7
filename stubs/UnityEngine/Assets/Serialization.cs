// Stand-in for Unity's serializer: which fields it keeps, and writing/reading them as JSON (shared by JsonUtility and the asset loader).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    internal enum SerialKind { None, Primitive, String, Enum, ObjectRef, Array, List, Composite }

    internal sealed class SerialMember
    {
        public string Name;
        public Type Type;
        public FieldInfo Field;
        public PropertyInfo Prop;
        public object Get(object o) => Field != null ? Field.GetValue(o) : Prop.GetValue(o);
        public void Set(object o, object v) { if (Field != null) Field.SetValue(o, v); else Prop.SetValue(o, v); }
    }

    // The members JSON reads and writes: the fields of the core's SerializationRules (Unity's rules, base class fields first).
    // Engine types without serialized fields use their public read/write properties.
    internal static class SerialRules
    {
        public const int MaxDepth = 10;
        static readonly Assembly engine = typeof(Object).Assembly;
        static readonly ConcurrentDictionary<Type, SerialKind> kinds = new ConcurrentDictionary<Type, SerialKind>();
        static readonly ConcurrentDictionary<Type, SerialMember[]> members = new ConcurrentDictionary<Type, SerialMember[]>();
        static readonly ConcurrentDictionary<(Type, string), SerialMember> lookups = new ConcurrentDictionary<(Type, string), SerialMember>();

        public static bool IsEngineBase(Type d) =>
            d == typeof(Object) || d == typeof(Component) || d == typeof(Behaviour) || d == typeof(MonoBehaviour) || d == typeof(ScriptableObject) || d == typeof(GameObject);

        public static SerialKind KindOf(Type t) => kinds.GetOrAdd(t, Classify);

        // The kind of a serializable type; which types are serializable is decided by the core's SerializationRules.
        static SerialKind Classify(Type t)
        {
            if (!SerializationRules.IsSerializableType(t)) return SerialKind.None;
            if (t == typeof(string)) return SerialKind.String;
            if (t.IsEnum) return SerialKind.Enum;
            if (t.IsPrimitive || t == typeof(decimal)) return SerialKind.Primitive;
            if (typeof(Object).IsAssignableFrom(t)) return SerialKind.ObjectRef;
            if (t.IsArray) return SerialKind.Array;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return SerialKind.List;
            return SerialKind.Composite;
        }

        public static Type ElementType(Type t) => t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];

        public static SerialMember[] Members(Type t) => members.GetOrAdd(t, BuildMembers);

        static SerialMember[] BuildMembers(Type t)
        {
            var list = SerializationRules.SerializedFields(t).Select(f => new SerialMember { Name = f.Name, Type = f.FieldType, Field = f }).ToList();
            if (list.Count == 0 && t.Assembly == engine && !typeof(Object).IsAssignableFrom(t))
                foreach (var p in t.GetProperties(BindingFlags.Instance | BindingFlags.Public))
                    if (p.CanRead && p.GetSetMethod() != null && p.GetIndexParameters().Length == 0 && KindOf(p.PropertyType) != SerialKind.None)
                        list.Add(new SerialMember { Name = p.Name, Type = p.PropertyType, Prop = p });
            return list.ToArray();
        }

        // The member a JSON key sets: a serialized member, or (on engine types, for hand-written assets) a public settable property
        // of that name such as Image.sprite or RectTransform.anchorMin, or Behaviour.enabled.
        public static SerialMember Find(Type t, string name) => lookups.GetOrAdd((t, name), k => Lookup(k.Item1, k.Item2));

        static SerialMember Lookup(Type t, string name)
        {
            foreach (var m in Members(t)) if (m.Name == name) return m;
            for (var d = t; d != null && d != typeof(object); d = d.BaseType)
            {
                if (d.Assembly != engine || (IsEngineBase(d) && !(d == typeof(Behaviour) && name == "enabled"))) continue;
                var p = d.GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (p != null && p.CanWrite && p.GetSetMethod() != null && p.GetIndexParameters().Length == 0 && KindOf(p.PropertyType) != SerialKind.None)
                    return new SerialMember { Name = name, Type = p.PropertyType, Prop = p };
            }
            return null;
        }

        public static object Create(Type t)
        {
            if (t.IsValueType) return Activator.CreateInstance(t);
            var ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
        }

        // Unity never leaves a deserialized array, list, string or [Serializable] class field null: give them empty values.
        public static void FillEmpty(object obj, int depth = 0)
        {
            if (obj == null || depth > MaxDepth) return;
            foreach (var m in Members(obj.GetType()))
            {
                if (m.Field == null) continue;
                var k = KindOf(m.Type);
                var v = m.Get(obj);
                if (v == null)
                {
                    if (k == SerialKind.String) m.Set(obj, "");
                    else if (k == SerialKind.Array) m.Set(obj, System.Array.CreateInstance(m.Type.GetElementType(), 0));
                    else if (k == SerialKind.List) m.Set(obj, Activator.CreateInstance(m.Type));
                    else if (k == SerialKind.Composite && depth < MaxDepth) { v = Create(m.Type); FillEmpty(v, depth + 1); m.Set(obj, v); }
                }
                else if (k == SerialKind.Composite)
                {
                    FillEmpty(v, depth + 1);
                    if (m.Type.IsValueType) m.Set(obj, v);
                }
                else if ((k == SerialKind.Array || k == SerialKind.List) && KindOf(ElementType(m.Type)) == SerialKind.Composite && !ElementType(m.Type).IsValueType)
                {
                    foreach (var e in (IList)v) FillEmpty(e, depth + 1);
                }
            }
        }
    }

    // Resolves the JSON value of a UnityEngine.Object field ({"instanceID":N} from JsonUtility, or an asset path string in assets).
    internal delegate Object ObjectResolver(JsonElement value, Type fieldType);

    internal static class SerialJson
    {
        static readonly JsonDocumentOptions parseOptions = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip, MaxDepth = 512 };

        public static JsonDocument Parse(string json) => JsonDocument.Parse(json, parseOptions);

        // Objects written as {"instanceID":N}, so that reading that JSON back finds them again (as Unity does by instance id).
        static readonly ConcurrentDictionary<int, WeakReference<Object>> written = new ConcurrentDictionary<int, WeakReference<Object>>();

        static int Remember(Object o)
        {
            int id = o.GetInstanceID();
            written[id] = new WeakReference<Object>(o);
            return id;
        }

        /// <summary>
        /// Only objects this stub has written and that are still alive are found; Unity resolves an
        /// instance id to any loaded object.
        /// </summary>
        public static Object FindWritten(int instanceId) =>
            written.TryGetValue(instanceId, out var w) && w.TryGetTarget(out var o) && o != null ? o : null;

        // Writing
        public static string Write(object obj, bool pretty)
        {
            var ms = new MemoryStream();
            using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = pretty, IndentSize = 4, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping, MaxDepth = 512 }))
                WriteComposite(w, obj, 0);
            return Encoding.UTF8.GetString(ms.ToArray());
        }

        static void WriteComposite(Utf8JsonWriter w, object obj, int depth)
        {
            w.WriteStartObject();
            if (depth <= SerialRules.MaxDepth)
                foreach (var m in SerialRules.Members(obj.GetType()))
                {
                    object v;
                    try { v = m.Get(obj); } catch { continue; }
                    w.WritePropertyName(m.Name);
                    WriteValue(w, v, m.Type, depth + 1);
                }
            w.WriteEndObject();
        }

        static void WriteValue(Utf8JsonWriter w, object v, Type t, int depth)
        {
            switch (SerialRules.KindOf(t))
            {
                case SerialKind.String: w.WriteStringValue((string)v ?? ""); break;
                case SerialKind.Enum: w.WriteNumberValue(Convert.ToInt64(v, CultureInfo.InvariantCulture)); break;
                case SerialKind.Primitive: WritePrimitive(w, v); break;
                case SerialKind.ObjectRef:
                    w.WriteStartObject();
                    w.WriteNumber("instanceID", v is Object o && o != null ? Remember(o) : 0);
                    w.WriteEndObject();
                    break;
                case SerialKind.Array:
                case SerialKind.List:
                    w.WriteStartArray();
                    if (v != null) foreach (var e in (IEnumerable)v) WriteValue(w, e, SerialRules.ElementType(t), depth);
                    w.WriteEndArray();
                    break;
                case SerialKind.Composite: WriteComposite(w, v ?? SerialRules.Create(t), depth); break;
                default: w.WriteNullValue(); break;
            }
        }

        static void WritePrimitive(Utf8JsonWriter w, object v)
        {
            switch (v)
            {
                case bool b: w.WriteBooleanValue(b); break;
                case float f:
                    if (float.IsFinite(f)) w.WriteNumberValue(f); else w.WriteStringValue(f.ToString(CultureInfo.InvariantCulture));
                    break;
                case double d:
                    if (double.IsFinite(d)) w.WriteNumberValue(d); else w.WriteStringValue(d.ToString(CultureInfo.InvariantCulture));
                    break;
                case char c: w.WriteNumberValue((int)c); break;
                case decimal m: w.WriteNumberValue(m); break;
                case ulong u: w.WriteNumberValue(u); break;
                default: w.WriteNumberValue(Convert.ToInt64(v, CultureInfo.InvariantCulture)); break;
            }
        }

        // Reading: keys that match no member are skipped (with a warning when warnUnknown, for asset files), missing keys keep the current value.
        public static void Fill(JsonElement e, object obj, ObjectResolver resolver, int depth = 0, bool warnUnknown = false)
        {
            var type = obj.GetType();
            foreach (var p in e.EnumerateObject())
            {
                var m = SerialRules.Find(type, p.Name);
                if (m == null)
                {
                    if (warnUnknown) Debug.LogWarning("JSON: " + type.Name + " has no serialized field '" + p.Name + "'");
                    continue;
                }
                try
                {
                    var cur = SerialRules.KindOf(m.Type) == SerialKind.Composite ? m.Get(obj) : null;
                    var v = Read(p.Value, m.Type, cur, resolver, depth + 1, out bool ok, warnUnknown);
                    if (ok) m.Set(obj, v);
                }
                catch (Exception ex)
                {
                    Debug.LogWarning("JSON: cannot set " + type.Name + "." + p.Name + ": " + (ex.InnerException ?? ex).Message);
                }
            }
        }

        // Reads a value of type t; ok is false when the JSON value does not fit (the caller keeps what it had).
        public static object Read(JsonElement e, Type t, object existing, ObjectResolver resolver, int depth, out bool ok, bool warnUnknown = false)
        {
            ok = true;
            switch (SerialRules.KindOf(t))
            {
                case SerialKind.String:
                    if (e.ValueKind == JsonValueKind.String) return e.GetString();
                    if (e.ValueKind == JsonValueKind.Number || e.ValueKind == JsonValueKind.True || e.ValueKind == JsonValueKind.False) return e.GetRawText();
                    break;
                case SerialKind.Primitive:
                    if (TryPrimitive(e, t, out var pv)) return pv;
                    break;
                case SerialKind.Enum:
                    if (e.ValueKind == JsonValueKind.Number && e.TryGetInt64(out long l)) return Enum.ToObject(t, l);
                    if (e.ValueKind == JsonValueKind.String && Enum.TryParse(t, e.GetString(), true, out var ev)) return ev;
                    break;
                case SerialKind.ObjectRef:
                    {
                        if (e.ValueKind == JsonValueKind.Null) return null;
                        var o = resolver?.Invoke(e, t);
                        return o != null && t.IsInstanceOfType(o) ? o : null;
                    }
                case SerialKind.Array:
                case SerialKind.List:
                    if (e.ValueKind == JsonValueKind.Array)
                    {
                        var et = SerialRules.ElementType(t);
                        var items = new List<object>();
                        foreach (var item in e.EnumerateArray())
                        {
                            var iv = Read(item, et, null, resolver, depth, out bool iok, warnUnknown);
                            items.Add(iok ? iv : et.IsValueType ? Activator.CreateInstance(et) : null);
                        }
                        if (t.IsArray)
                        {
                            var arr = System.Array.CreateInstance(et, items.Count);
                            for (int i = 0; i < items.Count; i++) arr.SetValue(items[i], i);
                            return arr;
                        }
                        var list = (IList)Activator.CreateInstance(t);
                        foreach (var iv in items) list.Add(iv);
                        return list;
                    }
                    break;
                case SerialKind.Composite:
                    if (e.ValueKind == JsonValueKind.Object && depth <= SerialRules.MaxDepth + 1)
                    {
                        var obj = existing ?? SerialRules.Create(t);
                        Fill(e, obj, resolver, depth, warnUnknown);
                        return obj;
                    }
                    break;
            }
            ok = false;
            return existing;
        }

        static bool TryPrimitive(JsonElement e, Type t, out object v)
        {
            v = null;
            try
            {
                if (t == typeof(bool))
                {
                    if (e.ValueKind == JsonValueKind.True || e.ValueKind == JsonValueKind.False) { v = e.GetBoolean(); return true; }
                    if (e.ValueKind == JsonValueKind.Number) { v = e.GetDouble() != 0; return true; }
                    if (e.ValueKind == JsonValueKind.String && bool.TryParse(e.GetString(), out bool b)) { v = b; return true; }
                    return false;
                }
                string s;
                if (e.ValueKind == JsonValueKind.Number) s = e.GetRawText();
                else if (e.ValueKind == JsonValueKind.String) s = e.GetString();
                else if (e.ValueKind == JsonValueKind.True || e.ValueKind == JsonValueKind.False) s = e.GetBoolean() ? "1" : "0";
                else return false;
                var inv = CultureInfo.InvariantCulture;
                if (t == typeof(float)) { v = float.Parse(s, NumberStyles.Float, inv); return true; }
                if (t == typeof(double)) { v = double.Parse(s, NumberStyles.Float, inv); return true; }
                if (t == typeof(decimal)) { v = decimal.Parse(s, NumberStyles.Float, inv); return true; }
                if (t == typeof(char) && e.ValueKind == JsonValueKind.String) { if (s.Length == 0) return false; v = s[0]; return true; }
                if (t == typeof(ulong)) { v = ulong.TryParse(s, NumberStyles.Integer, inv, out ulong u) ? u : (ulong)Math.Truncate(double.Parse(s, NumberStyles.Float, inv)); return true; }
                long n = long.TryParse(s, NumberStyles.Integer, inv, out long ln) ? ln : (long)Math.Truncate(double.Parse(s, NumberStyles.Float, inv));
                v = t == typeof(char) ? (object)(char)n : Convert.ChangeType(n, t, inv);
                return true;
            }
            catch (Exception) { return false; }
        }
    }
}
