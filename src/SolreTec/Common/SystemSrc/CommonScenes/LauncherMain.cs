/*
 * Runs the launcher pin screen. OnGetPinData runs once shortly after start and then reschedules
 * itself through RetryRequest, showing the pin while the server returns one and moving to game
 * selection when it does not. _connectionSuccessLast is checked each second by CheckTimeout, which
 * shows a connection-lost error after 30 seconds without success. _lastTimeSuccessConnection lets
 * UpdatePings skip pings while pin replies are recent. The ping path starts after a wait of 15 and
 * repeats every 20.
 */
using System;
using org.ElvoMex.Core;
using org.ElvoMex.Core.Path;
using org.ElvoMex.Core.Settings;
using org.ElvoMex.Core.Translation;
using org.ElvoMex.Tools;
using SolreTec.Common.Internal.Client;
using SolreTec.Common.SystemSrc.Tools;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace SolreTec.Common.SystemSrc.CommonScenes
{
	public class LauncherMain : MonoBehaviourTool
	{
		[SerializeField] private TMP_Text _tError;
		[SerializeField] private GameObject _systemMessage;
		[SerializeField] private GameObject _pinBorder;

		private DateTime _connectionSuccessLast;
		private CPath? _pathUpdatePing;

		public LauncherMain()
		{
			AddAwake(AwakeThis);
			AddStart(StartThis);
			AddUpdate(UpdateThis);
			AddOne(OnGetPinData, 0.1f);
			AddLoop(CheckTimeout, 1);
		}

		private void AwakeThis()
		{
			ShowPin(false);
			SetMessage(Text.Get("app.common.loading"), false);
			_connectionSuccessLast = DateTime.Now;
			_pathUpdatePing = CPath.Create().Wait(15).Action(UpdatePings);
		}

		private void StartThis()
		{
			ShowPin(false);
		}

		protected void UpdateThis()
		{
			_pathUpdatePing?.DoUpdate(Time.deltaTime);
		}

		private void OnGetPinData()
		{
			if (!GameClient.Instance.Connected)
			{
				RetryRequest(1);
				return;
			}

			// Results are observed on the main thread because the handlers change Unity objects.
			GameClient.Instance.RequestPin().ObserveOnMainThread().Subscribe(res =>
			{
				_lastTimeSuccessConnection = DateTime.Now;
				SetSuccessConnectionTime();
				try
				{
					if (res.Device?.Pin is not null && !string.IsNullOrEmpty(res.Device.Pin.Pin))
					{
						ShowPin(true);
						Model.Set("PinCode", res.Device.Pin.Pin);
						// Keeps polling every 3, so the scene changes once a reply comes back
						// without a pin.
						RetryRequest(3);
					}
					else
					{
						ShowPin(false);
						SetMessage(Text.Get("app.common.loading"), false);
						SceneLogger.ChangeScene(CommonUtils.SceneSelectGameLoad);
					}
				}
				catch (Exception e)
				{
					Log.Error(e);
					RetryRequest(3);
				}
			}, delegate(Exception err)
			{
				Log.Error($"{err} {err.GetType()}");
				// Timeouts and host-resolution failures leave the pin and the timeout clock
				// unchanged, so 30 seconds of them end in CheckTimeout's error. Other failures
				// reset the clock and hide the pin.
				if (err is TimeoutException or WWWErrorException)
				{
					Log.Warn("Timeout or Cannot resolve destination host");
				}
				else
				{
					SetSuccessConnectionTime();
					ShowPin(false);
				}

				SetMessage(Text.Get("app.error.connection_lost"), true);
				RetryRequest(3);
			});
		}

		private void CheckTimeout()
		{
			if (DateTime.Now.Subtract(_connectionSuccessLast).TotalSeconds > 30)
			{
				SetMessage(Text.Get("app.error.connection_lost"), true);
				ShowPin(false);
			}
		}

		private void SetSuccessConnectionTime()
		{
			_connectionSuccessLast = DateTime.Now;
			CheckTimeout();
		}

		private void ShowPin(bool show)
		{
			_pinBorder.SetActive(show);
			_tError.gameObject.SetActive(!show);
		}

		private void RetryRequest(float timeWait = 3.0f)
		{
			Path = CPath.Create().Wait(timeWait).Action(OnGetPinData);
		}

		private void SetMessage(string text, bool isError)
		{
			_tError.text = text;
			_systemMessage.SetActive(isError);
		}

		private void UpdatePings()
		{
			if (_pathUpdatePing == null)
				return;

			// Example: with pin replies arriving every 3 seconds, the elapsed time stays under 10
			// and no ping is sent.
			if (DateTime.Now.Subtract(_lastTimeSuccessConnection).TotalSeconds > 10)
				GameClient.Instance.UpdatePings(false, true);

			_pathUpdatePing.Wait(20f).Action(UpdatePings);
		}

		private DateTime _lastTimeSuccessConnection;
	}
}
