/*
 * Displays one daily challenge. Init resolves the challenge's index and current level, fills the
 * progress bar and count text, and shows the level's objective and reward. It then calls
 * CheckClaim, which picks one of three states from the saved data. A claimed challenge shows the
 * timer, and UpdateTimerDisplay writes the timer text only in that state. A challenge whose
 * progression equals its objective shows the completed tick and the reached colour, and any other
 * challenge shows the skip button, interactable when the progression manager allows a skip. Skip
 * and CompleteHalf forward m_ChallengeID, set by the last Init, to the progression manager.
 */
using System.Text;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

using Object = UnityEngine.Object;

public class ChallengeView : MonoBehaviour
{
    public Color ReachedColor;

    public Text Hours;
    public Text Minutes;
    public Text Seconds;

    public GameObject CompletedTick;
    [FormerlySerializedAs("m_Text")]
    public Text m_ObjectiveText;
    public Text m_RewardAmount;
    public Text m_CountText;
    public Image m_RewardBackground;
    public GameObject m_SkipButton;
    public RectTransform m_Fill;
    public GameObject m_UnclaimedObject;

    GameObject m_TimerObject;
    Button m_SkipButtonComponent;
    StringBuilder m_StringBuilder;
    int m_ChallengeID;
    bool m_IsClaimed;
    float m_InitialOffset;

    void Awake()
    {
        m_StringBuilder = new StringBuilder();
        m_SkipButtonComponent = m_SkipButton.GetComponentInChildren<Button>();
        // The timer root is taken as the grandparent of the Hours text, so the hierarchy must keep
        // that nesting.
        m_TimerObject = Hours.transform.parent.parent.gameObject;
        // The fill's starting right offset is kept as the base for every later SetBulletFill call.
        m_InitialOffset = m_Fill.offsetMax.x;
    }

    void Start()
    {
        SingletonMB<LocalizationManager>.Instance.UpdateTextFont(m_ObjectiveText);
    }

    public void Init(ChallengeData data, bool isUpdate = false)
    {
        SingletonMB<AdsManager>.Instance.FetchRewardedVideo();

        m_ChallengeID = SingletonMB<ProgressionManager>.Instance.GetChallengeIndex(data);

        int level = SingletonMB<SaveManager>.Instance.GetChallengeLevel(data);

        // The background is reset to black because CheckClaim sets the reached colour only for
        // completed challenges.
        m_RewardBackground.color = Color.black;

        m_SkipButton.SetActive(true);
        m_SkipButtonComponent.interactable = true;

        // Progress bar init
        int progression = SingletonMB<SaveManager>.Instance.GetChallengeProgression(m_ChallengeID);
        int objective = data[level].Objective;

        // The cast to float comes before dividing: progression 3 and objective 10 give 0.3, where
        // integer division would give 0.
        float progress = ((float)progression / objective);
        UIUtils.SetBulletFill(m_Fill, progress, m_InitialOffset, 2);

        m_ObjectiveText.text = string.Format(SingletonMB<LocalizationManager>.Instance.GetLocalizedString(data.DescriptionLocale), objective);

        m_StringBuilder.Append(progression);
        m_StringBuilder.Append("/");
        m_StringBuilder.Append(objective);
        m_CountText.text = m_StringBuilder.ToString();

        // Clearing the builder after use leaves it empty for the next Init.
        m_StringBuilder.Length = 0;

        m_RewardAmount.text = data[level].Reward.ToString();



        CheckClaim(data, m_ChallengeID, isUpdate);
    }

    public void CheckClaim(ChallengeData data, int challengeID, bool isUpdate = false)
    {
        int level = SingletonMB<SaveManager>.Instance.GetChallengeLevel(data);

        if (SingletonMB<SaveManager>.Instance.GetChallengeClaimed(challengeID) == 1)
        {
            m_IsClaimed = true;
            m_UnclaimedObject.SetActive(false);
            m_TimerObject.SetActive(true);
            m_SkipButton.SetActive(false);
            CompletedTick.SetActive(false);
        }
        else
        {

            int currentProgression = SingletonMB<SaveManager>.Instance.GetChallengeProgression(challengeID);
            int objective = data[level].Objective;

            // Only exact equality counts as reached. This branch replaces the count text written
            // by Init with the localized completed label.
            if (currentProgression == objective)
            {
                m_IsClaimed = false;
                m_UnclaimedObject.SetActive(true);
                m_TimerObject.SetActive(false);
                m_SkipButton.SetActive(false);
                CompletedTick.SetActive(true);
                m_RewardBackground.color = ReachedColor;
                m_CountText.text = SingletonMB<LocalizationManager>.Instance.GetLocalizedString(LocalizationKey.BallzRushChallenges_Completed);
            }
            else
            {
                m_IsClaimed = false;
                m_UnclaimedObject.SetActive(true);
                m_TimerObject.SetActive(false);
                m_SkipButton.SetActive(true);
                CompletedTick.SetActive(false);
                m_SkipButtonComponent.interactable = SingletonMB<ProgressionManager>.Instance.IsSkippable(m_ChallengeID);
            }
        }
    }

    public void UpdateTimerDisplay(string hours, string minutes, string seconds)
    {
        // Timer text is written only while the challenge is claimed, the only state in which
        // CheckClaim shows the timer object.
        if (!m_IsClaimed)
        {
            return;
        }

        Hours.text = hours;
        Minutes.text = minutes;
        Seconds.text = seconds;
    }

    public void CompleteHalf()
    {
        SingletonMB<ProgressionManager>.Instance.CompleteHalfChallenge(m_ChallengeID);
    }

    public void Skip()
    {
        bool success = SingletonMB<ProgressionManager>.Instance.SkipChallenge(m_ChallengeID);
        // A false result from the progression manager shows the video-failed popup.
        if (!success)
        {
            SingletonMB<PopupView>.Instance.ShowSimplePopup(SingletonMB<LocalizationManager>.Instance.GetLocalizedString(LocalizationKey.Popup_VideoFailed));
        }
    }
}
