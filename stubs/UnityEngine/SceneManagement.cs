// Stands in for Unity's engine API: scene loading, with each scene built by a function the stand-in player registers.
using System;
using System.Collections.Generic;

namespace UnityEngine {
    public class AsyncOperation {
        public bool allowSceneActivation = true;
        internal string sceneName;
    }
}

namespace UnityEngine.SceneManagement {
    public struct Scene {
        public string name { get; internal set; }
    }

    public static class SceneManager {
        public static readonly Dictionary<string, Action> builders = new();
        /// <summary>
        /// This event passes only the scene, unlike Unity's sceneLoaded, which also passes the
        /// LoadSceneMode.
        /// </summary>
        public static event Action<Scene> sceneLoaded;
        private static readonly List<AsyncOperation> loading = new();
        private static Scene active;

        public static Scene GetActiveScene() => active;

        public static AsyncOperation LoadSceneAsync(string sceneName) {
            AsyncOperation operation = new() { sceneName = sceneName };
            loading.Add(operation);
            return operation;
        }

        public static void LoadScene(string sceneName) {
            LoadSceneAsync(sceneName);
            Engine.EndOfFrame();
        }

        internal static Action Activation() {
            AsyncOperation operation = loading.Find(o => o.allowSceneActivation);
            if (operation == null) {
                return null;
            }
            loading.Clear();
            return () => {
                active = new() { name = operation.sceneName };
                builders[operation.sceneName]();
                sceneLoaded?.Invoke(active);
            };
        }
    }
}
