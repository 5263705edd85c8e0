/*
 * Bet outcomes; Win is the only value.
 */
namespace SolreTec.Common.GameComponents.Stats
{
	public enum BetStatus
	{
		Win,
	}
}
