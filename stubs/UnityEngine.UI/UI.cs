// Stand-in for Unity's engine (UnityEngine.UI): the UI components the views set; nothing is drawn.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform { get { return transform as RectTransform ?? gameObject.AddComponent<RectTransform>(); } }
    }

    public class Text : Graphic
    {
        public string text = "";
        public Font font;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public struct ColorBlock
    {
        public Color disabledColor;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
        public ColorBlock colors = new ColorBlock { disabledColor = new Color(200 / 255f, 200 / 255f, 200 / 255f, 128 / 255f) };
    }

    /// <summary>Pressed by EventSystem.Press, as a tap on it would.</summary>
    public class Button : Selectable
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class GraphicRaycaster : MonoBehaviour { }

    /// <summary>Stacks the active children from the top of this rect down, each under the last, as Unity's layout rebuild does each frame.</summary>
    public class VerticalLayoutGroup : MonoBehaviour
    {
        void LateUpdate()
        {
            float y = ((RectTransform)transform).rect.yMax;
            foreach (Transform child in transform)
            {
                if (!child.gameObject.activeSelf || !(child is RectTransform r)) continue;
                r.anchoredPosition = new Vector2(0, y - r.rect.yMax);
                y -= r.rect.height;
            }
        }
    }

    /// <summary>Scrolls by moving content within this (the viewport): 1 shows the top, 0 the bottom.</summary>
    public class ScrollRect : MonoBehaviour
    {
        public RectTransform content;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();

        public class ScrollRectEvent : UnityEngine.Events.UnityEvent<Vector2> { }

        float Hidden { get { return content == null ? 0 : Mathf.Max(0, content.rect.height - ((transform as RectTransform)?.rect.height ?? 0)); } }
        public float verticalNormalizedPosition
        {
            get { return Hidden > 0 ? 1 - content.anchoredPosition.y / Hidden : 1; }
            set
            {
                if (content != null) content.anchoredPosition = new Vector2(content.anchoredPosition.x, (1 - value) * Hidden);
                onValueChanged.Invoke(new Vector2(0, value));
            }
        }
    }
}
