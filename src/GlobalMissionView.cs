/*
 * Shows progress toward the daily global mission as the number of today's challenges that have
 * been claimed. If the global reward is already claimed, it shows an empty bar, 0 of
 * CHALLENGE_COUNT and tomorrow's reward. Otherwise it counts claimed challenges and shows today's
 * reward. When all are claimed it shows a full bar, the completed label and the available colour;
 * otherwise it shows a partial bar and the count.
 */
using UnityEngine;
using System.Text;
using UnityEngine.UI;

using Object = UnityEngine.Object;

public class GlobalMissionView : MonoBehaviour
{
    public RectTransform m_Fill;
    public Text m_Text;
    public Text m_RewardText;
    public Image m_RewardBackground;
    public Color m_RewardAvailableColor;

    StringBuilder m_StringBuilder;
    float m_InitialOffset;

    void Awake()
    {
        m_StringBuilder = new StringBuilder();
        m_InitialOffset = m_Fill.offsetMax.x;
    }

    public void Init()
    {
        SaveManager sm = SingletonMB<SaveManager>.Instance;


        // The early return keeps the today-reward text at the end from overwriting tomorrow's
        // reward.
        if (sm.GetChallengeGlobalClaim())
        {
            UIUtils.SetBulletFill(m_Fill, 0, m_InitialOffset, 2);
            m_StringBuilder.Length = 0;
            m_StringBuilder.Append("0/").Append(ProgressionManager.CHALLENGE_COUNT);
            m_Text.text = m_StringBuilder.ToString();

            m_RewardText.text = SingletonMB<ProgressionManager>.Instance.GetTomorrowGlobalReward().ToString();
            m_RewardBackground.color = Color.black;
            return;
        }

        int progressCount = 0;
        int currentChallenge = SingletonMB<ProgressionManager>.Instance.GetTodayChallengeID();
        ChallengeData[] challenges = SingletonMB<ProgressionManager>.Instance.GetTodayChallenges(currentChallenge);

        // Reads the first CHALLENGE_COUNT entries of today's challenges and counts those whose
        // saved claim flag equals 1.
        for (int i = 0; i < ProgressionManager.CHALLENGE_COUNT; ++i)
        {
            ChallengeData challenge = challenges[i];
            int id = SingletonMB<ProgressionManager>.Instance.GetChallengeIndex(challenge);

            if (sm.GetChallengeClaimed(id) == 1)
            {
                ++progressCount;
            }
        }


        if (progressCount == ProgressionManager.CHALLENGE_COUNT)
        {
            Vector2 offsetMax = m_Fill.offsetMax;
            // The full bar is set by writing offsetMax.x directly rather than through
            // SetBulletFill.
            offsetMax.x = 2;
            m_Fill.offsetMax = offsetMax;

            m_Text.text = SingletonMB<LocalizationManager>.Instance.GetLocalizedString(LocalizationKey.BallzRushChallenges_Completed);
            m_RewardBackground.color = m_RewardAvailableColor;
        }
        else
        {
            // Float division gives the fraction claimed: 2 claimed out of a count of 3 gives about
            // 0.667.
            float value = (float)progressCount / ProgressionManager.CHALLENGE_COUNT;
            UIUtils.SetBulletFill(m_Fill, value, m_InitialOffset, 2);
            m_StringBuilder.Length = 0;
            m_StringBuilder.Append(progressCount).Append("/").Append(ProgressionManager.CHALLENGE_COUNT);
            m_Text.text = m_StringBuilder.ToString();
            m_RewardBackground.color = Color.black;
        }


        m_RewardText.text = SingletonMB<ProgressionManager>.Instance.GetTodayGlobalReward().ToString();
    }
}
