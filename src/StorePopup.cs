/*
 * Fills the shared popup with store buttons placed just below its text: an optional restore
 * button, an optional no-ads button, then one button per gem pack. Buttons are created on the
 * first initialization and kept in m_Blocks, then reused and turned back on for later shows and
 * hidden on close. Buying no-ads closes the popup and shows success or failure. It then removes
 * and destroys the purchase buttons, so later shows list only packs.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

[System.Serializable]
public class StorePopup : Popup, ISerializationCallbackReceiver
{
    [SerializeField] Button m_RestorePurchasePrefab;
    [SerializeField] Button m_NoAdsPrefab;

    [SerializeField]
    [UnityEngine.Serialization.FormerlySerializedAs("m_GemPack")]
    Button m_GemPackPrefab;
    [SerializeField] NoAdsPopup m_NoAdsPopup;

    GemPack[] m_Packs;

    List<Button> m_Blocks;
    Button m_RestorePurchaseBtn;
    Button m_NoAdsBtn;
    bool m_ButtonsInitialized;

    /// <summary>
    /// Call before the first show, since the number of slots is fixed from this array at that
    /// point.
    /// </summary>
    public void SetPacks(GemPack[] packs)
    {
        m_Packs = packs;
    }

    public override void OnInitialize(PopupView popupView)
    {
        var transform = popupView.textUI.transform;
        int siblingIndex = transform.GetSiblingIndex() + 1;
        int idx = 0;

        // instantiate needed blocks
        if (m_Blocks == null)
        {
            // Example: 3 packs with no-ads not yet bought gives 4 slots, one for no-ads and three
            // for packs.
            int amount = m_Packs.Length;
            // Read only when the slots are first created, so a no-ads purchase made elsewhere
            // later does not change the slot count.
            bool noAdsBought = SingletonMB<AdsManager>.Instance.hasBoughtNoAds;
            if (!noAdsBought)
                amount += 1;

            m_Blocks = new List<Button>(amount);
            for (int i = 0; i < amount; i++)
                m_Blocks.Add(null);
        }
        else
        {
            for (int i = 0; i < m_Blocks.Count; i++)
                m_Blocks[i].gameObject.SetActive(true);
        }

        // Perform IAP-spe test because else condition can activate same button twice
        if (m_Blocks.Count == m_Packs.Length + 2)
        {
            // Fills the slot on first use and reuses the existing button after that.
            m_RestorePurchaseBtn = m_Blocks[idx] ?? (m_Blocks[idx] = UnityEngine.Object.Instantiate(m_RestorePurchasePrefab, transform.parent));
            // m_ButtonsInitialized stops listeners and pack info from being added again when
            // buttons are reused.
            if(!m_ButtonsInitialized)
                m_RestorePurchaseBtn.onClick.AddListener(ShowRestorePurchasePopup);
            m_RestorePurchaseBtn.transform.SetSiblingIndex(siblingIndex + idx);
            ++idx;
        }

        // With one spare slot, the first slot holds no-ads and the packs start at index 1.
        if (m_Blocks.Count > m_Packs.Length)
        {
            m_NoAdsBtn = m_Blocks[idx] ?? (m_Blocks[idx] = UnityEngine.Object.Instantiate(m_NoAdsPrefab, transform.parent));
            if (!m_ButtonsInitialized)
            {
                m_NoAdsBtn.onClick.AddListener(() =>
                {
                    SingletonMB<AdsManager>.Instance.BuyNoAds(NoAdsPurchaseCallback);
                });
            }
            m_NoAdsBtn.transform.SetSiblingIndex(siblingIndex + idx);
            ++idx;
        }

        // Setup buttons according to packs
        foreach (var pack in m_Packs)
        {
            var packBtn = m_Blocks[idx] ?? (m_Blocks[idx] = UnityEngine.Object.Instantiate(m_GemPackPrefab, transform.parent));
            if (!m_ButtonsInitialized)
            {
                packBtn.GetComponent<GemPackButton>().SetInfo(pack);
            }
            // Reordering on each show keeps the buttons in slot order right after the text.
            packBtn.transform.SetSiblingIndex(siblingIndex + idx);

            idx++;
        }

        m_ButtonsInitialized = true;
    }

    public void OnBeforeSerialize()
    {
    }
    public void OnAfterDeserialize()
    {
        text = null;
    }

    public override void OnClose(PopupView popupView)
    {
        // Buttons are hidden, not destroyed, so the next OnInitialize turns them back on.
        for (int i = 0; i < m_Blocks.Count; i++)
            m_Blocks[i].gameObject.SetActive(false);
    }

    void NoAdsPurchaseCallback(bool result)
    {
        var poMgr = SingletonMB<PopupView>.Instance;
        poMgr.Close();

        if (result)
        {
            m_NoAdsPopup.SetInitialState(NoAdsPopup.State.Purchased);
            m_NoAdsPopup.Show();
        }
        else
        {
            // Show purchase failed popup
            poMgr.ShowSimplePopup(SingletonMB<LocalizationManager>.Instance.GetLocalizedString(LocalizationKey.Popup_PurchaseFailed));
        }

        // Remove NoAds buttons
        if (m_RestorePurchaseBtn != null)
            m_Blocks.Remove(m_RestorePurchaseBtn);
        // After removal m_Blocks holds only pack buttons, so on the next show the count check
        // skips the no-ads slot and the packs start at index 0.
        m_Blocks.Remove(m_NoAdsBtn);
        if (m_RestorePurchaseBtn != null)
            UnityEngine.Object.Destroy(m_RestorePurchaseBtn.gameObject);
        UnityEngine.Object.Destroy(m_NoAdsBtn);
    }

    void ShowRestorePurchasePopup()
    {
        m_NoAdsPopup.SetInitialState(NoAdsPopup.State.Restoring);
        SingletonMB<PopupView>.Instance.Close();
        m_NoAdsPopup.Show();
    }
}
