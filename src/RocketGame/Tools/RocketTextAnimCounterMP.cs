using SolreTec;
using TMPro;
using UnityEngine;

namespace RocketGame.Tools
{
	/// <summary>
	/// Counts a money text from one value to another, with a colour flash and a scale pulse.
	/// </summary>
	public class RocketTextAnimCounterMP : MonoBehaviour
	{
		[SerializeField] private TMP_Text _text;
		[SerializeField] private Color _flashColor = new Color(1f, 0.85f, 0.2f, 1f);

		private long _from;
		private long _to;
		private string _currency;
		private float _time;
		private float _duration;
		private float _colorLeft;
		private float _scaleTime = -1;
		private float _up, _hold, _down, _scale;

		public void SetHardText(long value)
		{
			_from = _to = value;
			_duration = 0;
			_text.text = GameUtils.GetFormattedValueString(value, _currency);
		}

		/// <summary>
		/// Counts from the shown value to the new one in the given time, after the delay.
		/// </summary>
		public void SetTextAnim(float time, long value, string currency, float delay)
		{
			_from = _to;
			_to = value;
			_currency = currency;
			_duration = time;
			_time = -delay;
		}

		public void ColorAnim(float time) => _colorLeft = time;

		public void ScaleAnim(float up, float hold, float down, float scale)
		{
			(_up, _hold, _down, _scale) = (up, hold, down, scale);
			_scaleTime = 0;
		}

		private void Update()
		{
			var dt = Time.deltaTime;
			if (_time < _duration)
			{
				_time += dt;
				var t = Mathf.Clamp01(_time / _duration);
				_text.text = GameUtils.GetFormattedValueString(_from + (long)((_to - _from) * (double)t), _currency);
			}

			if (_colorLeft > 0)
			{
				_colorLeft -= dt;
				_text.color = _colorLeft > 0 ? _flashColor : Color.white;
			}

			if (_scaleTime >= 0)
			{
				_scaleTime += dt;
				var scale = _scaleTime < _up ? Mathf.Lerp(1, _scale, _scaleTime / _up)
					: _scaleTime < _up + _hold ? _scale
					: Mathf.Lerp(_scale, 1, (_scaleTime - _up - _hold) / _down);
				transform.localScale = new Vector3(scale, scale, 1);
				if (_scaleTime >= _up + _hold + _down)
					_scaleTime = -1;
			}
		}
	}
}
