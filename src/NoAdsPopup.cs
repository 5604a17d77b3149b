/*
 * Drives the no-ads purchase and restore flows in the shared popup. The initial state picks the
 * flow: Loading starts a purchase right away, and Restoring subscribes to restore events and asks
 * for a restore. Either path ends in OnProductBought, which shows success or failure, turns the
 * button back on and raises onPurchaseComplete.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

[System.Serializable]
public class NoAdsPopup : Popup, ISerializationCallbackReceiver
{
    public enum State
    {
        Purchased,
        Restoring,
        Found,
        Loading
    }

    [SerializeField] AudioClip m_GachaSound;

    Button m_Button;
    State m_State;

    public event System.Action<bool> onPurchaseComplete;

    /// <summary>
    /// Must be set before Show, since OnInitialize and OnShow both branch on it.
    /// </summary>
    public void SetInitialState(State state)
    {
        m_State = state;
    }

    public override void OnInitialize(PopupView popupView)
    {
        m_Button = popupView.buttons[0];

        // Purchased and Found fall through with LocalizationKey.None.
        LocalizationKey key = LocalizationKey.None;
        switch (m_State)
        {
            case State.Loading:
                key = LocalizationKey.Common_Loading;
                break;
            case State.Restoring:
                key = LocalizationKey.Popup_SearchingPurchase;
                break;
        }

        popupView.textUI.text = SingletonMB<LocalizationManager>.Instance.GetLocalizedString(key);
    }

    public override void OnShow(PopupView popupView)
    {
        popupView.textUI.gameObject.SetActive(true);
        m_Button.gameObject.SetActive(false);

        if (m_State == State.Restoring)
        {
            var iapMgr = SingletonMB<IapManager>.Instance;
            // Unsubscribed in OnProductRestored once a no-ads product arrives, and again on close
            // in case none does.
            iapMgr.onProductRestored += OnProductRestored;

            SingletonMB<AdsManager>.Instance.RestorePurchase();
            popupView.StartCoroutine(WaitRestore(popupView));
        }
        else if (m_State == State.Loading)
        {
            SingletonMB<AdsManager>.Instance.BuyNoAds(OnProductBought);
        }
    }

    IEnumerator SimulateIapWait()
    {
        yield return new WaitForSecondsRealtime(1f);
        SingletonMB<AdsManager>.Instance.BuyNoAds(OnProductBought);
    }

    /// <summary>
    /// Runs as the purchase callback and also from a restore, and reads the popup view singleton
    /// rather than a passed view.
    /// </summary>
    void OnProductBought(bool result)
    {
        PopupView popupView = SingletonMB<PopupView>.Instance;

        if (result)
        {
            popupView.textUI.text = SingletonMB<LocalizationManager>.Instance.GetLocalizedString(LocalizationKey.Popup_AdsRemoved);
            SingletonMB<SoundManager>.Instance.PlaySingle(m_GachaSound, true);
        }
        else
        {
            popupView.textUI.text = SingletonMB<LocalizationManager>.Instance.GetLocalizedString(LocalizationKey.Popup_PurchaseFailed);
        }

        m_Button.gameObject.SetActive(true);
        if (onPurchaseComplete != null)
            onPurchaseComplete(result);
    }

    void OnProductRestored(bool result, string id, string error)
    {
        // Restores of other products are ignored and leave the handler subscribed.
        if (!SingletonMB<AdsManager>.Instance.IsNoAdsProductId(id))
            return;

        SingletonMB<IapManager>.Instance.onProductRestored -= OnProductRestored;

        // Found ends WaitRestore's loop and stops it from turning the button on by itself.
        m_State = State.Found;
        OnProductBought(result);
    }

    IEnumerator WaitRestore(PopupView popupView)
    {
        float t = 0;

        // Polls each frame for about one second of unscaled time, or until a no-ads restore
        // arrives.
        while (t <= 1 && m_State == State.Restoring)
        {
            yield return null;
            t += Time.unscaledDeltaTime;
        }

        // This means restoring failed (purchase popup didn't show up at all, or at least not before 1 second)
        if (m_State != State.Found)
            m_Button.gameObject.SetActive(true);
    }

    public override void OnClose(PopupView popupView)
    {
        // Just in case
        SingletonMB<IapManager>.Instance.onProductRestored -= OnProductRestored;
    }

    public void OnBeforeSerialize()
    {
    }

    public void OnAfterDeserialize()
    {
        title = null;
    }
}
