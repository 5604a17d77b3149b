/*
 * Renders one day tile of the daily gift. Both setters format the day number into the localized
 * day label and show the reward amount. SetDay also styles the tile for the current day, clears
 * the check mark, and swaps the amount for the secret-ball icon when asked. SetClaimedDay changes
 * only the texts.
 */
using UnityEngine;
using UnityEngine.UI;

using Object = UnityEngine.Object;

public class DailyGiftBlock : MonoBehaviour
{
    public Image m_DayBackground;
    public Text m_DayText;
    public Text m_RewardAmount;
    public GameObject m_Check;
    public GameObject m_SecretBall;
    public Image m_Background;
    public Color m_CurrentDayColor;

    void Start()
    {
        SingletonMB<LocalizationManager>.Instance.UpdateTextFont(m_DayText);
    }

    public void SetClaimedDay(int day, int amount)
    {
        string dayString = SingletonMB<LocalizationManager>.Instance.GetLocalizedString(LocalizationKey.BallzRushDaily_DailyGiftDay);
        // The localized string is used as a format pattern, with the day number as argument {0}.
        m_DayText.text = string.Format(dayString, day);
        m_RewardAmount.text = amount.ToString();
    }

    public void SetDay(int day, int amount, bool isCurrentDay, bool isSecretBall)
    {
        string dayString = SingletonMB<LocalizationManager>.Instance.GetLocalizedString(LocalizationKey.BallzRushDaily_DailyGiftDay);
        m_DayText.text = string.Format(dayString, day);
        m_RewardAmount.text = amount.ToString();

        // The current day gets the highlight colour on the whole background. Other days get a
        // black day background and white day text instead.
        if (isCurrentDay)
        {
            m_Background.color = m_CurrentDayColor;
        }
        else
        {
            m_DayBackground.color = Color.black;
            m_DayText.color = Color.white;
        }
        m_Check.SetActive(false);

        if (isSecretBall)
        {
            m_RewardAmount.gameObject.SetActive(false);
            m_SecretBall.SetActive(true);
        }
    }
}
