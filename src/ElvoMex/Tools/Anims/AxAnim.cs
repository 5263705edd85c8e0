using UnityEngine;

namespace org.ElvoMex.Tools.Anims.AnimCore
{
	/// <summary>
	/// Plays its Animator's "Play" trigger.
	/// </summary>
	public class AxAnim : MonoBehaviour
	{
		[SerializeField] private Animator _animator;

		public void Play() => _animator.SetTrigger("Play");
	}
}
