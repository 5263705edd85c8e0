/*
 * Shows a title and a formatted amount in the popup and raises OnSoundManagerPlay with the key.
 * Update hides the popup once its time runs out.
 */
using org.ElvoMex.Core.Settings;
using SolreTec.Common.Tools.Indexing;
using TMPro;
using UnityEngine;

namespace SolreTec.Common.GameComponents.GameEvent.Popup
{
	/// <summary>
	/// Shows a player's popup for a few seconds; a jackpot's popup also holds the player's jackpot
	/// overlay (P1JackpotShow) while it shows.
	/// </summary>
	public class PlayerPopupController : MonoBehaviour, IIndexed
	{
		[SerializeField] private GameObject _popup;
		[SerializeField] private TMP_Text _title;
		[SerializeField] private TMP_Text _amount;
		[SerializeField] private float _showSeconds = 3f;

		/// <summary>
		/// -1 means nothing is waiting to hide.
		/// </summary>
		private float _hideAt = -1;
		private bool _jackpot;

		public int Index { get; set; } = 1;

		public void Show(EGameEventType type, string title, long amount, string key)
		{
			_title.text = title;
			_amount.text = GameUtils.FormatValue(amount);
			_popup.SetActive(true);
			// Each Show resets the deadline, so a second popup within 3 s stays for its own full
			// time.
			_hideAt = Time.time + _showSeconds;
			Model.EventManager.Invoke("OnSoundManagerPlay", key);
			SetJackpot(type == EGameEventType.Jackpot);
		}

		private void Update()
		{
			if (_hideAt < 0 || Time.time < _hideAt)
				return;
			_hideAt = -1;
			_popup.SetActive(false);
			SetJackpot(false);
		}

		private void SetJackpot(bool show)
		{
			// The model field is written only when the flag changes, so repeated jackpot popups do
			// not set it again.
			if (_jackpot != show)
				Model.Set(CommonUtils.Field(Index, "JackpotShow"), _jackpot = show);
		}
	}
}
