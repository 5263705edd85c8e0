/*
 * Keeps the screen from sleeping while the app runs, and restores the system setting on quit.
 */
using UnityEngine;

namespace SolreTec.RocketGameMobile.MobileSystem
{
	public class MobileScreenAwakeController : MonoBehaviour
	{
		private void Start()
		{
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
		}

		private void OnApplicationQuit()
		{
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
		}
	}
}
