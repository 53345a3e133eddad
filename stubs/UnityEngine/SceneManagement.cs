// Stands in for Unity's UnityEngine.SceneManagement: SceneManager, Scene, LoadSceneMode (scenes are names; a host builds their content in sceneLoaded).
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
        public static bool operator ==(Scene a, Scene b) => a.name == b.name;
        public static bool operator !=(Scene a, Scene b) => a.name != b.name;
        public override bool Equals(object o) => o is Scene s && s == this;
        public override int GetHashCode() => name?.GetHashCode() ?? 0;
    }
    public static class SceneManager
    {
        static readonly List<string> build = new List<string> { "Launch" };
        static Scene active = new Scene { name = "Launch", buildIndex = 0 };
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        static Scene Make(string name) { if (!build.Contains(name)) build.Add(name); return new Scene { name = name, buildIndex = build.IndexOf(name) }; }
        public static Scene GetActiveScene() => active;
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Load(Make(sceneName), mode);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => LoadAsync(Make(sceneName), mode);
        static AsyncOperation LoadAsync(Scene s, LoadSceneMode mode)
        {
            var op = new AsyncOperation { readyFrame = Engine.frameCount + 1, onDone = () => Do(s, mode) };
            Engine.pendingOps.Add(op);
            return op;
        }
        // Inside a frame the load happens at its end (as Unity loads on the next frame); called by the host between frames it happens at once.
        static void Load(Scene s, LoadSceneMode mode) { if (Engine.inStep) Engine.pendingLoad = () => Do(s, mode); else Do(s, mode); }
        static void Do(Scene s, LoadSceneMode mode)
        {
            if (s.name == null) { Debug.LogError("Scene couldn't be loaded: not in the build"); return; }
            Debug.Log("SceneManager: loading " + s.name);
            if (mode == LoadSceneMode.Single)
            {
                foreach (var g in Engine.SceneObjects(false).Where(g => g.transform.parent == null && !g.keep).ToArray()) Engine.DestroyNow(g, true);
                active = s;
            }
            sceneLoaded?.Invoke(s, mode);
        }
        internal static void Clear() { build.Clear(); build.Add("Launch"); active = Make("Launch"); sceneLoaded = null; }
    }
}
