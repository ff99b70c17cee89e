// Stand-in for the Unity engine (UnityEngine.SceneManagement): scenes and their loading. A scene is
// made by the hook UnityEngine.Headless.Engine.SceneBuilder (name -> root objects); loads are
// carried out at the start of the next frame, as in Unity, and fire sceneLoaded/sceneUnloaded.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.Headless;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene : IEquatable<Scene>
    {
        internal int m_Handle;

        internal Scene(int handle) { m_Handle = handle; }

        public int handle { get { return m_Handle; } }
        internal SceneManager.SceneData Data { get { return SceneManager.Find(m_Handle); } }
        public string name { get { return Data?.Name; } }
        public bool isLoaded { get { return Data != null && Data.Loaded; } }
        public bool IsValid() { return Data != null; }

        public GameObject[] GetRootGameObjects()
        {
            int h = m_Handle;
            return Engine.LiveGameObjects().Where(g => g.transform.parent == null && g.m_Scene.m_Handle == h).ToArray();
        }

        public bool Equals(Scene other) { return m_Handle == other.m_Handle; }
        public override bool Equals(object other) { return other is Scene s && Equals(s); }
        public override int GetHashCode() { return m_Handle; }
        public static bool operator ==(Scene a, Scene b) { return a.m_Handle == b.m_Handle; }
        public static bool operator !=(Scene a, Scene b) { return a.m_Handle != b.m_Handle; }
    }

    public static class SceneManager
    {
        internal class SceneData
        {
            public int Handle;
            public string Name;
            public bool Loaded;
        }

        static readonly List<SceneData> s_Scenes = new List<SceneData>();
        static readonly SceneData s_DontDestroy = new SceneData { Handle = -1, Name = "DontDestroyOnLoad", Loaded = true };
        static int s_NextHandle = 1;
        static Scene s_Active;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;

        static SceneManager() { ResetScenes(); }

        internal static void ResetScenes()
        {
            s_Scenes.Clear();
            // the scene that holds objects made before any scene load
            var first = new SceneData { Handle = s_NextHandle++, Name = "Untitled", Loaded = true };
            s_Scenes.Add(first);
            s_Active = new Scene(first.Handle);
        }

        internal static Scene DontDestroyScene { get { return new Scene(s_DontDestroy.Handle); } }

        internal static SceneData Find(int handle)
        {
            if (handle == s_DontDestroy.Handle) return s_DontDestroy;
            return s_Scenes.FirstOrDefault(s => s.Handle == handle);
        }

        public static int sceneCount { get { return s_Scenes.Count; } }
        public static Scene GetActiveScene() { return s_Active; }
        public static Scene GetSceneAt(int index) { return new Scene(s_Scenes[index].Handle); }
        public static Scene GetSceneByName(string name)
        {
            var d = s_Scenes.FirstOrDefault(s => s.Name == name);
            return new Scene(d == null ? 0 : d.Handle);
        }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            // Any name is accepted and loaded through the scene builder, unlike Unity, which logs
            // an error and loads nothing when the scene is not in the build settings.
            Engine.AtFrameStart(() => Load(sceneName, mode));
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            Action step = null;
            step = () =>
            {
                if (!op.allowSceneActivation)
                {
                    op.progress = 0.9f;
                    Engine.AtFrameStart(step);
                    return;
                }
                Load(sceneName, mode);
                op.Complete();
            };
            Engine.AtFrameStart(step);
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            var d = scene.Data;
            if (d == null || !d.Loaded || d == s_DontDestroy)
            {
                Debug.LogError("Scene to unload is invalid");
                return null;
            }
            var op = new AsyncOperation();
            Engine.AtFrameStart(() =>
            {
                Unload(d);
                op.Complete();
            });
            return op;
        }

        static void Unload(SceneData d)
        {
            if (!d.Loaded) return;
            var scene = new Scene(d.Handle);
            foreach (var go in scene.GetRootGameObjects()) Object.DestroyImmediate(go);
            d.Loaded = false;
            s_Scenes.Remove(d);
            if (s_Active.m_Handle == d.Handle && s_Scenes.Count > 0) s_Active = new Scene(s_Scenes[0].Handle);
            sceneUnloaded?.Invoke(scene);
        }

        static void Load(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (var old in s_Scenes.ToArray()) Unload(old);
            var d = new SceneData { Handle = s_NextHandle++, Name = sceneName, Loaded = true };
            s_Scenes.Add(d);
            var scene = new Scene(d.Handle);
            var previous = s_Active;
            s_Active = scene;
            Engine.BeginDefer();
            try
            {
                var roots = Engine.SceneBuilder == null ? null : Engine.SceneBuilder(sceneName);
                if (Engine.SceneBuilder == null) Debug.LogWarning("No scene builder: scene '" + sceneName + "' loaded empty");
                if (roots != null)
                    foreach (var r in roots)
                        if (r != null) r.transform.root.gameObject.m_Scene = scene;
            }
            finally { Engine.EndDefer(); }
            // an additive load keeps the active scene
            if (mode == LoadSceneMode.Additive && previous.isLoaded) s_Active = previous;
            sceneLoaded?.Invoke(scene, mode);
        }
    }
}
