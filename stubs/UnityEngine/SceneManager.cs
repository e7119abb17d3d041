// Stand-in for UnityEngine.SceneManagement. Scenes are not files here: the host registers a builder for each
// scene name, which makes the scene's objects. Loading destroys the objects not kept by DontDestroyOnLoad.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        /// The host's scene builders, by scene name.
        public static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        private static string active = "";

        public static Scene GetActiveScene() => new Scene { name = active };

        public static void LoadScene(string name) => LoadSceneAsync(name);

        /// Loads at the end of the current frame.
        public static AsyncOperation LoadSceneAsync(string name)
        {
            EngineLoop.pendingScene = name;
            return EngineLoop.pendingSceneOperation = new AsyncOperation();
        }

        internal static void LoadNow()
        {
            string name = EngineLoop.pendingScene;
            AsyncOperation op = EngineLoop.pendingSceneOperation;
            EngineLoop.pendingScene = null;
            foreach (GameObject go in GameObject.all.Where(g => g.transform.parent == null && !g.keepOnLoad && !g.isPrefab).ToArray())
                go.DestroyNow();
            active = name;
            EngineLoop.BeginSceneBuild();
            try { sceneBuilders[name](); }
            finally { EngineLoop.EndSceneBuild(); }
            op.done = true;
        }

        internal static void Reset() => active = "";
    }
}
