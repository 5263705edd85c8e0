/*
 * Displays one jackpot's name and its formatted accumulated amount, and can be filled from jackpot
 * event data by a pool; setting a value always activates the object.
 */
using org.ElvoMex.Tools.Lists;
using SolreTec;
using TMPro;
using UnityEngine;
using ZalmeNo.Internal.Proto.CubeGames;

public class JackpotController : MonoBehaviour, IPoolableItem<PEventJackpot>
{
    [SerializeField] private TMP_Text jackpotText;
    [SerializeField] private TMP_Text jackpotName;

    public void SetValue(string jpName, ulong value)
    {
        SetActive(true);
        jackpotName.text = jpName;
        jackpotText.text = GameUtils.FormatValue(value);
    }

    public GameObject GameObject => gameObject;

    /// <summary>
    /// The index argument is ignored, and only the name and accumulated amount are used.
    /// </summary>
    public void SetData(PEventJackpot data, int index) => SetValue(data.JackpotName, data.Accumulate);

    public void SetActive(bool value)
    {
        gameObject.SetActive(value);
    }
}
