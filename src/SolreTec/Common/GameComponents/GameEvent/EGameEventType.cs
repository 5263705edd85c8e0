/*
 * Kinds of game event; PlayerPopupController treats Jackpot differently from the rest.
 */
namespace SolreTec.Common.GameComponents.GameEvent
{
	public enum EGameEventType
	{
		CashIn,
		CashOut,
		Jackpot,
		FinalBonus,
	}
}
