/*
 * Opens a fixed update page in the browser when the Button on this object is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SolreTec.RocketGameMobile._SRC.MobileSystem
{
    [RequireComponent(typeof(Button))]
    public class MobileUpdateButton : MonoBehaviour
    {
        private Button _btn;

        private void Awake()
        {
            // RequireComponent ensures GetComponent finds a Button here.
            _btn = GetComponent<Button>();
        }

        private void Start()
        {
            _btn.onClick.AddListener(OnClick);
        }

        private void OnDestroy()
        {
            // Unregisters the same handler that Start added.
            _btn.onClick.RemoveListener(OnClick);
        }

        private void OnClick()
        {
            Application.OpenURL("https://update.example/");
        }
    }
}
