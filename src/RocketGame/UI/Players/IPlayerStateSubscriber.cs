using UnityEngine;

namespace RocketGame.UI.Players
{
	/// <summary>
	/// A part of the player's panel that follows the panel's state.
	/// </summary>
	public interface IPlayerStateSubscriber
	{
		void SetState(EPilotPlayerStateType state);
	}

	/// <summary>
	/// Shows the object of the panel's state and hides the others, in the order of EPilotPlayerStateType.
	/// </summary>
	public class PlayerStateSwitcher : MonoBehaviour, IPlayerStateSubscriber
	{
		[SerializeField] private GameObject[] _states;

		public void SetState(EPilotPlayerStateType state)
		{
			for (int i = 0; i < _states.Length; i++)
				_states[i].SetActive(i == (int)state);
		}
	}
}
