/*
 * Shows the player's currency, capped for display at m_MaxCurrencyDisplayAmount, and opens the
 * store popup when its button is used. Awake subscribes to the game manager's mode changes. In
 * GAME mode the plus icon is hidden and ShowStorePopup does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class CurrencyView : SingletonMB<CurrencyView>
{
    public Text m_CurrencyCount;
    public Image m_PlusIcon;
    public Tweener_Scale m_ScaleTweener;
    public int m_MaxCurrencyDisplayAmount = 99999;

    bool m_IsBtnDisabled;

    void Awake()
    {
        m_CurrencyCount.text = Mathf.Min(m_MaxCurrencyDisplayAmount, SingletonMB<GameManager>.Instance.currencyCount).ToString();
        SingletonMB<GameManager>.Instance.onGameModeChanged += OnGameModeChanged;
    }

    void OnGameModeChanged(GameMode _GameMode)
    {
        if(_GameMode == GameMode.GAME)
        {
            m_PlusIcon.enabled = false;
            m_IsBtnDisabled = true;
        }
        else
        {
            m_PlusIcon.enabled = true;
            m_IsBtnDisabled = false;
        }
    }

    public void SetCurrencyCount(int _Count, bool _Effect)
    {
        // Only the displayed number is capped: a count of 123456 with the default cap shows as
        // 99999.
        _Count = Mathf.Min(m_MaxCurrencyDisplayAmount, _Count);
        m_CurrencyCount.text = _Count.ToString();
        if (_Effect)
        {
            m_ScaleTweener.Play();
        }
    }

    public void ShowStorePopup()
    {
        if(m_IsBtnDisabled)
        {
            return;
        }
        SingletonMB<IapManager>.Instance.ShowPopup();
    }
}
