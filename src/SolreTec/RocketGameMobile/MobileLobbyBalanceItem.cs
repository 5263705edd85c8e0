/*
 * A pooled list row for one balance. SetData fills the referrer and the formatted value, and
 * lights the selection marker when the row's referrer equals the model's ReferrerId. A click then
 * sends that referrer to the OnBalanceItemClick FSM event.
 */
using org.ElvoMex.Core;
using org.ElvoMex.Core.Utils;
using org.ElvoMex.Tools.Lists;
using ZalmeNo.Internal.Proto.CubeGames;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace SolreTec.RocketGameMobile
{
	public class MobileLobbyBalanceItem : MonoBehaviour, IPoolableItem<PBalance>, IPointerClickHandler
	{
		[SerializeField] private TMP_Text _tReferrerId;
		[SerializeField] private TMP_Text _tBalance;

		[SerializeField] private GameObject _selected;

		/// <summary>
		/// Stored by SetData so the click handler can report which referrer this row holds.
		/// </summary>
		private long _referrerId;
		
		public GameObject GameObject => gameObject;
		
		public void SetData(PBalance data, int index)
		{
			_referrerId = (long)data.Referrer;
			_tReferrerId.text = data.Referrer.ToString();
			_tBalance.text = GameUtils.FormatValue(data.Value, data.ValueFormat, data.Currency);
			_selected.SetActive((long)data.Referrer == Settings.Model.GetLong("ReferrerId"));
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			Settings.Fsm.Invoke("OnBalanceItemClick", _referrerId);
		}
	}
}
