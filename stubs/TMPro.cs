// Stand-in for TextMeshPro (TMPro): text and input field.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public class TMP_Text : Graphic
	{
		public string text = "";
		public float fontSize = 36;
	}

	public class TMP_InputField : Behaviour
	{
		public string text = "";
		public float fontSize = 36;
	}
}
