/*
 * A play button for one game scene. A click sends its scene name to the lobby FSM's
 * OnClickPlayGame, which changes scene, and the button's interactable state follows the model's
 * GamePlayBtnEnable flag set by the Ready state.
 */
using org.ElvoMex.Core;
using org.ElvoMex.Core.Settings;
using org.ElvoMex.Core.Utils;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace SolreTec.RocketGameMobile.Lobby
{
	public class MobileLobbyGameItem : Binder
	{
		[SerializeField]
		private Button _playBtn;

		[SerializeField]
		private string _sceneName;

		public MobileLobbyGameItem()
		{
			AddStart(StartThis);
			AddDestroy(OnDestroyThis);

			// One early read so the button starts with the current flag value rather than waiting
			// for a change event.
			AddOne(OnGamePlayBtnEnableChanged, 0.1f);
		}

		private void StartThis()
		{
			AutoBind("OnGamePlayBtnEnableChanged", OnGamePlayBtnEnableChanged);
			_playBtn.onClick.AddListener(OnClickGame);
		}

		private void OnDestroyThis()
		{
			_playBtn.onClick.RemoveListener(OnClickGame);
		}

		private void OnClickGame()
		{
			Settings.Fsm.Invoke("OnClickPlayGame", _sceneName);
		}

		private void OnGamePlayBtnEnableChanged()
		{
			_playBtn.interactable = Model.GetBool("GamePlayBtnEnable", false);
		}
	}
}
