/*
 * Toggles between a PIN object and a hiding object each time the play button is clicked, starting
 * with the PIN shown.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SolreTec.RocketGameMobile.Lobby
{
    public class MobilePinCodeHideBtn : MonoBehaviour
    {
        [SerializeField]
        private Button _playBtn;
        
        [SerializeField]
        private GameObject _pinGo;
        
        [SerializeField]
        private GameObject _hideGo;
        
        private bool _showPin;

        /// <summary>
        /// Setting it activates exactly one of the two objects: the PIN object for true, the hiding
        /// one for false.
        /// </summary>
        public bool ShowPin
        {
            get => _showPin;
            set
            {
                _pinGo.SetActive(value);
                _hideGo.SetActive(!value);
                _showPin = value;
            }
        }
        
        private void Start()
        {
            _playBtn.onClick.AddListener(OnClickBtn);
            ShowPin = true;
        }

        /// <summary>
        /// Removes the listener added in Start, so the button stops calling into this destroyed
        /// component.
        /// </summary>
        private void OnDestroy()
        {
            _playBtn.onClick.RemoveListener(OnClickBtn);
        }

        private void OnClickBtn()
        {
            ShowPin = !ShowPin;
        }
    }
}
