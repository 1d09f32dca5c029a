// Stand-in for the game engine's scene management: scenes are build indices (their contents are engine
// data and are not written; the example or a test may register a builder per scene). LoadScene completes
// at the start of the next frame: it destroys what is not DontDestroyOnLoad, builds the new scene's objects,
// makes it active and raises sceneLoaded.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public int buildIndex;
        string sceneName;

        internal Scene(int buildIndex)
        {
            this.buildIndex = buildIndex;
            sceneName = null;
        }

        public string name
        {
            get { return sceneName ?? SceneManager.NameOf(buildIndex); }
            internal set { sceneName = value; }
        }
    }

    public static class SceneManager
    {
        static readonly Dictionary<int, string> names = new Dictionary<int, string>();
        static readonly Dictionary<int, Action> builders = new Dictionary<int, Action>();
        static int? pending;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>Stand-in: names a build index and gives it the code that creates its objects.</summary>
        public static void RegisterScene(int buildIndex, string name, Action build)
        {
            names[buildIndex] = name;
            if (build != null) builders[buildIndex] = build;
        }

        internal static string NameOf(int buildIndex)
        {
            string n;
            return names.TryGetValue(buildIndex, out n) ? n : "Scene" + buildIndex;
        }

        public static Scene GetActiveScene()
        {
            return EngineLoop.ActiveScene;
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            pending = sceneBuildIndex;
        }

        public static void LoadScene(string sceneName)
        {
            LoadScene(IndexOf(sceneName));
        }

        static int IndexOf(string sceneName)
        {
            foreach (var pair in names)
            {
                if (pair.Value == sceneName) return pair.Key;
            }
            throw new ArgumentException("Scene '" + sceneName + "' is not in the build settings");
        }

        internal static void LoadPending()
        {
            if (pending == null) return;
            int index = pending.Value;
            pending = null;
            EngineLoop.UnloadScene();
            EngineLoop.ActiveScene = new Scene(index);
            Time.LevelLoaded();
            Action build;
            if (builders.TryGetValue(index, out build)) build();
            if (sceneLoaded != null) sceneLoaded(EngineLoop.ActiveScene, LoadSceneMode.Single);
        }

        internal static void Reset()
        {
            pending = null;
            sceneLoaded = null;
            names.Clear();
            builders.Clear();
        }
    }
}
