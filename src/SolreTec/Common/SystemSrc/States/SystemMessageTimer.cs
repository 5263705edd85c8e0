using System;
using org.ElvoMex.Core.Settings;
using org.ElvoMex.Core.Translation;
using UnityEngine;

namespace SolreTec.Common.SystemSrc.States
{
	/// <summary>
	/// Counts down a system message: each refresh writes the message with the seconds left, and at
	/// zero it hides the message and calls the end action once.
	/// </summary>
	public class SystemMessageTimer
	{
		private readonly string _messageKey;
		private readonly float _endTime;
		private Action _onEnd;

		public SystemMessageTimer(string messageKey, int timeMs, Action onEnd)
		{
			_messageKey = messageKey;
			_endTime = Time.time + timeMs / 1000f;
			_onEnd = onEnd;
		}

		public void RefreshTimer()
		{
			if (_onEnd == null)
				return;

			var left = _endTime - Time.time;
			GlobalModel.Set("SystemMessage", Text.Get(_messageKey, Mathf.CeilToInt(Math.Max(left, 0))));
			if (left > 0)
				return;

			var end = _onEnd;
			_onEnd = null;
			GlobalModel.Set("SystemMessageShow", false);
			end();
		}
	}
}
