/*
 * Builds one reward block per day from the game manager's reward table and places the blocks right
 * below the popup text. Earlier days are shown as claimed and the current day as active. On the
 * button press it unlocks a secret skin when the current day is the last one and a secret skin is
 * still locked. Otherwise it queues a gem reward popup with the current day's amount. All blocks
 * are destroyed on close.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class DailyGiftPopup : Popup
{
    public DailyGiftBlock m_DailyGiftBlock;

    DailyGiftBlock[] m_Blocks;
    int m_CurrentDay;
    bool m_IsSecretBall;
    int m_RewardAmount;

    GemRewardPopup m_GemRewardPopup = new GemRewardPopup();

    /// <summary>
    /// Days are 1-based, and this must be set before the popup initializes because both the blocks
    /// and the reward amount read it.
    /// </summary>
    public void SetCurrentDay(int day)
    {
        m_CurrentDay = day;
    }

    public override void OnInitialize(PopupView popupView)
    {
        var transform = popupView.textUI.transform;
        // The +1 puts the first block right after the text, and block i goes at this index plus i.
        int siblingIndex = transform.GetSiblingIndex() + 1;

        var dailyGiftRewards = SingletonMB<GameManager>.Instance.dailyGiftRewards;

        m_Blocks = new DailyGiftBlock[dailyGiftRewards.Length];

        var skinMgr = SingletonMB<SkinManager>.Instance;
        var lockCount = skinMgr.GetSecretLockedSkinCount();
        bool hasLockedSecretSkin = (lockCount > 0);
        int lastDay = m_Blocks.Length;

        // Instanciate Blocks
        for (int i = 0; i < m_Blocks.Length; i++)
        {
            var dgBlock = Object.Instantiate(m_DailyGiftBlock, transform.parent);
            m_Blocks[i] = dgBlock;
            dgBlock.transform.SetSiblingIndex(siblingIndex + i);

            int day = i + 1;
            bool isCurrentDay = (m_CurrentDay == day);
            if (isCurrentDay)
            {
                m_RewardAmount = dailyGiftRewards[i];
            }

            if (day >= m_CurrentDay)
                dgBlock.SetDay(day, dailyGiftRewards[i],
                    isCurrentDay, (hasLockedSecretSkin && day == lastDay));
            else
                dgBlock.SetClaimedDay(day, dailyGiftRewards[i]);
        }

        // Example: with 7 rewards and a locked secret skin, day 7 is the secret ball, while on day
        // 3 the press gives a gem reward.
        m_IsSecretBall = hasLockedSecretSkin && (m_CurrentDay == lastDay);
    }

    public override void OnButtonPressed(int index)
    {
        if (m_IsSecretBall)
        {
            SingletonMB<SkinManager>.Instance.UnlockSecretSkin();
            return;
        }

        // Not Secret
        var curMgr = SingletonMB<CurrencyView>.Instance;
        curMgr.SetCurrencyCount(SingletonMB<GameManager>.Instance.currencyCount, false);
        m_GemRewardPopup.SetAmount(m_RewardAmount);

        SingletonMB<PopupView>.Instance.QueuePopup(m_GemRewardPopup);
    }

    public override void OnClose(PopupView popupView)
    {
        foreach (var block in m_Blocks)
            Object.Destroy(block.gameObject);

        m_Blocks = null;
    }
}
