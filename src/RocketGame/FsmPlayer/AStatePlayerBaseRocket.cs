using System;
using org.ElvoMex.Core.FiniteStateMachine;
using org.ElvoMex.Core.Settings;
using org.ElvoMex.Core.Translation;
using RocketGame.Game;
using SolreTec.Common;
using ZalmeNo.Internal.Proto.CubeGames;

namespace RocketGame.FsmPlayer
{
	/// <summary>
	/// A state of one player's machine: the player's fields in the model (P1Bet, P1BalanceReal, …)
	/// and a hook for each phase of the round, called on entry and when the phase changes.
	/// </summary>
	public abstract class AStatePlayerBaseRocket : FSMState
	{
		private PEventGameState? _phase;

		protected AStatePlayerBaseRocket(int playerIndex)
		{
			PlayerIndex = playerIndex;
			AddEnter(() => _phase = null);
			AddLoop(CheckPhase);
		}

		public int PlayerIndex { get; }

		public ulong[] BetArray => RocketCfg.BetArray;

		/// <summary>
		/// The bet's place in BetArray, kept in range; setting it sets the bet too.
		/// </summary>
		public int BetIndex
		{
			get => Model.GetInt(Key("BetIndex"));
			set
			{
				var index = Math.Clamp(value, 0, BetArray.Length - 1);
				Model.Set(Key("BetIndex"), index);
				Model.Set(Key("Bet"), (long)BetArray[index]);
			}
		}

		public long Bet => Model.GetLong(Key("Bet"));

		public long BalanceReal => Model.GetLong(Key("BalanceReal"));

		public PPilotBet PilotBet
		{
			get => Model.Get<PPilotBet>(Key("PilotBet"));
			set => Model.Set(Key("PilotBet"), value);
		}

		public PPilotState State => Model.Get<PPilotState>("State");

		public EPilotPlayerStateType Status
		{
			set => Model.Set(Key("Status"), value);
		}

		/// <summary>
		/// Set when a bet request got no clear answer, so Wait takes up a bet the server holds.
		/// </summary>
		public bool IsNeedCheckBetOnWait
		{
			get => Model.GetBool(Key("NeedCheckBetOnWait"));
			set => Model.Set(Key("NeedCheckBetOnWait"), value);
		}

		/// <summary>
		/// Whether the player's field covers the amount; if not, the player is shown the error.
		/// </summary>
		public bool CheckAvailableBalance(long amount, string field)
		{
			if (Model.GetLong(Key(field)) >= amount)
				return true;
			ShowError(Text.Get("app.rocket_mobile.error.no_money"));
			return false;
		}

		/// <summary>
		/// Lowers the bet to the largest one the balance covers (the smallest one at least).
		/// </summary>
		public void CheckBetDegradation()
		{
			var index = BetIndex;
			while (index > 0 && (long)BetArray[index] > BalanceReal)
				index--;
			BetIndex = index;
		}

		/// <summary>
		/// The player's own name for an event or field: P1HidePlayerBet.
		/// </summary>
		public string Event(string name) => Key(name);

		protected void ShowError(string text)
		{
			Model.Set(Key("Error"), text);
			Parent.Change("Error");
		}

		protected virtual void SetBetState()
		{
		}

		protected virtual void SetPlayState()
		{
		}

		protected virtual void SetLoseState()
		{
		}

		protected virtual string ReturnState() => "Ready";

		private string Key(string name) => CommonUtils.Field(PlayerIndex, name);

		private void CheckPhase()
		{
			var phase = State?.GameState;
			if (phase == null || phase == _phase)
				return;
			_phase = phase;
			RoundPhase.Dispatch(phase.Value, SetBetState, SetPlayState, SetLoseState);
		}
	}
}
