/*
 * A button that toggles a background-sound mute flag. At Start it loads the saved flag into the
 * global model and hooks the click. Each click inverts the model value and saves it under the same
 * key.
 */
using org.ElvoMex.Core.Settings;
using org.ElvoMex.Tools.Internal;
using UnityEngine;
using UnityEngine.UI;

namespace SolreTec.RocketGameMobile
{
    [RequireComponent(typeof(Button))]
    public class MobileVolumeButton : MonoBehaviour
    {
        private string _isMuteKey = "MuteBgSound";
        Button _button;


        private void Start()
        {
            _button = GetComponent<Button>();
            _button.onClick.AddListener(OnVolumeButtonClicked);
            GlobalModel.Set(_isMuteKey, DataSaver.Load<bool>(_isMuteKey));
        }
        
        void OnVolumeButtonClicked()
        {
            var value = !GlobalModel.GetBool(_isMuteKey);
            GlobalModel.Set(_isMuteKey, value);
            DataSaver.Save(value, _isMuteKey);
        }

        /// <summary>
        /// Unhooks the listener added in Start.
        /// </summary>
        void OnDestroy()
        {
            _button.onClick.RemoveListener(OnVolumeButtonClicked);
        }
    }
}
