using System;

namespace RocketGame.Game
{
	public static class RocketCfg
	{
		/// <summary>
		/// The bets a player steps through, in hundredths.
		/// </summary>
		public static readonly ulong[] BetArray = { 100, 200, 500, 1000, 2000, 5000 };

		/// <summary>
		/// Seconds the win counter runs: one, and half a second more for each digit beyond three.
		/// </summary>
		public static float GetTimeCounterFromValue(ulong win) => 1f + 0.5f * Math.Max(0, win.ToString().Length - 3);
	}
}
