/*
 * Runs a five-second countdown bar for the save-me offer. InitView starts shrinking the image
 * height from its Awake size toward almost zero. If time runs out, the view hides and the game
 * moves to high scores. Pressing save-me stops the countdown and tries a rewarded video.
 */
using UnityEngine;

public class SaveMeView : SingletonMB<SaveMeView>
{
    const float c_GrowDuration = 5f;

    public RectTransform m_GrowImage;

    bool m_IsGrowing;
    float m_BaseGrowHeight;
    float m_StartTime;
    Vector2 m_SizeBuffer;

    void Awake()
    {
        m_BaseGrowHeight = m_GrowImage.sizeDelta.y;
    }

    public void InitView()
    {
        m_IsGrowing = true;

        m_StartTime = Time.unscaledTime;
        m_SizeBuffer = m_GrowImage.sizeDelta;
    }

	void Update ()
    {
        if (m_IsGrowing)
        {
            float timeFromInit = Time.unscaledTime - m_StartTime;

            if (timeFromInit < c_GrowDuration)
            {
                // At 2.5 s the height is halfway between the base height and 0.1.
                m_SizeBuffer.y = Mathf.Lerp(m_BaseGrowHeight, 0.1f, timeFromInit / c_GrowDuration);
                m_GrowImage.sizeDelta = m_SizeBuffer;
            }
            else
            {
                m_IsGrowing = false;
                gameObject.SetActive(false);

                SingletonMB<GameManager>.Instance.ChangeMode(GameMode.HIGHSCORES);
            }
        }
	}

    public void OnSaveMe()
    {
        m_IsGrowing = false;
        gameObject.SetActive(false);

        // try to broadcast video
        if (!SingletonMB<AdsManager>.Instance.ShowRewardedVideo(0))
        {
            // When the video can't start, a failure popup is shown and the game goes to the SAVEME
            // mode.
            SingletonMB<PopupView>.Instance.ShowSimplePopup(SingletonMB<LocalizationManager>.Instance.GetLocalizedString(LocalizationKey.Popup_VideoFailed));
            SingletonMB<GameManager>.Instance.ChangeMode(GameMode.SAVEME);
        }
    }
}
