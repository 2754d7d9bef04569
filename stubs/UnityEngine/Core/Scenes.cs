// Stand-in for Unity's SceneManagement: scenes are built by builders the host registers per scene path.
// LoadScene(Async)/UnloadSceneAsync complete at the end of the frame: a single load destroys the roots not kept by
// DontDestroyOnLoad, the builder makes the new scene's objects (Awake/OnEnable run once it is done), then
// sceneLoaded fires. Scene.path is the string the game loaded the scene with.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    internal sealed class SceneData
    {
        internal readonly string name, path;
        internal bool loaded = true;

        internal SceneData(string name, string path) { this.name = name; this.path = path; }

        internal static GameObject[] Roots(SceneData data)
        {
            var r = new List<GameObject>();
            if (data is null) return r.ToArray();
            foreach (var o in Object.live.ToArray())
                if (o is GameObject go && !go.destroyed && go.transform.parent is null && go.sceneData == data) r.Add(go);
            return r.ToArray();
        }
    }

    public struct Scene
    {
        internal readonly SceneData data;

        internal Scene(SceneData data) { this.data = data; }

        public string name { get { return data?.name; } }
        public string path { get { return data?.path; } }
        public int rootCount { get { return SceneData.Roots(data).Length; } }
        public bool IsValid() { return data is not null && data.loaded; }
        public GameObject[] GetRootGameObjects() { return SceneData.Roots(data); }

        public static bool operator ==(Scene a, Scene b) { return a.data == b.data; }
        public static bool operator !=(Scene a, Scene b) { return a.data != b.data; }
        public override bool Equals(object other) { return other is Scene s && s.data == data; }
        public override int GetHashCode() { return data is null ? 0 : data.GetHashCode(); }
    }

    public class SceneManager
    {
        sealed class Pending
        {
            internal string path;
            internal LoadSceneMode mode;
            internal SceneData unload;
            internal AsyncOperation op;
        }

        internal static readonly List<SceneData> loaded = new List<SceneData> { new SceneData("", "") };
        internal static SceneData active = loaded[0];
        internal static readonly SceneData dontDestroy = new SceneData("DontDestroyOnLoad", "DontDestroyOnLoad");
        internal static SceneData building;
        internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<Pending> pending = new List<Pending>();

        // The scene new objects go to: the one being built, else the active one.
        internal static SceneData CreationScene { get { return building ?? active; } }

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;

        public static Scene GetActiveScene() { return new Scene(active); }

        public static Scene GetSceneByPath(string scenePath)
        {
            foreach (var s in loaded)
                if (s.path == scenePath) return new Scene(s);
            return default(Scene);
        }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

        public static void LoadScene(string sceneName, LoadSceneMode mode) { LoadSceneAsync(sceneName, mode); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var p = new Pending { path = sceneName, mode = mode, op = new AsyncOperation() };
            pending.Add(p);
            return p.op;
        }

        /// <summary>
        /// The request is queued whatever the scene is, so even the last loaded scene is unloaded
        /// at frame end and active then becomes null; Unity refuses to unload the last loaded scene
        /// and returns null.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            var p = new Pending { unload = scene.data, op = new AsyncOperation() };
            pending.Add(p);
            return p.op;
        }

        // Run by the frame loop at the end of each frame.
        internal static void ProcessPending()
        {
            var now = pending.ToArray();
            pending.Clear();
            foreach (var p in now)
            {
                if (p.unload is not null) Unload(p.unload);
                else LoadNow(p.path, p.mode);
                p.op.isDone = true;
            }
        }

        internal static void LoadNow(string path, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (var s in loaded.ToArray()) Unload(s);
            var data = new SceneData(Path.GetFileNameWithoutExtension(path), path);
            loaded.Add(data);
            if (mode == LoadSceneMode.Single || active is null || !active.loaded) active = data;
            // When no builder matches the full path or its file name, the builder is null, but an
            // empty scene is still added, made active on a single load and announced through
            // sceneLoaded; Unity instead logs an error for a scene missing from the build and
            // loads nothing.
            var builder = FindBuilder(path);
            building = data;
            Lifecycle.BeginDefer();
            try { builder?.Invoke(); }
            finally
            {
                building = null;
                Lifecycle.EndDefer();
            }
            Messages.Raise(sceneLoaded, new Scene(data), mode);
            EngineHost.SceneLoaded();
        }

        static Action FindBuilder(string path)
        {
            if (builders.TryGetValue(path, out var b)) return b;
            string name = Path.GetFileNameWithoutExtension(path);
            foreach (var kv in builders)
                if (Path.GetFileNameWithoutExtension(kv.Key) == name) return kv.Value;
            return null;
        }

        static void Unload(SceneData data)
        {
            if (!data.loaded) return;
            foreach (var root in SceneData.Roots(data)) Lifecycle.DestroyNow(root);
            data.loaded = false;
            loaded.Remove(data);
            if (active == data) active = loaded.Count > 0 ? loaded[0] : null;
            Messages.Raise(sceneUnloaded, new Scene(data));
        }
    }
}
