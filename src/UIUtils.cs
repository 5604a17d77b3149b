/*
 * Static helpers for UI rect transforms: filling a bar by moving its right edge, and converting a
 * rect to screen pixels.
 */
using UnityEngine;

public static class UIUtils
{
    public static void SetBulletFill(RectTransform _Fill, float _Value, float _EmptyOffset, float _FullOffset)
    {
        Vector2 offsetMax = _Fill.offsetMax;
        // A _Value of 0 gives _EmptyOffset and 1 gives _FullOffset; for example, 0.5 between -100
        // and 0 gives -50, and Mathf.Lerp clamps values outside 0 to 1.
        offsetMax.x = Mathf.Lerp(_EmptyOffset, _FullOffset, _Value);
        _Fill.offsetMax = offsetMax;
    }

    // Screen pixels, origin bottom left, for a rect under a screen-space overlay canvas.
    public static Rect RectTransformToScreenSpace(RectTransform _Transform)
    {
        Rect rect = _Transform.rect;
        Vector3 position = _Transform.position;
        Vector3 scale = _Transform.lossyScale;
        return new Rect(position.x + rect.x * scale.x, position.y + rect.y * scale.y, rect.width * scale.x, rect.height * scale.y);
    }
}
