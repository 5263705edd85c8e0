using SolreTec;
using TMPro;
using UnityEngine;

public class JackpotController : MonoBehaviour
{
    [SerializeField] private TMP_Text jackpotText;
    [SerializeField] private TMP_Text jackpotName;

    /// <summary>
    /// Activates the object before filling the texts, so one call both shows the jackpot and sets
    /// it.
    /// </summary>
    public void SetValue(string jpName, ulong value)
    {
        SetActive(true);
        jackpotName.text = jpName;
        jackpotText.text = GameUtils.FormatValue(value);
    }

    public void SetActive(bool value)
    {
        gameObject.SetActive(value);
    }
}
