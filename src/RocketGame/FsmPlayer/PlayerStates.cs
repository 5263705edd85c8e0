using System;
using org.ElvoMex.Core;
using org.ElvoMex.Core.Settings;
using org.ElvoMex.Core.Translation;
using org.ElvoMex.Tools.Internal;
using SolreTec.RocketGame.InternalRocket;
using UniRx;
using ZalmeNo.Internal.Proto.CubeGames;

namespace RocketGame.FsmPlayer
{
	/// <summary>
	/// Sets the bet up and joins the round: Ready while it takes bets, Wait while it flies or crashed.
	/// </summary>
	public class SPInit : AStatePlayerBaseRocket
	{
		public override string StateName => "Init";

		public SPInit(int playerIndex) : base(playerIndex)
		{
			AddEnter(() =>
			{
				Status = EPilotPlayerStateType.Empty;
				BetIndex = BetIndex;
			});
		}

		protected override void SetBetState() => Parent.Change("Ready");
		protected override void SetPlayState() => Parent.Change("Wait");
		protected override void SetLoseState() => Parent.Change("Wait");
	}

	/// <summary>
	/// A request for this player whose answer only counts while the state is still current.
	/// </summary>
	public abstract class ARequestStateRocket : AStatePlayerBaseRocket
	{
		protected ARequestStateRocket(int playerIndex) : base(playerIndex)
		{
		}

		protected void Send(PPilotGameRequest request, Action<PPilotBet> answer, Action<Exception> error)
		{
			RocketGameClient.Instance.Request(request, null, true).ObserveOnMainThread().Subscribe(res =>
			{
				if (Parent.Current == this)
					answer(res.Pilot.Bet);
			}, err =>
			{
				Log.Error($"Player {PlayerIndex}: {err.Message}");
				if (Parent.Current == this)
					error(err);
			});
		}

		protected static PPilotStatus? StatusOf(Exception err) => (err as GameTcpException<PPilotStatus>)?.Status;
	}

	/// <summary>
	/// Places the bet. Without a clear answer the bet may stand at the server, so Wait looks for it.
	/// </summary>
	public class SBetWait : ARequestStateRocket
	{
		public override string StateName => "BetWait";

		public SBetWait(int playerIndex) : base(playerIndex)
		{
			AddEnter(Enter);
		}

		private void Enter()
		{
			Send(new PPilotGameRequest { Bet = new PPilotBetRequest { Place = (uint)PlayerIndex, Bet = (ulong)Bet } }, bet =>
			{
				PilotBet = bet;
				Parent.Change("Bet");
			}, err =>
			{
				var status = StatusOf(err);
				if (status == PPilotStatus.NoMoney)
				{
					ShowError(Text.Get("app.rocket_mobile.error.no_money"));
					return;
				}

				IsNeedCheckBetOnWait = status != PPilotStatus.WrongState;
				Parent.Change("Wait");
			});
		}
	}

	/// <summary>
	/// Cancels the bet before the flight; a flight that has started keeps it in play.
	/// </summary>
	public class SCancelBet : ARequestStateRocket
	{
		public override string StateName => "BetCancel";

		public SCancelBet(int playerIndex) : base(playerIndex)
		{
			AddEnter(Enter);
		}

		private void Enter()
		{
			Send(new PPilotGameRequest { Cancel = new PPilotCancel { Place = (uint)PlayerIndex, Id = PilotBet.Id } }, bet =>
			{
				PilotBet = null;
				Parent.Change("Ready");
			}, err => Parent.Change(StatusOf(err) == PPilotStatus.WrongState ? "Play" : ReturnState()));
		}
	}

	/// <summary>
	/// The bet was taken: the panel shows the win until the next round takes bets.
	/// </summary>
	public class STakeWin : AStatePlayerBaseRocket
	{
		public override string StateName => "Take";

		public STakeWin(int playerIndex) : base(playerIndex)
		{
			AddEnter(() => Status = EPilotPlayerStateType.Win);
		}

		protected override void SetBetState() => Parent.Change("Ready");
	}

	/// <summary>
	/// The flight crashed with the bet in it.
	/// </summary>
	public class SLose : AStatePlayerBaseRocket
	{
		public override string StateName => "Lose";

		public SLose(int playerIndex) : base(playerIndex)
		{
			AddEnter(() => Status = EPilotPlayerStateType.Empty);
		}

		protected override void SetBetState() => Parent.Change("Ready");
	}

	/// <summary>
	/// Shows the player's error for two seconds, then goes back to Ready.
	/// </summary>
	public class SError : AStatePlayerBaseRocket
	{
		public override string StateName => "Error";

		public SError(int playerIndex) : base(playerIndex)
		{
			AddEnter(() => Model.Set(Event("ErrorVisible"), true));
			AddExit(() => Model.Set(Event("ErrorVisible"), false));
			AddOne(() => Parent.Change(ReturnState()), 2f);
		}
	}
}
