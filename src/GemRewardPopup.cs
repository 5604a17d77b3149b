/*
 * Popup with no title and a localized claim button, whose body SetAmount builds from a localized
 * format string and the gem count, and which plays the gacha sound on show.
 */
using UnityEngine;

[System.Serializable]
public class GemRewardPopup : Popup
{
    public GemRewardPopup()
    {
        titleLocId = LocalizationKey.None;
        textLocId = LocalizationKey.None;
        buttonLocIds = new[] { LocalizationKey.Popup_Claim };
    }

    public void SetAmount(int amount)
    {
        var str = SingletonMB<LocalizationManager>.Instance.GetLocalizedString(LocalizationKey.BallzRushShop_GemReceived);
        text = string.Format(str, amount);
    }

    public override void OnShow(PopupView popupView)
    {
        SingletonMB<SoundManager>.Instance.PlaySingle(SingletonMB<SkinManager>.Instance.m_GachaSound, true);
    }
}
