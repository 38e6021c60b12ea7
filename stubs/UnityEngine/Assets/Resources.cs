// Stand-in for UnityEngine.Resources: assets are JSON files <Resources dir>/<path>.json (see AssetLoader below for the format).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class ResourceRequest : AsyncOperation
    {
        internal Object loaded;
        public Object asset => loaded;
    }

    public static class Resources
    {
        public static Object Load(string path) => AssetLoader.Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)AssetLoader.Load(path, typeof(T));

        // Loads at once; the request is done when returned.
        public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var r = new ResourceRequest { loaded = AssetLoader.Load(path, type) };
            r.Complete();
            return r;
        }
    }

    // Asset files: {"type":"<TypeName>","fields":{...}} for an asset (ScriptableObject or engine asset type), or a prefab:
    // {"type":"GameObject","name":"X","active":true,"tag":"Untagged","layer":0,"components":[{"type":"T","fields":{...}}],"children":[{...}]}.
    // Fields follow JsonUtility's rules. A UnityEngine.Object field holds a Resources path (a missing file gives a blank placeholder
    // for art and sound, null and an error for anything else), or inside a prefab "./child/path" ("./" = the prefab root): the component of the field's type there.
    internal static class AssetLoader
    {
        static readonly object gate = new object();
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly Dictionary<string, Object> placeholders = new Dictionary<string, Object>();
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        static readonly List<ScriptableObject> pendingAwake = new List<ScriptableObject>();
        static int loadDepth;
        static bool referencesLoaded;

        public static string Root
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_RESOURCES_DIR");
                // There is one root folder, set by GAME_RESOURCES_DIR or a Resources folder beside
                // the program; Unity instead merges every Resources folder of the project.
                return string.IsNullOrEmpty(dir) ? Path.Combine(AppContext.BaseDirectory, "Resources") : dir;
            }
        }

        // Drops every loaded asset, so the next Load reads the files again.
        public static void Clear()
        {
            lock (gate) { cache.Clear(); placeholders.Clear(); }
        }

        public static void Forget(Object asset)
        {
            lock (gate)
                foreach (var k in cache.Where(kv => ReferenceEquals(kv.Value, asset)).Select(kv => kv.Key).ToList()) cache.Remove(k);
        }

        static string Normalize(string path) => (path ?? "").Replace('\\', '/').Trim('/');
        static string LastSegment(string rel) => rel.Substring(rel.LastIndexOf('/') + 1);

        public static Object Load(string path, Type want)
        {
            lock (gate) return Fit(LoadPath(path), want ?? typeof(Object));
        }

        public static List<Object> LoadAll(string path, Type want)
        {
            lock (gate)
            {
                var found = new List<Object>();
                string rel = Normalize(path);
                var paths = new List<string>();
                if (FindFile(rel) != null) paths.Add(rel);
                string dir = rel.Length == 0 ? Root : Path.Combine(Root, rel);
                if (Directory.Exists(dir))
                    paths.AddRange(Directory.EnumerateFiles(dir, "*.json", SearchOption.AllDirectories)
                        .Select(f => Path.GetRelativePath(Root, f).Replace('\\', '/'))
                        .Select(f => f.Substring(0, f.Length - 5))
                        .OrderBy(f => f, StringComparer.Ordinal));
                foreach (var p in paths)
                {
                    var o = Fit(LoadPath(p), want ?? typeof(Object));
                    if (o != null && !found.Contains(o)) found.Add(o);
                }
                return found;
            }
        }

        // A prefab asked for as a component type gives that component of its root, as in Unity.
        static Object Fit(Object o, Type want)
        {
            if (o == null) return null;
            if (want.IsInstanceOfType(o)) return o;
            if (o is GameObject go && typeof(Component).IsAssignableFrom(want)) return go.GetComponent(want);
            return null;
        }

        static string FindFile(string rel)
        {
            if (rel.Length == 0) return null;
            string full = Path.Combine(Root, rel + ".json");
            if (File.Exists(full)) return full;
            // Resources paths are not case-sensitive.
            string dir = Root;
            var parts = rel.Split('/');
            for (int i = 0; i < parts.Length && dir != null; i++)
            {
                if (!Directory.Exists(dir)) return null;
                bool last = i == parts.Length - 1;
                string want = last ? parts[i] + ".json" : parts[i];
                dir = (last ? Directory.EnumerateFiles(dir) : Directory.EnumerateDirectories(dir))
                    .FirstOrDefault(p => string.Equals(Path.GetFileName(p), want, StringComparison.OrdinalIgnoreCase));
            }
            return dir;
        }

        static Object LoadPath(string path)
        {
            string rel = Normalize(path);
            string key = rel.ToLowerInvariant();
            if (cache.TryGetValue(key, out var cached) && cached != null) return cached;
            string file = FindFile(rel);
            if (file == null) return null;
            loadDepth++;
            try
            {
                using var doc = SerialJson.Parse(File.ReadAllText(file));
                var root = doc.RootElement;
                string typeName = root.TryGetProperty("type", out var tn) ? tn.GetString() : null;
                if (typeName == "GameObject" || typeName == "UnityEngine.GameObject") return BuildPrefab(root, key, LastSegment(rel));
                return BuildAsset(root, typeName, key, LastSegment(rel));
            }
            catch (Exception e)
            {
                // An unreadable or malformed file logs an error, gives null and stays uncached, so
                // a later Load reads it again; in Unity, a path with no asset just gives null.
                cache.Remove(key);
                Debug.LogError("Resources: cannot load '" + rel + "': " + (e.InnerException ?? e).Message);
                return null;
            }
            finally
            {
                if (--loadDepth == 0) AwakePending();
            }
        }

        // ScriptableObjects get Awake/OnEnable once the whole load (with the assets it references) is filled in.
        static void AwakePending()
        {
            while (pendingAwake.Count > 0)
            {
                var so = pendingAwake[0];
                pendingAwake.RemoveAt(0);
                Engine.AwakeAsset(so);
            }
        }

        static Object BuildAsset(JsonElement root, string typeName, string key, string name)
        {
            var type = ResolveType(typeName);
            if (type == null) throw new Exception("unknown type '" + typeName + "'");
            if (typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject)) throw new Exception("a " + typeName + " must be inside a prefab");
            var obj = (Object)Activator.CreateInstance(type, true);
            obj.name = name;
            cache[key] = obj;
            if (root.TryGetProperty("fields", out var fields) && fields.ValueKind == JsonValueKind.Object)
                SerialJson.Fill(fields, obj, (e, t) => ResolveReference(e, t, null), warnUnknown: true);
            SerialRules.FillEmpty(obj);
            if (obj is ScriptableObject so) pendingAwake.Add(so);
            return obj;
        }

        static GameObject BuildPrefab(JsonElement root, string key, string name)
        {
            var byPath = new Dictionary<string, GameObject>();
            var filling = new List<(JsonElement, Component)>();
            var go = BuildNode(root, null, "", name, byPath, filling);
            cache[key] = go;
            ObjectResolver resolver = (e, t) => ResolveReference(e, t, byPath);
            foreach (var (fields, comp) in filling)
            {
                if (fields.ValueKind == JsonValueKind.Object) SerialJson.Fill(fields, comp, resolver, warnUnknown: true);
                SerialRules.FillEmpty(comp);
            }
            return go;
        }

        static GameObject BuildNode(JsonElement node, Transform parent, string path, string rootName, Dictionary<string, GameObject> byPath, List<(JsonElement, Component)> filling)
        {
            string name = parent == null ? rootName : node.TryGetProperty("name", out var n) ? n.GetString() : "GameObject";
            var go = GameObject.CreatePrefab(name, parent);
            byPath.TryAdd(path, go);
            if (node.TryGetProperty("tag", out var tag) && tag.ValueKind == JsonValueKind.String) go.tag = tag.GetString();
            if (node.TryGetProperty("layer", out var layer) && layer.ValueKind == JsonValueKind.Number) go.layer = layer.GetInt32();
            var fromJson = new HashSet<Component>();
            if (node.TryGetProperty("components", out var comps) && comps.ValueKind == JsonValueKind.Array)
                foreach (var c in comps.EnumerateArray())
                {
                    string typeName = c.TryGetProperty("type", out var tn) ? tn.GetString() : null;
                    var t = ResolveType(typeName);
                    if (t == null || !typeof(Component).IsAssignableFrom(t))
                    {
                        Debug.LogWarning("Resources: unknown component type '" + typeName + "' in prefab " + rootName);
                        continue;
                    }
                    // Transform entries set the existing transform; a component that [RequireComponent] already added is reused.
                    Component comp = t == typeof(Transform) ? go.transform
                        : go.GetComponents(t).FirstOrDefault(x => x.GetType() == t && !fromJson.Contains(x)) ?? go.AddComponent(t);
                    fromJson.Add(comp);
                    filling.Add((c.TryGetProperty("fields", out var f) ? f : default, comp));
                }
            if (node.TryGetProperty("children", out var children) && children.ValueKind == JsonValueKind.Array)
                foreach (var child in children.EnumerateArray())
                {
                    string childName = child.TryGetProperty("name", out var cn) ? cn.GetString() : "GameObject";
                    BuildNode(child, go.transform, path.Length == 0 ? childName : path + "/" + childName, rootName, byPath, filling);
                }
            if (node.TryGetProperty("active", out var active) && active.ValueKind == JsonValueKind.False) go.SetActive(false);
            return go;
        }

        // The value of a UnityEngine.Object field in an asset file.
        static Object ResolveReference(JsonElement e, Type fieldType, Dictionary<string, GameObject> prefab)
        {
            if (e.ValueKind == JsonValueKind.Object && e.TryGetProperty("instanceID", out var id) && id.TryGetInt32(out int n))
                return SerialJson.FindWritten(n);
            if (e.ValueKind != JsonValueKind.String) return null;
            string s = e.GetString();
            if (string.IsNullOrEmpty(s)) return null;
            if (s == "." || s.StartsWith("./"))
            {
                if (prefab == null || !prefab.TryGetValue(s.Substring(1).Trim('/'), out var go))
                {
                    Debug.LogWarning("Resources: no object '" + s + "' in this prefab");
                    return null;
                }
                if (fieldType.IsInstanceOfType(go)) return go;
                return typeof(Component).IsAssignableFrom(fieldType) ? go.GetComponent(fieldType) : null;
            }
            var asset = LoadPath(s);
            if (asset != null)
            {
                var fit = Fit(asset, fieldType);
                if (fit == null) Debug.LogWarning("Resources: '" + s + "' is not a " + fieldType.Name);
                return fit;
            }
            if (IsPlaceholderType(fieldType)) return Placeholder(Normalize(s), fieldType);
            Debug.LogError("Resources: no asset '" + s + "' for a " + fieldType.Name + " field");
            return null;
        }

        // Art and sound (no art files ship): a missing one is a blank placeholder; a missing text, data asset, mixer or prefab is an error.
        static readonly Type[] artTypes = { typeof(Sprite), typeof(Texture), typeof(Mesh), typeof(Material), typeof(Shader), typeof(AudioClip),
            typeof(Motion), typeof(Font), typeof(TMPro.TMP_FontAsset), typeof(RuntimeAnimatorController) };
        static bool IsPlaceholderType(Type t) => artTypes.Any(a => a.IsAssignableFrom(t));

        static Object Placeholder(string rel, Type t)
        {
            string key = rel.ToLowerInvariant() + "|" + t.FullName;
            if (placeholders.TryGetValue(key, out var o) && o != null) return o;
            var concrete = t;
            if (t.IsAbstract)
                concrete = t.Assembly.GetTypes().Where(x => t.IsAssignableFrom(x) && !x.IsAbstract && x.GetConstructor(Type.EmptyTypes) != null)
                    .OrderBy(x => x.Name.Length).FirstOrDefault();
            if (concrete == null) return null;
            o = (Object)Activator.CreateInstance(concrete, true);
            o.name = LastSegment(rel);
            placeholders[key] = o;
            return o;
        }

        // A type name from an asset file: full name ("UnityEngine.UI.Image", "TMPro.TextMeshProUGUI") or plain name, the game's first.
        public static Type ResolveType(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (types.TryGetValue(name, out var t)) return t;
            t = Search(name);
            if (t == null && !referencesLoaded)
            {
                referencesLoaded = true;
                LoadReferencedAssemblies();
                t = Search(name);
            }
            if (t != null) types[name] = t;
            return t;
        }

        static IEnumerable<Assembly> Candidates() =>
            AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic && !IsSystem(a.GetName().Name))
                .OrderBy(a => a.GetName().Name == "Game" ? 0 : a == typeof(Object).Assembly ? 2 : 1);

        static bool IsSystem(string n) =>
            n.StartsWith("System") || n.StartsWith("Microsoft") || n == "mscorlib" || n == "netstandard" || n.StartsWith("xunit") || n.StartsWith("testhost");

        static Type Search(string name)
        {
            var asms = Candidates().ToList();
            foreach (var a in asms)
            {
                var t = a.GetType(name) ?? a.GetType(name.Replace('.', '+'));
                if (t != null && typeof(Object).IsAssignableFrom(t)) return t;
            }
            foreach (var a in asms)
                foreach (var t in LoadableTypes(a))
                    if (typeof(Object).IsAssignableFrom(t) && (t.Name == name || (t.FullName ?? "").Replace('+', '.') == name)) return t;
            return null;
        }

        static IEnumerable<Type> LoadableTypes(Assembly a)
        {
            try { return a.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        }

        static void LoadReferencedAssemblies()
        {
            var seen = new HashSet<string>(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name));
            var queue = new Queue<Assembly>(Candidates());
            while (queue.Count > 0)
                foreach (var r in queue.Dequeue().GetReferencedAssemblies())
                    if (!IsSystem(r.Name) && seen.Add(r.Name))
                        try { queue.Enqueue(Assembly.Load(r)); } catch (Exception) { }
        }
    }
}
