// Stand-in for UnityEngine.SceneManagement and AsyncOperation: scenes are the host's builders, swapped in at the end of a frame.
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		internal string scene;
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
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
		public static Scene GetActiveScene() => new Scene { name = Engine.scene };
		public static void LoadScene(string sceneName) => Engine.loading = new AsyncOperation { scene = sceneName, progress = 0.9f };
		public static AsyncOperation LoadSceneAsync(string sceneName) => Engine.loading = new AsyncOperation { scene = sceneName };
	}
}
