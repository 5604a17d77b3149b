/*
 * Runs the end-of-game score screen. SetScore either hides the normal score texts and plays the
 * new-best tween with the saved highscore, or hides the new-best block and writes a localized
 * best-score line. It then animates the current score rising and growing and refreshes the
 * notification badges. OnEnable hides the rewarded video and rate buttons. OnDisable re-enables
 * the objects and tweens that SetScore turned off and hides the cross-promo square if one was
 * shown, so each showing starts from the same state. The remaining public methods are button
 * handlers that switch game mode, open services or launch the gacha, and each plays the button
 * sound.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Diagnostics;

using Object = UnityEngine.Object;

public class HighscoreView : SingletonMB<HighscoreView>
{
    public Text m_CurrentScore;
    public Text m_HighScore;
    public Text m_NewBestScoreText;
    public GameObject m_RewardedVideoButton;
    public GameObject m_GatchaButton;
    public Text m_GatchaButtonText;
    public float m_ScoreAnimDuration = 0.5f;
    public RectTransform m_CrossPromoSquareAnchor;
    public float m_BaseScoreY = -200.0f;
    public float m_BaseScoreScale = 0.2f;
    public float m_DestScoreScale = 1.0f;
    public Tweener_Scale m_BestScoreTween;
    public Tweener_Scale m_ShareTween;
    public GameObject m_RateButton;
    public MissionBullet m_MissionBullet;
    public AnimationCurve m_ScoreAnimCurve;

    RectTransform m_ScoreTransform;
    Vector3 m_VecBuffer;
    float m_DestScoreY;
    bool m_IsShowingSquare;
    int m_LastScore;
    Tweener_Scale m_RewardedVideoTween;
    Tweener_Scale m_GatchaTween;
    Tweener_Scale m_RateTween;

    void Awake()
    {
        m_ScoreTransform = m_CurrentScore.GetComponent<RectTransform>();
        m_VecBuffer = Vector3.zero;
        m_GatchaButtonText.text = SingletonMB<GameManager>.Instance.m_GatchaPrice.ToString();
        m_RewardedVideoTween = m_RewardedVideoButton.GetComponent<Tweener_Scale>();
        m_GatchaTween = m_GatchaButton.GetComponent<Tweener_Scale>();
        m_RateTween = m_RateButton.GetComponent<Tweener_Scale>();
        // The score's laid-out Y is kept as the animation target, while the animation starts from
        // m_BaseScoreY.
        m_DestScoreY = ((RectTransform)m_CurrentScore.transform).anchoredPosition.y;
    }

    void OnEnable()
    {
        m_RewardedVideoButton.SetActive(false);
        m_RateButton.SetActive(false);
    }

    void OnDisable()
    {
        if(m_IsShowingSquare)
        {
            CrossPromoManager cpm = SingletonMB<CrossPromoManager>.Instance;

            if (cpm != null)
            {
                cpm.HideSquare(true);
            }
        }

        // Restores the objects SetScore may have hidden in either branch and re-enables the tweens
        // it may have disabled.
        m_BestScoreTween.gameObject.SetActive(true);
        m_HighScore.gameObject.SetActive(true);
        m_CurrentScore.gameObject.SetActive(true);

        m_RewardedVideoTween.enabled = true;
        m_GatchaTween.enabled = true;
        m_ShareTween.enabled = true;
        m_RateTween.enabled = true;

        GameObject share = m_ShareTween.gameObject;
        // The share button is activated again if it is not active in the hierarchy.
        if (!share.activeInHierarchy)
        {
            share.SetActive(true);
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (!SingletonMB<PopupView>.Instance.IsActive())
            {
                OnMainMenuButton();
            }
        }
    }

    public void ShowMissionBullet()
    {
        m_MissionBullet.Show();
    }

    public void ShowCrossPromoSquare()
    {
        // Setting this flag makes OnDisable hide the square later.
        m_IsShowingSquare = true;

        Rect rect = UIUtils.RectTransformToScreenSpace(m_CrossPromoSquareAnchor);
    }

    public void ShowRateButton(bool show)
    {
        m_RateTween.enabled = show;
        m_RateButton.SetActive(show);
    }

    public void SetScore(int _Score, bool _NewBest)
    {
        SaveManager sm = SingletonMB<SaveManager>.Instance;
        int highscore = sm.GetHighscore();

        m_CurrentScore.text = _Score.ToString();

        // On a new best, the normal score and best texts are hidden, and three button tweens are
        // switched off while the best-score tween plays. OnDisable turns them back on.
        if (_NewBest)
        {
            m_HighScore.gameObject.SetActive(false);
            m_CurrentScore.gameObject.SetActive(false);

            m_NewBestScoreText.text = highscore.ToString();

            m_RewardedVideoTween.enabled = false;
            m_GatchaTween.enabled = false;
            m_ShareTween.enabled = false;

            m_BestScoreTween.Play();
        }
        else
        {
            m_BestScoreTween.gameObject.SetActive(false);

            string localizedString = SingletonMB<LocalizationManager>.Instance.GetLocalizedString(LocalizationKey.BallzRushGame_BestScore);
            // An empty or missing localization falls back to a fixed English pattern, for example
            // "Best: 120".
            if(string.IsNullOrEmpty(localizedString))
            {
                m_HighScore.text = "Best: " + highscore;
            }
            else
            {
                m_HighScore.text = string.Format(localizedString, highscore);
            }
        }

        m_LastScore = _Score;

        StartCoroutine(PlayScoreAnim());

        UpdateNotificationBadges();
    }

    /// <summary>
    /// Time advances by unscaled delta divided by the duration, so the animation lasts
    /// m_ScoreAnimDuration seconds even at time scale zero. On the last frame time can pass 1, and
    /// Mathf.Lerp clamps its t, so the scale stops at m_DestScoreScale and the Y stays within the
    /// base and destination.
    /// </summary>
    IEnumerator PlayScoreAnim()
    {
        float time = 0.0f;

        while (time < 1.0f)
        {
            time += Time.unscaledDeltaTime / m_ScoreAnimDuration;
            // m_VecBuffer is reused, first as the position with the curve-shaped Y and then as the
            // uniform scale.
            m_VecBuffer.Set(m_ScoreTransform.anchoredPosition.x, Mathf.Lerp(m_BaseScoreY, m_DestScoreY, m_ScoreAnimCurve.Evaluate(time)), 0.0f);
            m_ScoreTransform.anchoredPosition = m_VecBuffer;
            m_VecBuffer = Vector3.one * Mathf.Lerp(m_BaseScoreScale, m_DestScoreScale, time);
            m_ScoreTransform.localScale = m_VecBuffer;
            yield return null;
        }
    }

    [Conditional("PROGRESSION")]
    void UpdateNotificationBadges()
    {
        // Badges are collected only from active children, while the true argument makes the claim
        // activators include inactive ones.
        var notifications = GetComponentsInChildren<NotificationBadge>();
        for (int i = 0; i < notifications.Length; i++)
        {
            notifications[i].Init();
        }

        var claimActivators = GetComponentsInChildren<ClaimActivator>(true);
        for(int i = 0; i < claimActivators.Length; i++)
        {
            claimActivators[i].Init();
        }
    }

    public void OnRetryButton()
    {
        SingletonMB<GameManager>.Instance.ChangeMode(GameMode.GAME);
        SingletonMB<SoundManager>.Instance.PlayButtonSound();
    }

    public void OnShopButton()
    {
        SingletonMB<GameManager>.Instance.ChangeMode(GameMode.SHOP);
        SingletonMB<SoundManager>.Instance.PlayButtonSound();
    }

    public void OnLeaderboardButton()
    {
        SingletonMB<SocialManager>.Instance.OpenLeaderboard();
        SingletonMB<SoundManager>.Instance.PlayButtonSound();
    }

    public void OnMainMenuButton()
    {
        SingletonMB<GameManager>.Instance.ChangeMode(GameMode.MAIN_MENU);
        SingletonMB<SoundManager>.Instance.PlayButtonSound();
    }

    public void OnProgressionButton()
    {
        SingletonMB<GameManager>.Instance.ChangeMode(GameMode.MISSIONS);
        SingletonMB<SoundManager>.Instance.PlayButtonSound();
    }

    public void OnAchievementButton()
    {
        SingletonMB<GameManager>.Instance.ChangeMode(GameMode.ACHIEVEMENT);
        SingletonMB<SoundManager>.Instance.PlayButtonSound();
    }
    public void OnRewardedVideoButton()
    {
        // A false return from the ads manager shows the video-failed popup, and the button sound
        // plays either way.
        bool success = SingletonMB<AdsManager>.Instance.ShowRewardedVideo(SingletonMB<GameManager>.Instance.levelVideoReward);
        if (!success)
        {
            SingletonMB<PopupView>.Instance.ShowSimplePopup(SingletonMB<LocalizationManager>.Instance.GetLocalizedString(LocalizationKey.Popup_VideoFailed));
        }
        SingletonMB<SoundManager>.Instance.PlayButtonSound();
    }

    public void OnRateButton()
    {
        SingletonMB<SoundManager>.Instance.PlayButtonSound();
        SingletonMB<ViralityManager>.Instance.Rate();
    }

    public void OnShareButton()
    {
        SingletonMB<ViralityManager>.Instance.Share(m_LastScore);
        SingletonMB<SoundManager>.Instance.PlayButtonSound();
    }

    public void LaunchGatcha()
    {
        SkinManager sm = SingletonMB<SkinManager>.Instance;

        // The gacha button is hidden when this pull takes the last locked skin, or when the
        // currency left after paying one price could not pay it again. With a price of 100 and
        // currency of 150, 50 is left, which is below 100, so the button hides and the rate button
        // is shown.
        if (sm.GetGachaLockedSkinCount() == 1 || SingletonMB<GameManager>.Instance.currencyCount - SingletonMB<GameManager>.Instance.m_GatchaPrice < SingletonMB<GameManager>.Instance.m_GatchaPrice)
        {
            m_GatchaButton.SetActive(false);
            if (!m_RateButton.activeInHierarchy)
            {
                m_RateButton.SetActive(true);
            }
        }

        sm.UnlockGachaSkin();
        SingletonMB<SoundManager>.Instance.PlayButtonSound();
    }
}
