// Stand-in for the Unity engine's SceneManager, Scene and AsyncOperation (no engine here): scenes are built by the builders the host registered.
namespace UnityEngine
{
    public partial class AsyncOperation : YieldInstruction
    {
        internal string scene;
        public bool allowSceneActivation = true;
        public bool isDone { get; internal set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public partial struct Scene
    {
        public string name { get; internal set; }
    }

    public partial class SceneManager
    {
        public static Scene GetActiveScene() { return new Scene { name = Host.scene }; }
        public static void LoadScene(string sceneName) { Host.nextScene = sceneName; }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var a = new AsyncOperation { scene = sceneName };
            Host.loading.Add(a);
            return a;
        }
    }
}
