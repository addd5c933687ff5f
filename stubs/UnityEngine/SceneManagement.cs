// Stand-in for the Unity engine's SceneManagement: the scenes that the host registered are built,
// found by name (buildIndex -1 when not loaded), made active and listed by their root objects.
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal SceneData data;

        public string name { get { return data?.name; } }
        public int buildIndex { get { return data?.buildIndex ?? -1; } }

        public GameObject[] GetRootGameObjects() { return Engine.roots(data).ToArray(); }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() { return new Scene { data = Engine.activeScene }; }
        public static Scene GetSceneByName(string name) { return new Scene { data = Engine.scenes.Find(s => s.name == name) }; }

        public static bool SetActiveScene(Scene scene)
        {
            if (scene.data == null) return false;
            Engine.activeScene = scene.data;
            return true;
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            Engine.loadScene(sceneName, mode == LoadSceneMode.Additive);
        }

        /// <summary>The load is done at the start of the next frame.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var operation = new AsyncOperation();
            Engine.pendingLoads.Add(() =>
            {
                Engine.loadScene(sceneName, mode == LoadSceneMode.Additive);
                operation.progress = 1;
                operation.isDone = true;
            });
            return operation;
        }
    }
}
