/*
 * Same inset calculation as the LayoutElement variant, except the result becomes the
 * RectTransform's vertical size at Start.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class NotchHeightSetterRect : MonoBehaviour
{
    [SerializeField] private float _heightMultiplier = 1f;
    [SerializeField] private float _additionalHeight;
    private RectTransform _rectTransform;

    void Awake()
    {
        _rectTransform = GetComponent<RectTransform>();
    }

    void Start()
    {
        UpdateNotchHeight();
    }

    void UpdateNotchHeight()
    {
        Rect safeArea = Screen.safeArea;
        float notchHeight = Screen.height - (safeArea.y + safeArea.height);
        
        float targetHeight = notchHeight * _heightMultiplier + _additionalHeight;
        
        // For example, an inset of 100 with multiplier 1 and additional 20 gives 120, applied
        // along the current anchors.
        _rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, targetHeight);
        
        Debug.Log($"Notch height: {notchHeight}px, Final element height: {targetHeight}px");
    }
}
