using System;
using ZalmeNo.Internal.Proto.CubeGames;

namespace RocketGame
{
	/// <summary>
	/// Calls the hook for the phase a round has entered: betting, flight, or crashed.
	/// </summary>
	public static class RoundPhase
	{
		public static void Dispatch(PEventGameState phase, Action bet, Action play, Action lose)
		{
			if (phase == PEventGameState.Bet)
				bet();
			else if (phase == PEventGameState.Play)
				play();
			else if (phase == PEventGameState.Win)
				lose();
		}
	}
}
