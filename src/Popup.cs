/*
 * Base for popups shown through the popup view singleton. OnSetTextFromLocalization turns the
 * serialized localization keys into the title, body and button strings. Subclasses hook in through
 * the init, show, button and close callbacks, which are all empty here.
 */
using UnityEngine;

public class Popup
{
    public LocalizationKey titleLocId = LocalizationKey.None;
    public LocalizationKey textLocId = LocalizationKey.None;
    public LocalizationKey[] buttonLocIds;

    /// <summary>
    /// Not serialized, so these hold only runtime text, either from localization or set in code.
    /// </summary>
    [System.NonSerialized] public string title;
    [System.NonSerialized] public string text;
    [System.NonSerialized] public string[] buttonTexts;

    public void Show()
    {
        SingletonMB<PopupView>.Instance.ShowPopup(this);
    }

    public virtual void OnSetTextFromLocalization()
    {
        // A None key leaves the current string as it is, so text set in code survives.
        if (titleLocId != LocalizationKey.None)
        {
            title = SingletonMB<LocalizationManager>.Instance.GetLocalizedString(titleLocId);
        }

        if (textLocId != LocalizationKey.None)
        {
            text = SingletonMB<LocalizationManager>.Instance.GetLocalizedString(textLocId);
        }

        if (buttonLocIds != null)
        {
            buttonTexts = new string[buttonLocIds.Length];
            int index = 0;
            foreach (var locId in buttonLocIds)
                buttonTexts[index++] = SingletonMB<LocalizationManager>.Instance.GetLocalizedString(locId);
        }
    }

    public virtual void OnInitialize(PopupView popupView)
    { }

    public virtual void OnShow(PopupView popupView)
    { }

    public virtual void OnButtonPressed(int index)
    { }

    public virtual void OnClose(PopupView popupView)
    { }
}
