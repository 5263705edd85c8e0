/*
 * Fills the balance list from the model's AllBalances field, largest value first. It drops
 * referrer 0, and drops non-positive balances unless they belong to the current ReferrerId.
 */
using System.Linq;
using org.ElvoMex.Core.Settings;
using org.ElvoMex.Tools.Lists;
using ZalmeNo.Internal.Proto.CubeGames;
using UnityEngine;

namespace SolreTec.RocketGameMobile
{
	public class MobileLobbyBalanceList : ItemsListPoolReactive<MobileLobbyBalanceItem, PBalance>
	{
		protected override string Field => "AllBalances";

		protected override void UpdateList() => 
			RefreshList(Model.GetList(Field, new System.Collections.Generic.List<PBalance>())
				.Where(b => b.Referrer != 0 && (b.Value > 0 || (long)b.Referrer == Model.GetLong("ReferrerId")))
				.OrderByDescending(b => b.Value)
				.ToList());
	}
}
