/*
 * Sizes a UI element to fill the top screen inset outside the safe area. At Start it takes the gap
 * above Screen.safeArea, scales and offsets it, and writes the result to the LayoutElement's
 * minimum height.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(LayoutElement))]
public class NotchHeightSetterLayoutElement : MonoBehaviour
{
    [SerializeField] private float _heightMultiplier = 1f;
    [SerializeField] private float _additionalHeight;
    private LayoutElement _layoutElement;

    void Awake()
    {
        _layoutElement = GetComponent<LayoutElement>();
    }

    void Start()
    {
        UpdateNotchHeight();
    }

    void UpdateNotchHeight()
    {
        Rect safeArea = Screen.safeArea;
        // The safe area's top edge is y + height, so the rest up to Screen.height is the top
        // inset. For example, height 2400 with safe y 0 and safe height 2300 gives 100 px.
        float notchHeight = Screen.height - (safeArea.y + safeArea.height);
        
        float targetHeight = notchHeight * _heightMultiplier + _additionalHeight;
        
        _layoutElement.minHeight = targetHeight;
        
        Debug.Log($"Save Area: {Screen.safeArea} Notch height: {notchHeight}px, Final element height: {targetHeight}px");
    }
}
