/*
 * A test component that destroys its own GameObject when it awakes. Its two handlers clear either
 * one saved device-id entry or every PlayerPrefs key.
 */
using System.Collections.Generic;
using org.ElvoMex.Core;
using org.ElvoMex.Core.Settings;
using org.ElvoMex.Tools.Internal;
using SolreTec.RocketGameMobile.Lobby;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SolreTec.RocketGameMobile.Tests
{
    public class TestSetReferrer : MonoBehaviour
    {
        [SerializeField] private long _setDebugReferId = 1234567890123456L;
        [SerializeField] private TMP_InputField _inputRefer;
        [SerializeField] private TMP_Text _inputMsg;
        [SerializeField] private GameObject _testCanvas;
        [SerializeField] private Button _removeToken;
        [SerializeField] private Button _removePrefs;

        private void Awake()
        {
            Destroy(gameObject);
        }

        private void OnClickRemoveKey()
        {
            // The entry path joins Cfg.PathInfoFolderUnique with the settings.device_id key.
            DataSaver.Remove(DataSaver.CombineEndPoint(Cfg.PathInfoFolderUnique, "settings.device_id"));
        }

        private void OnClickRemoveAllPrefs()
        {
            PlayerPrefs.DeleteAll();
            // Save writes the emptied prefs to disk now instead of at quit.
            PlayerPrefs.Save();
        }
    }
}
