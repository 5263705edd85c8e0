/*
 * Quits the application from a repeating loop, logging before each Application.Quit call.
 */
using org.ElvoMex.Core;
using SolreTec.Common.SystemSrc.States;
using UnityEngine;

namespace SolreTec.Common.SystemSrc.Tools
{
	public class Relauncher : MonoBehaviourTool
	{
		public Relauncher()
		{
			AddLoop(StartLauncher, 1, 0.5f);
		}
		
		private void StartLauncher()
		{
			Log.Info("Update begin, app is closing...");
			UnityEngine.Application.Quit();
		}
	}
}
