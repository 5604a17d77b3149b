/*
 * Shows one level of an achievement as a row with an objective line, a "progress/objective" count,
 * a fill bar, a reward and a tick. Awake records the starting layout of the fill bar, count text
 * and border, and Init reads those values, so Awake must run first. Init takes progress from
 * SaveManager and the claim state from ProgressionManager, then applies one of three looks:
 * claimed, reached but unclaimed, or in progress. GetData and GetLevel return what Init stored.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class AchievementItemView : MonoBehaviour {
    public Text m_ObjectiveText;
    public Text m_CompletionText;
    public Text m_RewardText;
    public Image m_FillImage;
    public GameObject m_RewardHolder;
    public Image m_TickImage;

    public RectTransform m_Border;
    public Image m_RewardBg;
    public Color m_ReachedColor;

    /// <summary>
    /// Static, so one builder is shared by every row and created by the first Awake; it is cleared
    /// and reused for each count text.
    /// </summary>
    private static StringBuilder m_StringBuilder;
    private AchievementData m_Achievement;
    private int m_Level;

    private RectTransform m_FillTransform;
    private float m_InitialOffset;
    private float m_InitialCountTextMinOffset;
    private float m_InitialCountTextMaxOffset;

    private Vector2 m_InitialBorderSize;
    private Vector2 m_InitialBorderPosition;

    private void Awake() {
        if (m_StringBuilder == null) {
            m_StringBuilder = new StringBuilder();
        }

        m_FillTransform = m_FillImage.GetComponent<RectTransform>();
        m_InitialOffset = m_FillTransform.offsetMax.x;
        m_InitialCountTextMinOffset = m_CompletionText.rectTransform.offsetMin.x;
        m_InitialCountTextMaxOffset = m_CompletionText.rectTransform.offsetMax.x;

        m_InitialBorderSize = m_Border.sizeDelta;
        m_InitialBorderPosition = m_Border.anchoredPosition;
    }

    private void Start() {
        SingletonMB<LocalizationManager>.Instance.UpdateTextFont(m_ObjectiveText);
    }

    public void Init(AchievementData data, int level) {
        // Only the first call stores the data and level; later calls ignore their arguments and
        // redraw the row from the stored achievement.
        if (m_Achievement == null) {
            m_Achievement = data;
            m_Level = level;
        }

        m_ObjectiveText.text = string.Format(SingletonMB<LocalizationManager>.Instance.GetLocalizedString(m_Achievement.DescriptionLocale), m_Achievement[m_Level].Objective);
        m_RewardText.text = m_Achievement[m_Level].Reward.ToString();

        RectTransform completionTransform = m_CompletionText.rectTransform;
        Vector2 offsetMin = completionTransform.offsetMin;
        Vector2 offsetMax = completionTransform.offsetMax;

        // Progress is capped at the objective, so a saved 12 against an objective of 10 shows
        // "10/10".
        int progression = Mathf.Min(m_Achievement[m_Level].Objective, SaveManager.Instance.GetAchievementProgression(m_Achievement));
        m_StringBuilder.Length = 0;
        m_StringBuilder.Append(progression);
        m_StringBuilder.Append("/");
        m_StringBuilder.Append(m_Achievement[m_Level].Objective);
        m_CompletionText.text = m_StringBuilder.ToString();

        // The float cast keeps the fraction: 3 of 10 gives 0.3 instead of 0. Equal values give
        // exactly 1, which the reached branch tests.
        float fillAmount = Mathf.Min((progression / (float)m_Achievement[m_Level].Objective), 1f);

        UIUtils.SetBulletFill(m_FillTransform, fillAmount, m_InitialOffset, 2f);

        // Claimed rows hide the reward, grey out the bar and texts, and centre the count text
        // between plus and minus the starting right offset.
        if ( SingletonMB<ProgressionManager>.Instance.IsAchievementClaimed(m_Achievement, m_Level) ) {
            m_RewardHolder.SetActive(false);
            m_FillImage.color = new Color(0.3f, 0.3f, 0.3f, 1f);
            m_ObjectiveText.color = new Color(0.5f, 0.5f, 0.5f, 1f);
            m_CompletionText.color = new Color(0.5f, 0.5f, 0.5f, 1f);
            offsetMin.x = -m_InitialCountTextMaxOffset;
            offsetMax.x = m_InitialCountTextMaxOffset;
            completionTransform.offsetMin = offsetMin;
            completionTransform.offsetMax = offsetMax;
            m_TickImage.enabled = false;

            m_Border.anchoredPosition = m_InitialBorderPosition;
            m_Border.sizeDelta = m_InitialBorderSize;
        } else {
            // Reached but not claimed: the tick shows, the border is widened and shifted left, and
            // the reward background takes m_ReachedColor.
            if (fillAmount == 1f) {
                m_TickImage.enabled = true;
                m_Border.sizeDelta = new Vector2(280f, m_Border.sizeDelta.y);
                m_Border.anchoredPosition = new Vector2(-28f, m_Border.anchoredPosition.y);
                offsetMin.x = -110f;
                offsetMax.x = 110f;
                completionTransform.offsetMin = offsetMin;
                completionTransform.offsetMax = offsetMax;
                m_RewardBg.color = m_ReachedColor;
            } else {
                // Restores every layout and colour value the other branches change, because the
                // same row can be redrawn after its state moves on.
                m_TickImage.enabled = false;
                offsetMin.x = m_InitialCountTextMinOffset;
                offsetMax.x = m_InitialCountTextMaxOffset;
                completionTransform.offsetMin = offsetMin;
                completionTransform.offsetMax = offsetMax;

                m_Border.anchoredPosition = m_InitialBorderPosition;
                m_Border.sizeDelta = m_InitialBorderSize;
                m_RewardBg.color = Color.black;
            }
        }
    }

    public AchievementData GetData() {
        return m_Achievement;
    }

    public int GetLevel() {
        return m_Level;
    }
}
