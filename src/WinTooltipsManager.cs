/*
 * Lays out bet tooltips by how many are active. Awake records each tooltip's anchored position as
 * a slot table indexed like betTooltips. UpdateTooltips then moves the active tooltips, in array
 * order, onto a fixed set of those slots.
 */
using System.Linq;
using FruitSlots._SRC;
using UnityEngine;

public class WinTooltipsManager : MonoBehaviour
{
    // 0-4 - дефолтный порядок тултипов
    [SerializeField] private TooltipController[] betTooltips;
    [SerializeField] private Vector2[] anchoredPositions;

    private void Awake()
    {
        InitPositions();
    }

    private void InitPositions()
    {
        // Serialized values are overwritten, so the slots always come from the tooltips' positions
        // at Awake.
        anchoredPositions = new Vector2[betTooltips.Length];

        for (int i = 0; i < betTooltips.Length; i++)
            anchoredPositions[i] = betTooltips[i].rectTransform.anchoredPosition;
    }

    public void UpdateTooltips()
    {
        // Keeps betTooltips order, so the first active tooltip takes the lowest slot used.
        var activeTooltips = betTooltips.Where(x => x.gameObject.activeSelf).ToArray();

        // Example: three active tooltips go to slots 1, 2 and 4. With zero or more than five
        // active, nothing moves. Cases from two up read slot 4, so at least five tooltips are
        // needed.
        switch (activeTooltips.Length)
        {
            case 1:
                SetAnchoredPosition(activeTooltips[0], anchoredPositions[2]);
                break;
            case 2:
                SetAnchoredPosition(activeTooltips[0], anchoredPositions[1]);
                SetAnchoredPosition(activeTooltips[1], anchoredPositions[4]);
                break;
            case 3:
                SetAnchoredPosition(activeTooltips[0], anchoredPositions[1]);
                SetAnchoredPosition(activeTooltips[1], anchoredPositions[2]);
                SetAnchoredPosition(activeTooltips[2], anchoredPositions[4]);
                break;
            case 4:
                SetAnchoredPosition(activeTooltips[0], anchoredPositions[0]);
                SetAnchoredPosition(activeTooltips[1], anchoredPositions[1]);
                SetAnchoredPosition(activeTooltips[2], anchoredPositions[3]);
                SetAnchoredPosition(activeTooltips[3], anchoredPositions[4]);
                break;
            case 5:
                SetAnchoredPosition(activeTooltips[0], anchoredPositions[0]);
                SetAnchoredPosition(activeTooltips[1], anchoredPositions[1]);
                SetAnchoredPosition(activeTooltips[2], anchoredPositions[2]);
                SetAnchoredPosition(activeTooltips[3], anchoredPositions[3]);
                SetAnchoredPosition(activeTooltips[4], anchoredPositions[4]);
                break;
        }
    }

    private void SetAnchoredPosition(TooltipController tooltipController, Vector2 position)
    {
        tooltipController.rectTransform.anchoredPosition = position;
    }
}
