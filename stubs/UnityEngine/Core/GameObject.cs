// Stand-in for UnityEngine.GameObject: components, activity, tags, layers, scene membership and Find.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal SceneManagement.SceneData sceneData;   // null: part of a prefab/asset, never live
        bool activeSelfFlag = true;
        string tagValue = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, SceneManagement.SceneManager.ActiveSceneData) { }
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var t in components) AddComponent(t);
        }

        GameObject(string name, SceneManagement.SceneData scene)
        {
            this.name = name;
            sceneData = scene;
            var tr = new Transform();
            tr.gameObject = this;
            components.Add(tr);
            if (scene != null) Engine.Register(this);
        }

        // A GameObject that belongs to no scene (a prefab or part of one): no life cycle, not found by Find*.
        public static GameObject CreatePrefab(string name, Transform parent = null)
        {
            var go = new GameObject(name, (SceneManagement.SceneData)null);
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }

        internal bool IsLive => sceneData != null && !destroyed;

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        /// <summary>
        /// Any int is stored as the layer here, while Unity accepts only layers 0 to 31 and logs an
        /// error for any other value.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any non-empty string becomes the tag here, and null or empty gives Untagged, whereas
        /// Unity rejects a tag that is not defined in its tag manager.
        /// </summary>
        public string tag { get => tagValue; set => tagValue = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        /// <summary>
        /// Only the strings are compared here; Unity also reports an error when the tag is not
        /// defined.
        /// </summary>
        public bool CompareTag(string tag) => tagValue == tag;

        public bool activeSelf => activeSelfFlag;
        public bool activeInHierarchy
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                    if (!t.gameObject.activeSelfFlag) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (value == activeSelfFlag) return;
            bool wasActive = activeInHierarchy;
            activeSelfFlag = value;
            if (!IsLive) return;
            bool nowActive = activeInHierarchy;
            if (wasActive && !nowActive) Engine.Deactivated(this);
            else if (!wasActive && nowActive) Engine.Activated(this);
        }

        internal void MoveToScene(SceneManagement.SceneData scene)
        {
            foreach (var go in transform.SelfAndDescendants().Select(t => t.gameObject)) go.sceneData = scene;
        }

        // Components
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return transform;
            if (type == typeof(RectTransform))
            {
                if (transform is RectTransform rt0) return rt0;
                var rt = new RectTransform();
                rt.gameObject = this;
                var old = transform;
                rt.TakeOver(old);
                components[0] = rt;
                old.destroyed = true;
                return rt;
            }
            if (NeedsRectTransform(type)) AddComponent(typeof(RectTransform));
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var rtype in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (rtype != null && GetComponent(rtype) == null && !rtype.IsAbstract) AddComponent(rtype);
            // No DisallowMultipleComponent check is made, so a second instance of such a type is
            // added here, where Unity refuses to add it.
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            if (IsLive) Engine.ComponentAdded(c);
            return c;
        }

        // UI types carry [RequireComponent(typeof(RectTransform))] in Unity.
        static readonly string[] rectTypes = { "UnityEngine.UI.Graphic", "UnityEngine.UI.LayoutGroup", "UnityEngine.UI.LayoutElement", "UnityEngine.UI.ScrollRect", "UnityEngine.UI.Mask", "UnityEngine.UI.RectMask2D", "UnityEngine.UI.ContentSizeFitter", "UnityEngine.Canvas" };
        static bool NeedsRectTransform(Type type)
        {
            for (var t = type; t != null; t = t.BaseType)
                if (t.Assembly == typeof(GameObject).Assembly && Array.IndexOf(rectTypes, t.FullName) >= 0) return true;
            return false;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public Component[] GetComponents(Type type) => components.Where(type.IsInstanceOfType).ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            foreach (var t in transform.SelfAndDescendants())
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
                var c = t.gameObject.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            var list = new List<Component>();
            foreach (var t in transform.SelfAndDescendants())
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
                foreach (var c in t.gameObject.components) if (type.IsInstanceOfType(c)) list.Add(c);
            }
            return list.ToArray();
        }

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive) => (T)(object)GetComponentInParent(typeof(T), includeInactive);
        public Component GetComponentInParent(Type type, bool includeInactive)
        {
            for (var t = transform; t != null; t = t.parent)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
                var c = t.gameObject.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        // Messages
        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!activeInHierarchy) return;
            bool any = false;
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb && Engine.SendMessageTo(mb, methodName, value)) any = true;
            if (!any && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // Find
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            bool rootOnly = name.StartsWith("/");
            var parts = name.Trim('/').Split('/');
            foreach (var go in Engine.LiveGameObjects())
            {
                if (go.name != parts[parts.Length - 1] || !go.activeInHierarchy) continue;
                var t = go.transform;
                bool ok = true;
                for (int i = parts.Length - 2; i >= 0 && ok; i--)
                {
                    t = t.parent;
                    ok = t != null && t.name == parts[i];
                }
                if (ok && rootOnly && t.parent != null) ok = false;
                if (ok) return go;
            }
            return null;
        }
        /// <summary>
        /// An undefined tag just yields an empty array here, while Unity throws for a tag that is
        /// not defined.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Engine.LiveGameObjects().Where(g => g.tagValue == tag && g.activeInHierarchy).ToArray();

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            foreach (var n in new[] { "UnityEngine.MeshFilter", "UnityEngine.MeshRenderer", type == PrimitiveType.Sphere ? "UnityEngine.SphereCollider" : type == PrimitiveType.Capsule ? "UnityEngine.CapsuleCollider" : type == PrimitiveType.Cube ? "UnityEngine.BoxCollider" : "UnityEngine.MeshCollider" })
            {
                // A type not found in this assembly is silently skipped, so the primitive can lack
                // its mesh filter, renderer or collider, whereas Unity always adds all three.
                var t = typeof(GameObject).Assembly.GetType(n);
                if (t != null) go.AddComponent(t);
            }
            return go;
        }
    }
}
