// Stand-in for UnityEngine.SceneManagement: scenes hold root objects; loads run in Engine.Frame().
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    internal sealed class SceneData
    {
        static int nextHandle = 1;
        public readonly int handle = nextHandle++;
        public string name;
        public int buildIndex = -1;
        public bool loaded = true;
    }

    public struct Scene : IEquatable<Scene>
    {
        internal readonly SceneData data;
        internal Scene(SceneData d) { data = d; }

        public string name => data?.name;
        public GameObject[] GetRootGameObjects()
        {
            var d = data;
            return d == null ? new GameObject[0] : Engine.LiveGameObjects().Where(g => g.sceneData == d && g.transform.parent == null).ToArray();
        }

        public bool Equals(Scene other) => data == other.data;
        public override bool Equals(object obj) => obj is Scene s && Equals(s);
        public override int GetHashCode() => data?.handle ?? 0;
        public override string ToString() => name;
    }

    public static class SceneManager
    {
        internal static readonly List<SceneData> loaded = new List<SceneData>();
        internal static SceneData active;
        internal static SceneData ddol;

        public static event UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

        internal static void Reset()
        {
            loaded.Clear();
            ddol = new SceneData { name = "DontDestroyOnLoad" };
            active = new SceneData { name = "Untitled" };
            loaded.Add(active);
        }

        static SceneManager() { Reset(); }
        internal static SceneData ActiveSceneData => active ?? loaded.FirstOrDefault() ?? ddol;
        internal static SceneData DontDestroyScene => ddol;

        internal static int RootIndex(Transform t) =>
            Array.IndexOf(new Scene(t.gameObject.sceneData).GetRootGameObjects(), t.gameObject);

        public static Scene GetActiveScene() => new Scene(ActiveSceneData);
        public static bool SetActiveScene(Scene scene)
        {
            if (scene.data == null || !scene.data.loaded) return false;
            active = scene.data;
            return true;
        }

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Engine.QueueSceneLoad(sceneName, mode, new AsyncOperation());

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            Engine.QueueSceneLoad(sceneName, mode, op);
            return op;
        }

        internal static SceneData BeginLoad(string name, LoadSceneMode mode)
        {
            var old = loaded.ToArray();
            // A name that is not in Engine.BuildScenes still gets a loaded scene here, with
            // buildIndex -1, whereas Unity refuses to load a scene that is not in the build
            // settings and logs an error.
            var data = new SceneData { name = name, buildIndex = Engine.BuildScenes.FindIndex(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase)) };
            loaded.Add(data);
            if (mode == LoadSceneMode.Single || active == null || !active.loaded) SetActiveScene(new Scene(data));
            if (mode == LoadSceneMode.Single)
                foreach (var s in old) Unload(s);
            return data;
        }

        internal static void EndLoad(SceneData data, LoadSceneMode mode)
        {
            if (sceneLoaded == null) return;
            foreach (UnityEngine.Events.UnityAction<Scene, LoadSceneMode> h in sceneLoaded.GetInvocationList())
            {
                try { h(new Scene(data), mode); }
                catch (Exception e) { Engine.ReportException(e, "sceneLoaded"); }
            }
        }

        internal static void Unload(SceneData s)
        {
            foreach (var go in Engine.LiveGameObjects().Where(g => g.sceneData == s && g.transform.parent == null).ToArray())
                Engine.DestroyNow(go);
            s.loaded = false;
            loaded.Remove(s);
            if (active == s) active = loaded.FirstOrDefault();
        }

        internal static void ClearEvents() { sceneLoaded = null; }
    }
}
