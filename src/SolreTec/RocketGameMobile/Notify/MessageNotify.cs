/*
 * Shows an animated notification when OnMessageNotify fires, with an int choosing the background
 * sprite and a string for the text.
 */
using System;
using org.ElvoMex.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SolreTec.RocketGameMobile.Notify
{
	public class MessageNotify : Binder
	{
		[SerializeField] private Animator _anim;
		[SerializeField] private Image _back;
		[SerializeField] private TMP_Text _textField;
		[SerializeField] private Sprite[] _sprites;
		
		protected override void BindOnStart()
		{
			base.BindOnStart();
			AutoBind<int, string>("OnMessageNotify", Notify);
		}

		public void Notify(int back, string text)
		{
			_textField.text = text;
			// Out-of-range indices clamp to the array ends. With three sprites, 5 picks index 2
			// and -1 picks 0.
			_back.sprite = _sprites[Math.Clamp(back, 0, _sprites.Length - 1)];
			_anim.SetTrigger("Show");
		}
	}
}
