// Stand-in for UnityEngine.SceneManagement: scenes are built by builders that the host registers by name.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AsyncOperation
    {
        public bool isDone { get; internal set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static string pending;
        static AsyncOperation pendingOperation;
        static Scene active;

        /// <summary>The host's builder for a scene name: it creates what the scene held in the editor.</summary>
        public static void RegisterBuilder(string name, Action build) => builders[name] = build;

        public static Scene GetActiveScene() => active;

        public static void LoadScene(string sceneName)
        {
            if (!builders.ContainsKey(sceneName))
            {
                Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return;
            }
            pending = sceneName;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            LoadScene(sceneName);
            var op = new AsyncOperation();
            // For an unknown name the returned operation is never done, where Unity returns null.
            if (pending == sceneName) pendingOperation = op;
            return op;
        }

        internal static void SwitchIfPending()
        {
            if (pending == null) return;
            string name = pending;
            AsyncOperation op = pendingOperation;
            pending = null;
            pendingOperation = null;
            PlayerLoop.UnloadScene();
            active = new Scene { name = name };
            PlayerLoop.Build(builders[name]);
            if (op != null) op.isDone = true;
        }

        internal static void Reset()
        {
            pending = null;
            pendingOperation = null;
            active = default;
        }
    }
}
