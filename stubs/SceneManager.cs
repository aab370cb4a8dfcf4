// Stand-in for Unity's scene manager (UnityEngine.SceneManagement): no scene file is read. A load
// happens at the end of a frame: every object not kept by DontDestroyOnLoad is destroyed and the
// scene of that name becomes the active one; its objects are then built by the caller.
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static string activeScene = "", pendingScene;
        static AsyncOperation pendingLoad;

        public static Scene GetActiveScene() => new Scene { name = activeScene };

        public static void LoadScene(string sceneName)
        {
            pendingScene = sceneName;
            pendingLoad = null;
        }

        /// <summary>The load happens at the end of the frame after the one that asks for it.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            pendingScene = sceneName;
            return pendingLoad = new AsyncOperation();
        }

        internal static void DropPendingLoad() => pendingScene = null;

        internal static void EndOfFrame()
        {
            if (pendingScene == null)
            {
                return;
            }
            if (pendingLoad != null && pendingLoad.progress < 0.9f)
            {
                pendingLoad.progress = 0.9f;
                return;
            }
            Engine.objects.Where(o => !o.transform.parent && !o.persistent).ToList().ForEach(Object.DestroyNow);
            activeScene = pendingScene;
            pendingScene = null;
            if (pendingLoad != null)
            {
                pendingLoad.progress = 1;
                pendingLoad.isDone = true;
            }
        }
    }
}
