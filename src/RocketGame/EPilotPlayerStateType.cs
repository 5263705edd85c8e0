namespace RocketGame
{
	/// <summary>
	/// What a player's panel shows.
	/// </summary>
	public enum EPilotPlayerStateType
	{
		Empty,
		Ready,
		WaitPlay,
		Play,
		Win,
		WinInfo,
		Jp,
	}
}
