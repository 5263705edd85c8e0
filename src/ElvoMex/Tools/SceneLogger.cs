/*
 * Logs the active scene's name and the target, then loads the target scene.
 */
using org.ElvoMex.Core;
using UnityEngine.SceneManagement;

namespace org.ElvoMex.Tools
{
	public static class SceneLogger
	{
		public static void ChangeScene(string scene)
		{
			Log.Info($"Change scene {SceneManager.GetActiveScene().name} -> {scene}");
			SceneManager.LoadScene(scene);
		}
	}
}
