// Instantiate's deep copy: a GameObject tree with its components' serialized fields, references into the tree remapped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Copies a GameObject tree in three steps. CloneTree builds empty components and maps each
    /// source object to its copy. CopyFields then fills every mapped object's fields, so references
    /// into the tree point to the copies and other references stay shared. Only after that is the
    /// copy made live, so Awake sees filled fields. A ScriptableObject gets a field copy followed
    /// by Awake and OnEnable, and other objects are copied shallowly.
    /// </summary>
    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject || original is Component)
            {
                var srcGo = original as GameObject ?? ((Component)original).gameObject;
                var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
                var copy = CloneTree(srcGo, map);
                copy.name = srcGo.name + "(Clone)";
                var t = copy.transform;
                if (parent != null) t.SetParent(parent, worldSpace && !position.HasValue);
                if (position.HasValue) { t.position = position.Value; t.rotation = rotation.Value; }
                foreach (var pair in map.ToArray()) CopyFields(pair.Key, pair.Value, map);
                var scene = parent != null && parent.gameObject.sceneData != null ? parent.gameObject.sceneData : SceneManagement.SceneManager.ActiveSceneData;
                if (parent == null || parent.gameObject.IsLive) Engine.MakeLive(copy, scene);
                return (Object)map[original];
            }
            if (original is ScriptableObject so)
            {
                var c = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                CopyFields(so, c, new Dictionary<object, object>(ReferenceEqualityComparer.Instance) { [so] = c });
                c.name = so.name + "(Clone)";
                Engine.AwakeAsset(c);
                return c;
            }
            var clone = original.CloneShallow();
            clone.name = original.name + "(Clone)";
            return clone;
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var go = GameObject.CreatePrefab(src.name);
            go.SetActive(src.activeSelf);
            go.tag = src.tag;
            go.layer = src.layer;
            if (src.transform is RectTransform) go.AddComponent<RectTransform>();
            map[src] = go;
            map[src.transform] = go.transform;
            CopyTransform(src.transform, go.transform);
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.gameObject = go;
                go.components.Add(nc);
                if (c is Behaviour b) ((Behaviour)nc).enabledFlag = b.enabledFlag;
                map[c] = nc;
            }
            foreach (var child in src.transform.children.ToArray())
            {
                if (child.gameObject.destroyed) continue;
                var cc = CloneTree(child.gameObject, map);
                cc.transform.parentT = go.transform;
                go.transform.children.Add(cc.transform);
            }
            return go;
        }

        static void CopyTransform(Transform s, Transform d)
        {
            d.localPosition = s.localPosition; d.localRotation = s.localRotation; d.localScale = s.localScale;
            if (s is RectTransform rs && d is RectTransform rd) { rd.anchorMin = rs.anchorMin; rd.anchorMax = rs.anchorMax; rd.pivot = rs.pivot; rd.sizeDelta = rs.sizeDelta; }
        }

        // Copies the serialized fields of src into dst (same type).
        internal static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            if (src is GameObject || src is Transform) return;
            foreach (var f in CloneFields(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, 0));
        }

        // Game types: Unity's serialized fields. Engine stand-in types keep their state in plain fields, so all of those
        // (but readonly ones and delegates) are copied, as Unity copies an engine component's native state.
        static readonly Dictionary<Type, FieldInfo[]> cloneFields = new Dictionary<Type, FieldInfo[]>();
        static FieldInfo[] CloneFields(Type type)
        {
            if (cloneFields.TryGetValue(type, out var fs)) return fs;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (t.Assembly == typeof(Object).Assembly ? !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType) : SerializationRules.IsSerializedField(f))
                        list.Add(f);
                }
            return cloneFields[type] = list.ToArray();
        }

        static object CopyValue(object v, Type declared, Dictionary<object, object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object uo) return map.TryGetValue(uo, out var m) ? m : uo;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return v;
            if (depth > SerialRules.MaxDepth) return v;
            if (v is Array arr)
            {
                var et = t.GetElementType();
                var na = Array.CreateInstance(et, arr.Length);
                for (int i = 0; i < arr.Length; i++) na.SetValue(CopyValue(arr.GetValue(i), et, map, depth + 1), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var et = t.GetGenericArguments()[0];
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) nl.Add(CopyValue(e, et, map, depth + 1));
                return nl;
            }
            if (t.Assembly == typeof(Object).Assembly && t.IsValueType) return v;
            if (!SerializationRules.IsSerializableType(t)) return v;
            object copy = t.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(t) : RuntimeHelpers.GetUninitializedObject(t);
            foreach (var f in SerializationRules.SerializedFields(t))
                f.SetValue(copy, CopyValue(f.GetValue(v), f.FieldType, map, depth + 1));
            if (t.Assembly == typeof(Object).Assembly)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
                    if (!SerializationRules.IsSerializedField(f) && !f.IsInitOnly) f.SetValue(copy, f.GetValue(v));
            return copy;
        }
    }
}
