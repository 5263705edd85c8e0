/*
 * Forwards every UI pointer click on its object as a global OnClickEvent through
 * Model.EventManager.
 */
using org.ElvoMex.Core.Settings;
using UnityEngine.EventSystems;

namespace SolreTec.Common.SystemSrc.CommonScenes.ScreenSettings
{
	public class ClickEventInvoker : UnityEngine.MonoBehaviour, IPointerClickHandler
	{
		public void OnPointerClick(PointerEventData eventData)
		{
			Model.EventManager.Invoke("OnClickEvent");
		}
	}
}
