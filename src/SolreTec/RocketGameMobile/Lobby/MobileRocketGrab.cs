/*
 * Shows the grab amount on a button: the pilot bet scaled by the MainKfView coefficient, where 100
 * means 1x. It refreshes whenever that value changes while the component is enabled, and shows
 * nothing new until a bet exists.
 */
using System;
using RocketGame.PilotCommon.UI;
using org.ElvoMex.Core;
using org.ElvoMex.Core.Settings;
using org.ElvoMex.Core.Translation;
using org.ElvoMex.Tools;
using org.ElvoMex.Tools.Internal;
using SolreTec.Common;
using ZalmeNo.Internal.Proto.CubeGames;
using UnityEngine;

namespace SolreTec.RocketGameMobile.Lobby
{
	public class MobileRocketGrab : MonoBehaviourTool
	{
		[SerializeField]
		private TextAutoSizer _text;

		private PPilotBet PilotBet => Model.Get<PPilotBet>(CommonUtils.Field(1, "PilotBet"), null);

		public MobileRocketGrab()
		{
			AddEnable(OnEnableThis);
			AddDisable(OnDisableThis);
		}

		private void OnEnableThis()
		{
			Model.EventManager.Bind(Constants.OnChanged("MainKfView"), RefreshThis);
			RefreshThis();
		}

		private void OnDisableThis()
		{
			Model.EventManager.UnBind(Constants.OnChanged("MainKfView"), RefreshThis);
		}

		private void RefreshThis()
		{
			if (PilotBet == null)
				return;

			// Coefficients below 100 are raised to 100, so the amount never drops under the bet.
			// For example, bet 500 with kf 250 gives 500 * 250 / 100 = 1250.
			var kf = Math.Max(100L, Model.GetLong("MainKfView", 100L));
			var grab = GameUtils.FormatValue((long)PilotBet.Bet * kf / 100L);
			// The amount is laid out monospace, with a size of 66% of the text's preferred size.
			_text.SetText(Text.Get("app.rocket_mobile.btn.grab",
				GameUtils.FormatMonospace(grab, (int)(_text.PreferredSize * 0.66f))));
		}
	}
}
