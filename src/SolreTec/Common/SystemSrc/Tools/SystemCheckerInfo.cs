/*
 * At Start, fills three labels from translated templates given the processor type, operating
 * system and system memory size, which Unity reports in megabytes.
 */
using org.ElvoMex.Core.Translation;
using TMPro;
using UnityEngine;

namespace SolreTec.Common.SystemSrc.Tools
{
	public class SystemCheckerInfo : MonoBehaviour
	{
		[SerializeField] private TMP_Text _tProcessor;
		[SerializeField] private TMP_Text _tRam;
		[SerializeField] private TMP_Text _tSystem;

		private void Start()
		{
			_tProcessor.text = Text.Get("app.system_info.processor", SystemInfo.processorType);
			_tSystem.text = Text.Get("app.system_info.operating_system", SystemInfo.operatingSystem);
			_tRam.text = Text.Get("app.system_info.ram", SystemInfo.systemMemorySize);
		}
	}
}
