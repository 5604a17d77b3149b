/*
 * Builds and drives the achievements screen. At start it instantiates one item view per
 * achievement level, splits the items into an in-progress list and a completed list under separate
 * transforms, and sizes the tab selector and sliding panel. Claim asks the progression manager to
 * claim rewards, measures the currency and player-level change, and passes both to Refresh.
 * Refresh moves newly claimed items to the completed list, puts completed-but-unclaimed items on
 * top, resets tabs and scroll positions, and hands the rewards to the popup. ShowCompleted and
 * ShowInProgress slide the panel through the Move coroutine, and m_CanSwitch marks whether a slide
 * is running. StartInternal and Refresh are Conditional on PROGRESSION, so without that symbol
 * every call to them is dropped and the item lists stay null.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

using Object = UnityEngine.Object;
using System.Collections;
using System.Diagnostics;

public class AchievementView : SingletonMB<AchievementView>
{
    public Transform ContentTransform;
    public Transform CompletedTransform;
    public AchievementItemView AchievementPrefab;
    public RectTransform SlidingPanel;
    public Button m_ClaimButton;
    public RectTransform m_Selection;
    public RectTransform m_HeaderRect;
    public RectTransform CompletedPanel;
    public ScrollRect m_InProgressRect;
    public ScrollRect m_CompletedRect;
    public LevelView LevelView;

    /// <summary>
    /// Items whose level is not yet claimed; Refresh removes entries from here as they become
    /// claimed and appends them to m_CompletedItems.
    /// </summary>
    List<AchievementItemView> m_InProgressItems;
    List<AchievementItemView> m_CompletedItems;
    GemRewardPopup m_GemRewardPopup = new GemRewardPopup();
    /// <summary>
    /// False while a Move coroutine is running; ShowCompleted, ShowInProgress and ReturnToMainMenu
    /// read it to decide whether m_Coroutine must be stopped first.
    /// </summary>
    bool m_CanSwitch = true;
    Color m_ClaimButtonColor;
    Coroutine m_Coroutine;

    void Awake()
    {
        StartInternal();
    }

    [Conditional("PROGRESSION")]
    void StartInternal()
    {
        IList<AchievementData> datas = SingletonMB<ProgressionManager>.Instance.GetAchievements();

        m_InProgressItems = new List<AchievementItemView>();
        m_CompletedItems = new List<AchievementItemView>();

        // Builds every achievement's levels breadth-first, so all level-0 items come before any
        // level-1 item. finishedCount counts achievements with no entry at this level, and the loop ends
        // once it reaches datas.Count; with an empty list the body never runs.
        for (int level = 0, finishedCount = 0; finishedCount < datas.Count; level++)
        {
            finishedCount = 0;
            for (int i = 0; i < datas.Count; i++)
            {
                AchievementData data = datas[i];
                if (level >= data.Levels.Length)
                {
                    finishedCount++;
                    continue;
                }

                bool isClaimed = SingletonMB<ProgressionManager>.Instance.IsAchievementClaimed(data, level);
                Transform parent = isClaimed ? CompletedTransform : ContentTransform;
                AchievementItemView item = Object.Instantiate(AchievementPrefab, parent);
                item.Init(data, level);
                if(isClaimed)
                {
                    m_CompletedItems.Add(item);
                }
                else
                {
                    m_InProgressItems.Add(item);
                }
            }
        }

        // Completed but unclaimed items are moved to the front one at a time, so the last such
        // item in list order ends up first: with [A,B,C] where A and C are completed, A moves
        // first and then C, giving [C,A,B].
        for (int i = 0; i < m_InProgressItems.Count; ++i)
        {
            m_InProgressItems[i].transform.localScale = Vector3.one;
            if (SingletonMB<ProgressionManager>.Instance.IsAchievementCompleted(m_InProgressItems[i].GetData(), m_InProgressItems[i].GetLevel()))
            {
                m_InProgressItems[i].transform.SetAsFirstSibling();
            }
        }
        
        // The sliding panel size needs to be correct at startup to keep their relative positions
        m_Selection.sizeDelta = new Vector2(m_HeaderRect.rect.width * 0.5f, m_Selection.sizeDelta.y);
        // This is the same x that ShowInProgress targets and Refresh restores.
        m_Selection.anchoredPosition = new Vector2(-m_Selection.sizeDelta.x * 0.5f, m_Selection.anchoredPosition.y);
        // Matching the completed panel's width to the sliding panel sets how far ShowCompleted
        // slides, since it targets minus that width.
        CompletedPanel.sizeDelta = new Vector2(SlidingPanel.rect.width, CompletedPanel.sizeDelta.y);
    }

    [Conditional("PROGRESSION")]
    public void Refresh(int gems = 0, int newLevel = 0)
    {
        var progressionManager = SingletonMB<ProgressionManager>.Instance;

        // Stepping i back after RemoveAt keeps the next item from being skipped: with [A,B,C] and
        // B claimed at i = 1, B is removed, i returns to 1 on the next pass and C is checked.
        for (int i = 0; i < m_InProgressItems.Count; ++i)
        {
            m_InProgressItems[i].Init(null, 0);
            // Claim state is read from the save data; a claimed item is reparented under the
            // completed content and moved between the two lists.
            if (SingletonMB<SaveManager>.Instance.GetAchievementClaimed(m_InProgressItems[i].GetData(), m_InProgressItems[i].GetLevel()))
            {
                m_InProgressItems[i].transform.SetParent(CompletedTransform);
                m_CompletedItems.Add(m_InProgressItems[i]);
                m_InProgressItems.RemoveAt(i);
                --i;
                continue;
            }

            if (progressionManager.IsAchievementCompleted(m_InProgressItems[i].GetData(), m_InProgressItems[i].GetLevel()))
            {
                m_InProgressItems[i].transform.SetAsFirstSibling();
            }
        }

        // The claim button is enabled only while the progression manager reports something
        // claimable.
        bool claimable = progressionManager.CanClaimAchievements();
        m_ClaimButton.interactable = claimable;

        // Returns the selector and sliding panel to the in-progress tab and scrolls both views to
        // the top, which is 1.0 in normalized position.
        m_Selection.anchoredPosition = new Vector2(-m_Selection.sizeDelta.x * 0.5f, m_Selection.anchoredPosition.y);
        SlidingPanel.anchoredPosition = new Vector2(0, SlidingPanel.anchoredPosition.y);
        m_CompletedRect.verticalNormalizedPosition = 1.0f;
        m_InProgressRect.verticalNormalizedPosition = 1.0f;

        // gems and newLevel default to 0 when Refresh is called without rewards.
        progressionManager.HandleProgressionRewards(m_GemRewardPopup, gems, newLevel);

        LevelView.Init();
    }

    public void Claim()
    {
        GameManager gm = SingletonMB<GameManager>.Instance;
        int currency = gm.currencyCount;
        // Currency and player level are sampled before and after claiming so that only the change
        // is passed on. Currency going from 100 to 150 passes 50 gems, and level going from 4 to 5
        // passes 5, while an unchanged level passes 0.
        int levelBefore = SingletonMB<SaveManager>.Instance.GetPlayerLevel();
         
        SingletonMB<ProgressionManager>.Instance.ClaimAchievements();

        int levelAfter = SingletonMB<SaveManager>.Instance.GetPlayerLevel();

        Refresh(gm.currencyCount - currency, levelAfter > levelBefore ? levelAfter : 0);
    }

    public void ReturnToMainMenu()
    {
        SingletonMB<GameManager>.Instance.ChangeMode(GameMode.MAIN_MENU);
        gameObject.SetActive(false);
        SingletonMB<SoundManager>.Instance.PlayButtonSound();
        // A running slide is stopped before the panel is snapped back to the in-progress position.
        if(!m_CanSwitch)
        {
            StopCoroutine(m_Coroutine);
        }

        SlidingPanel.anchoredPosition = new Vector2(0, SlidingPanel.anchoredPosition.y);
    }

    private void Update()
    {
        // Escape returns to the main menu only while no popup is active.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (!SingletonMB<PopupView>.Instance.IsActive())
            {
                ReturnToMainMenu();
            }
        }
    }
    public void ShowCompleted()
    {
        if (!m_CanSwitch)
        {
            StopCoroutine(m_Coroutine);
        }
        m_CompletedRect.verticalNormalizedPosition = 1.0f;
        // The selector goes to plus half its width, mirroring the in-progress position, and the
        // panel slides left by the completed panel's width.
        m_Coroutine = StartCoroutine(Move(m_Selection.sizeDelta.x * 0.5f, -CompletedPanel.sizeDelta.x));
    }
    public void ShowInProgress()
    {
        if (!m_CanSwitch)
        {
            StopCoroutine(m_Coroutine);
        }
        m_InProgressRect.verticalNormalizedPosition = 1.0f;
        m_Coroutine = StartCoroutine(Move(-m_Selection.sizeDelta.x * 0.5f, 0));
    }

    /// <summary>
    /// Each frame lerps from the current position toward the target, with t equal to the seconds
    /// elapsed so far. Early frames therefore move little and later frames cover most of what
    /// remains. Once about one second of deltaTime has added up, both positions are snapped exactly
    /// to their targets and m_CanSwitch becomes true again.
    /// </summary>
    IEnumerator Move(float selection, float panel)
    {
        float time = 0.0f;
        m_CanSwitch = false;
        Vector2 selectionPos = m_Selection.anchoredPosition;
        Vector2 panelPos = SlidingPanel.anchoredPosition;
        while (time < 1.0f)
        {
            selectionPos.x = Mathf.Lerp(selectionPos.x, selection, time);
            panelPos.x = Mathf.Lerp(panelPos.x, panel, time);
            m_Selection.anchoredPosition = selectionPos;
            SlidingPanel.anchoredPosition = panelPos;
            time += Time.deltaTime;
            yield return null;
        }
        selectionPos.x = selection;
        panelPos.x = panel;
        m_Selection.anchoredPosition = selectionPos;
        SlidingPanel.anchoredPosition = panelPos;
        m_CanSwitch = true;
    }
}
