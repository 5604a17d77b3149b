// Stand-in for Unity's engine (UnityEngine.EventSystems): the selection, and Press, the way host/ and the tests tap a Button.
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }
        GameObject m_Selected;
        int m_PressFrame = -1;

        /// <summary>A touch that begins anywhere but on a pressed Button clears the selection, as in Unity.</summary>
        public GameObject currentSelectedGameObject
        {
            get
            {
                if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began && m_PressFrame != Time.frameCount) m_Selected = null;
                return m_Selected;
            }
        }
        public void SetSelectedGameObject(GameObject selected) { m_Selected = selected; }

        void Update() { SetSelectedGameObject(currentSelectedGameObject); }
        void OnEnable() { current = this; }
        void OnDisable() { if (current == this) current = null; }

        /// <summary>
        /// What a tap on the button does, when it is active and enabled, interactable and its canvas's raycaster enabled:
        /// the EventSystem selects it, the finger touches its position for the next frame and its onClick runs as the finger lifts.
        /// Returns whether it was pressed.
        /// </summary>
        public static bool Press(Button button)
        {
            GraphicRaycaster raycaster = button == null ? null : button.GetComponentInParent<GraphicRaycaster>();
            if (button == null || !button.isActiveAndEnabled || !button.interactable || (raycaster != null && !raycaster.enabled)) return false;
            if (current != null) { current.m_Selected = button.gameObject; current.m_PressFrame = Time.frameCount + 1; }
            Input.Tap(button.transform.position, button.onClick.Invoke);
            return true;
        }
    }
}
