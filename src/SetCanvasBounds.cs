/*
 * Fits a panel's anchors to a screen-space area on each frame that area changes. The area here is
 * the full screen, so the anchors become 0,0 to 1,1.
 */
using UnityEngine;

public class SetCanvasBounds : MonoBehaviour
{
    public RectTransform canvas;

    public RectTransform panel;
    Rect lastSafeArea = new Rect(0f, 0f, 0f, 0f);

    Rect GetSafeArea()
    {
        float left = 0f;
        float bottom = 0f;

        float right = Screen.width;
        float top = Screen.height;

        return new Rect(left, bottom, right, top);
    }

    void ApplySafeArea(Rect area)
    {
        var anchorMin = area.position;
        var anchorMax = area.position + area.size;
        anchorMin.x /= Screen.width;
        anchorMin.y /= Screen.height;
        anchorMax.x /= Screen.width;
        anchorMax.y /= Screen.height;

        panel.anchorMin = anchorMin;
        panel.anchorMax = anchorMax;

        lastSafeArea = area;
    }

    void Update()
    {
        var safeArea = GetSafeArea();
        // The zero rect set at start makes the first Update apply the area, and later frames only
        // apply it again if the screen size changes.
        if(safeArea != lastSafeArea)
            ApplySafeArea(safeArea);
    }
}
