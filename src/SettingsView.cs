/*
 * Handles the settings screen. On enable it switches the camera to shop preview, refreshes the
 * sound and purchase buttons, shows share only once a score exists and hides the currency view,
 * and on disable it reverses the camera and currency. Buttons play a click sound and pass on to
 * the sound, virality, ads and popup singletons, and Escape returns to the main menu. No-ads and
 * restore open the same no-ads popup in different initial states, then listen for its completion
 * to hide the purchase buttons.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsView : SingletonMB<SettingsView>
{
    public Image m_SoundImage;
    public Sprite m_SoundOnSprite;
    public Sprite m_SoundOffSprite;
    public Text m_SoundText;

    public GameObject m_ShareButton;
    public GameObject m_RestorePurchaseBtn;
    public GameObject m_NoAdsButton;
    public NoAdsPopup m_NoAdsPopup;
    public CreditsPopup m_CreditsPopup;

    /// <summary>
    /// Applies the localization font to the sound label once, while RefreshSoundIcon sets the text
    /// itself on each enable.
    /// </summary>
    void Start()
    {
        SingletonMB<LocalizationManager>.Instance.UpdateTextFont(m_SoundText);
    }

    void OnEnable()
    {
        SingletonMB<MainCamera>.Instance.ShopPreview(true);
        RefreshSoundIcon();
        RefreshIapButtons();

        // A lastScore below zero is taken as no score to share.
        if (SingletonMB<GameManager>.Instance.lastScore < 0)
            m_ShareButton.SetActive(false);
        else
            m_ShareButton.SetActive(true);

        SingletonMB<CurrencyView>.Instance.gameObject.SetActive(false);
    }

    void OnDisable()
    {
        if (SingletonMB<MainCamera>.Instance != null)
            SingletonMB<MainCamera>.Instance.ShopPreview(false);
        SingletonMB<CurrencyView>.Instance.gameObject.SetActive(true);
    }

    public void OnCreditsButton()
    {
        SingletonMB<SoundManager>.Instance.PlayButtonSound();
        m_CreditsPopup.Show();
    }

    public void OnSoundButton()
    {
        SingletonMB<SoundManager>.Instance.ToggleSound();
        RefreshSoundIcon();
    }

    public void OnNoAdsButton()
    {
        SingletonMB<SoundManager>.Instance.PlayButtonSound();

        ShowIapLoadPopup();
    }

    public void OnRefundButton()
    {
        SingletonMB<SoundManager>.Instance.PlayButtonSound();

        ShowRestorePurchasePopup();
    }

    public void OnRateButton()
    {
        SingletonMB<SoundManager>.Instance.PlayButtonSound();

        SingletonMB<ViralityManager>.Instance.Rate();
    }

    public void OnShareButton()
    {
        SingletonMB<SoundManager>.Instance.PlayButtonSound();
        // Shares the last score, which can only be reached when the share button was turned on for
        // a score of zero or more.
        SingletonMB<ViralityManager>.Instance.Share(SingletonMB<GameManager>.Instance.lastScore);
    }

    public void OnFacebookButton()
    {
        SingletonMB<SoundManager>.Instance.PlayButtonSound();
        SingletonMB<ViralityManager>.Instance.OpenFacebookPage();
    }

    public void OnInstagramButtom()
    {
        SingletonMB<SoundManager>.Instance.PlayButtonSound();
        SingletonMB<ViralityManager>.Instance.OpenInstagramPage();
    }

    public void OnTwitterButton()
    {
        SingletonMB<SoundManager>.Instance.PlayButtonSound();
        SingletonMB<ViralityManager>.Instance.OpenTwitterPage();
    }

    public void OnYouTubeButton()
    {
        SingletonMB<SoundManager>.Instance.PlayButtonSound();
        SingletonMB<ViralityManager>.Instance.OpenYouTubePage();
    }

    public void ReturnToMainMenu()
    {
        SingletonMB<GameManager>.Instance.ChangeMode(GameMode.MAIN_MENU);
        gameObject.SetActive(false);
        SingletonMB<SoundManager>.Instance.PlayButtonSound();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
            ReturnToMainMenu();
    }

    void RefreshSoundIcon()
    {
        bool isMuted = SingletonMB<SoundManager>.Instance.muted;
        // Sprite and label both follow the muted flag read after any toggle, so muted shows the
        // off sprite and the Common_Sound_OFF text.
        m_SoundImage.sprite = isMuted ? m_SoundOffSprite : m_SoundOnSprite;
        m_SoundText.text = SingletonMB<LocalizationManager>.Instance.GetLocalizedString(
            isMuted ? LocalizationKey.Common_Sound_OFF : LocalizationKey.Common_Sound_ON);
    }

    void ShowIapLoadPopup()
    {
        // Subscribed on each opening and removed in OnPurchaseComplete after one result.
        m_NoAdsPopup.onPurchaseComplete += OnPurchaseComplete;
        m_NoAdsPopup.SetInitialState(NoAdsPopup.State.Loading);
        m_NoAdsPopup.Show();
    }

    void ShowRestorePurchasePopup()
    {
        m_NoAdsPopup.onPurchaseComplete += OnPurchaseComplete;
        m_NoAdsPopup.SetInitialState(NoAdsPopup.State.Restoring);
        // This is the same popup instance as the no-ads flow, so its state is set again before
        // each Show.
        m_NoAdsPopup.Show();
    }

    void OnPurchaseComplete(bool result)
    {
        m_NoAdsPopup.onPurchaseComplete -= OnPurchaseComplete;

        // Only success hides the buttons, and a failure leaves them as they were.
        if (result)
            RefreshIapButtons(result);
    }

    /// <summary>
    /// Example: if no-ads isn't bought and nothing is forced, both buttons show, while bought, or
    /// forced after a successful purchase, hides both.
    /// </summary>
    void RefreshIapButtons(bool forceHideNoAds = false)
    {
        // Restore is offered, as no-ads is, until no-ads is bought.
        m_RestorePurchaseBtn.SetActive(!SingletonMB<AdsManager>.Instance.hasBoughtNoAds && !forceHideNoAds);
        m_NoAdsButton.SetActive(!SingletonMB<AdsManager>.Instance.hasBoughtNoAds);
        if (forceHideNoAds)
            m_NoAdsButton.SetActive(false);
    }
}
