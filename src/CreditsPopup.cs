/*
 * Fills the shared popup body with the credits names and stretches it to a configured height, then
 * puts the old height back and turns the title white on close.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class CreditsPopup : Popup
{
    [TextArea]
    public string names;
    public Color titleColor;
    public float textHeight = 160f;

    float m_PrevTextHeight;

    public override void OnInitialize(PopupView popupView)
    {
        // grow up body to see as any names
        RectTransform rt = popupView.textUI.rectTransform;

        popupView.textUI.gameObject.SetActive(true);
        // Saved here for OnClose to restore, so OnClose must run after OnInitialize or it restores
        // a height of zero.
        m_PrevTextHeight = rt.sizeDelta.y;
        rt.sizeDelta = new Vector2(rt.sizeDelta.x, textHeight);

        popupView.textUI.text = names;
        popupView.titleUI.color = titleColor;
    }

    public override void OnClose(PopupView popupView)
    {
        // reset size
        RectTransform rt = popupView.textUI.rectTransform;
        rt.sizeDelta = new Vector2(rt.sizeDelta.x, m_PrevTextHeight);


        popupView.titleUI.color = Color.white;
    }
}
