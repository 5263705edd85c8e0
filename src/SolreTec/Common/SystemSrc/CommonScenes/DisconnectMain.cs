/*
 * Runs the disconnect screen. On start it asks the client to reconnect and starts a message timer
 * that ends in Request. Request sends a reconnect request and either leaves the scene or calls
 * RetryRequest, whose new timer calls Request again; this loop continues until a reply allows
 * leaving. A separate CPath, advanced from UpdateThis, sends pings after a wait of 20 and then
 * every 40. _duplicateCount and the global Maintenance and BlockDevice flags decide which text
 * SetDisconnectMessage publishes on each of its loop ticks.
 */
#nullable enable
using System;
using cubes.client;
using org.ElvoMex.Core;
using org.ElvoMex.Core.Internal;
using org.ElvoMex.Core.Path;
using org.ElvoMex.Core.Settings;
using org.ElvoMex.Core.Translation;
using org.ElvoMex.Tools;
using org.ElvoMex.Tools.Internal;
using SolreTec.Common.Internal.Client;
using SolreTec.Common.SystemSrc.States;
using ZalmeNo.Internal.Proto.CubeGames;
using UniRx;
using UnityEngine;

namespace SolreTec.Common.SystemSrc.CommonScenes
{
	public class DisconnectMain : MonoBehaviourTool
	{
		private SystemMessageTimer? _timer;
		private int _duplicateCount;
		private CPath? _pathUpdatePing;
		private int _anyErrorCount = 0;

		public DisconnectMain()
		{
			AddStart(StartThis);
			AddUpdate(UpdateThis);
			AddDestroy(OnDestroyThis);
			AddLoop(RefreshThis, 0.1f);
			AddLoop(SetDisconnectMessage, 1);
		}

		private void StartThis()
		{
			GameClient.Instance.Reconnect();
			_anyErrorCount = 0;
			_duplicateCount = 0;
			GlobalModel.EventManager.Invoke("OnStatsEvent", 0, StatsEventType.disconnect);
			_timer = new SystemMessageTimer("app.common.disconnect", 5000, Request);
			_pathUpdatePing = CPath.Create().Wait(20).Action(UpdatePings);
			// The message is set here so it is in place without waiting for the AddLoop schedule.
			SetDisconnectMessage();
			Model.Set("DeviceAvailable", false);
		}

		protected void UpdateThis()
		{
			_pathUpdatePing?.DoUpdate(Time.deltaTime);
		}

		private void OnDestroyThis()
		{
			GlobalModel.Set("DisconnectMessage", "");
		}

		private void RefreshThis()
		{
			_timer?.RefreshTimer();
		}

		private void Request()
		{
			// Cleared first so RefreshThis stops refreshing the timer that just fired;
			// RetryRequest installs a new one.
			_timer = null;
			GlobalModel.Set("SystemMessage", Text.Get("app.common.connecting"));
			if (!GameClient.Instance.Connected)
			{
				RetryRequest();
				return;
			}

			GameClient.Instance.RequestReconnect().Subscribe(res =>
			{
				Debug.LogError("Res");
				_duplicateCount = 0;
				if (!GameClient.Instance.Connected)
				{
					RetryRequest();
					return;
				}

				// A reply during maintenance or with the device blocked keeps the retry loop going
				// instead of leaving; SetDisconnectMessage shows those states' texts.
				if (GlobalModel.GetBool("Maintenance"))
				{
					RetryRequest();
					return;
				}

				if (GlobalModel.GetBool("BlockDevice"))
				{
					RetryRequest();
					return;
				}

				GlobalModel.EventManager.Invoke("OnStatsEvent", 0, StatsEventType.reconnect);
				// A non-empty pin sends the screen to LauncherPin instead of the return scene, and
				// DeviceAvailable stays false.
				if (res.Device?.Pin is not null && !string.IsNullOrEmpty(res.Device.Pin.Pin))
				{
					SceneLogger.ChangeScene("LauncherPin");
					return;
				}
				Model.Set("DeviceAvailable", true);
				SceneLogger.ChangeScene(CommonUtils.GetReturnSceneAndClear(CommonUtils.SceneSelectGameLoad));
			}, err =>
			{
				Debug.LogError(err);
				// A null response switches to LauncherPin, but the retry below is still scheduled.
				if (err is TcpException { ErrorType: ETcpExceptionType.ResponseIsNull })
				{
					Log.Error("Response is NULL");
					SceneLogger.ChangeScene("LauncherPin");
				}

				if (err is ConnectionException connectionError)
				{
					// Example: two DuplicateConnection failures in a row take the count from 0 to
					// 1 to 2, enough for the duplicate message. Any other connection error or any
					// reply resets it to 0.
					_duplicateCount = connectionError.ResultConnection == PResult.DuplicateConnection ? _duplicateCount + 1 : 0;
				}

				RetryRequest();
			});
		}

		private void SetDisconnectMessage()
		{
			if (GlobalModel.GetBool("BlockDevice"))
				GlobalModel.Set("DisconnectMessage", GlobalModel.GetString("BlockDeviceMessage"));
			else if (GlobalModel.GetBool("Maintenance"))
				GlobalModel.Set("DisconnectMessage", GlobalModel.GetString("MaintenanceMessage"));
			else
				GlobalModel.Set("DisconnectMessage", _duplicateCount >= 2 ? Text.Get("app.error.duplicate") : GlobalModel.GetString("UpdaterMessage"));
		}

		private void RetryRequest()
		{
			// Waits 1, reconnects, then starts a 5000 timer with the retry text whose end calls
			// Request again.
			Path = CPath.Create().Wait(1).Action(() =>
			{
				GameClient.Instance.Reconnect();
				_timer = new SystemMessageTimer("app.common.disconnect_retry", 5000, Request);
			});
		}
		
		private void UpdatePings()
		{
			if (_pathUpdatePing == null)
				return;
			
			GameClient.Instance.UpdatePings(false, true);
			_pathUpdatePing.Wait(40f).Action(UpdatePings);
		}
	}
}
