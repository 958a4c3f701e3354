/*
 * Each time it is enabled, sets this RectTransform's anchors to the screen safe area, divided by
 * screen size, so 88 px of 2436 gives 0.036.
 */
using UnityEngine;

public class SafeArea : MonoBehaviour
{
    void OnEnable()
    {
        RectTransform safeZone = GetComponent<RectTransform>();
        Rect safeArea = Screen.safeArea;

        Vector2 anchorMin = safeArea.position;
        Vector2 anchorMax = safeArea.position + safeArea.size;

        anchorMin.x /= Screen.width;
        anchorMin.y /= Screen.height;
        anchorMax.x /= Screen.width;
        anchorMax.y /= Screen.height;

        safeZone.anchorMin = anchorMin;
        safeZone.anchorMax = anchorMax;
    }
}
