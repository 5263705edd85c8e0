/*
 * Base for system states. Entering sets DeviceAvailable to false. EnableTimer starts a message
 * timer, refreshes it at once and then on each loop, and raises SystemMessageShow.
 */
using System;
using org.ElvoMex.Core;
using org.ElvoMex.Core.FiniteStateMachine;
using org.ElvoMex.Core.Settings;

namespace SolreTec.Common.SystemSrc.States
{
	public class CommonSystemState : FSMState
	{
		private SystemMessageTimer _timer;

		public CommonSystemState()
		{
			AddEnter(DisableDevices);
			AddLoop(RefreshTimer, 0.1f);
		}

		public void DisableDevices()
		{
			Model.Set("DeviceAvailable", false);
		}

		protected void RefreshTimer()
		{
			_timer?.RefreshTimer();
		}
		
		public void EnableTimer(string message, int timeMls, Action end)
		{
			_timer = new SystemMessageTimer(message, timeMls, end);
			RefreshTimer();
			GlobalModel.Set("SystemMessageShow", true);
		}
	}
}
