// Stand-in for the game's server: the rocket rounds ("pilot"), their bets and the jackpots.
using System;
using System.Collections.Generic;
using System.Linq;
using ZalmeNo.Internal.Proto.CubeGames;

namespace Server
{
	class Bet
	{
		public Device Device;
		public long Referrer;
		public PPilotBet P;
	}

	class Rounds
	{
		readonly ServerData data;
		readonly Random random;
		readonly double[] jackpots;
		readonly List<Bet> bets = new();
		ulong id = 1, betId = 1;
		PEventGameState phase = PEventGameState.Bet;
		int crash;
		long start, flight, now;

		public Rounds(ServerData data, Random random)
		{
			this.data = data;
			this.random = random;
			jackpots = data.Jackpots.Select(j => (double)j.Start).ToArray();
			crash = Draw();
		}

		int Draw()
		{
			double u = random.NextDouble();
			return (int)Math.Min(100000, Math.Max(100, Math.Floor(97 / (1 - u))));
		}

		static long Ms(double seconds) => Math.Max(1, (long)(seconds * 1000));

		int Value(long ms) => (int)Math.Min(int.MaxValue, Math.Floor(100 * Math.Exp(data.Growth * ms / 1000.0)));

		// Runs the phases up to the time now (ms of the server's clock).
		public void Advance(long time)
		{
			now = time;
			while (true)
			{
				if (phase == PEventGameState.Bet)
				{
					if (now < start + Ms(data.BetSeconds))
						return;
					start += Ms(data.BetSeconds);
					phase = PEventGameState.Play;
				}
				else if (phase == PEventGameState.Play)
				{
					long t = now - start;
					if (Value(t) < crash)
						return;
					flight = crash <= 100 ? 0 : Math.Min(t, (long)Math.Ceiling(Math.Log(crash / 100.0) / data.Growth * 1000));
					start += flight;
					phase = PEventGameState.Win;
					foreach (var b in bets.Where(b => b.P.Status == PPilotBetStatus.Accept))
					{
						b.P.Status = PPilotBetStatus.Lose;
						b.P.Kf = 0;
						b.P.Win = 0;
					}
				}
				else
				{
					if (now < start + Ms(data.WinSeconds))
						return;
					start += Ms(data.WinSeconds);
					phase = PEventGameState.Bet;
					id++;
					bets.Clear();
					crash = Draw();
				}
			}
		}

		public PPilotState State => new PPilotState
		{
			GameState = phase,
			Id = id,
			Value = phase == PEventGameState.Bet ? 100 : phase == PEventGameState.Play ? Value(now - start) : crash,
			Tick = (ulong)(phase == PEventGameState.Bet ? 0 : phase == PEventGameState.Play ? now - start : flight),
		};

		public PEventJackpot Jackpot(int i) => new PEventJackpot
		{
			JackpotId = data.Jackpots[i].Id,
			JackpotName = data.Jackpots[i].Name,
			Accumulate = (ulong)jackpots[i],
			StartValue = data.Jackpots[i].Start,
			Module = PModule.PGamesPilot,
		};

		// Pays out jackpot i and sets it back to its start value.
		public long TakeJackpot(int i)
		{
			long won = (long)jackpots[i];
			jackpots[i] = data.Jackpots[i].Start;
			return won;
		}

		public PPilotResponse Handle(Device d, PPilotGameRequest q, long referrer)
		{
			var r = new PPilotResponse();
			if (q.Bet != null)
				PlaceBet(d, q.Bet, referrer, r);
			else if (q.Cancel != null)
				Settle(d, q.Cancel.Place, q.Cancel.Id, PEventGameState.Bet, r);
			else if (q.Take != null)
				Settle(d, q.Take.Place, q.Take.Id, PEventGameState.Play, r);
			r.State = State;
			r.Bets.Add(bets.Where(b => b.Device == d).Select(b => b.P.Clone()));
			r.Jackpots.Add(data.Jackpots.Select((j, i) => Jackpot(i)));
			return r;
		}

		static void Fail(PPilotResponse r, PPilotStatus status, string message)
		{
			r.Status = status;
			r.Message = message;
		}

		void PlaceBet(Device d, PPilotBetRequest q, long referrer, PPilotResponse r)
		{
			var old = bets.FirstOrDefault(b => b.Device == d && b.P.Place == q.Place);
			d.Balances.TryGetValue(referrer, out long money);
			if (phase != PEventGameState.Bet)
				Fail(r, PPilotStatus.WrongState, "wrong state");
			else if (old != null && old.P.Status != PPilotBetStatus.Cancel)
				Fail(r, PPilotStatus.WrongBetState, "wrong bet state");
			else if (q.Bet == 0 || money < 0 || q.Bet > (ulong)money)
				Fail(r, PPilotStatus.NoMoney, "not enough money");
			else
			{
				bets.Remove(old);
				d.Add(referrer, -(long)q.Bet);
				for (int i = 0; i < jackpots.Length; i++)
					jackpots[i] += q.Bet * data.JackpotPercent / 100;
				var b = new Bet { Device = d, Referrer = referrer, P = new PPilotBet { Id = betId++, Place = q.Place, Bet = q.Bet, Status = PPilotBetStatus.Accept } };
				bets.Add(b);
				r.Bet = b.P.Clone();
			}
		}

		// Cancel (in the Bet phase, refunds) or take (in the Play phase, pays bet x value).
		void Settle(Device d, uint place, ulong betId, PEventGameState allowed, PPilotResponse r)
		{
			var b = bets.FirstOrDefault(b => b.Device == d && b.P.Place == place && b.P.Id == betId);
			if (phase != allowed)
				Fail(r, PPilotStatus.WrongState, "wrong state");
			else if (b == null || b.P.Status != PPilotBetStatus.Accept)
				Fail(r, PPilotStatus.WrongBetState, "wrong bet state");
			else
			{
				if (phase == PEventGameState.Bet)
				{
					b.P.Status = PPilotBetStatus.Cancel;
					d.Add(b.Referrer, (long)b.P.Bet);
				}
				else
				{
					b.P.Kf = State.Value;
					b.P.Win = b.P.Bet * (ulong)b.P.Kf / 100;
					b.P.Status = PPilotBetStatus.Win;
					d.Add(b.Referrer, (long)b.P.Win);
				}
				r.Bet = b.P.Clone();
			}
		}
	}
}
