using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Handles all skins (creation, unlock, avaliablility, rarity...).
/// </summary>
public class SkinManager : SingletonMB<SkinManager>
{
    /// <summary>
    /// Folder under a Resources directory; Init loads every SkinData asset found there.
    /// </summary>
    private const string c_SkinPath = "Skins/Datas";

    public GachaPopup m_GachaPopup = null;
    public AudioClip m_GachaSound = null;

    /// <summary>
    /// Minimum number of steps in the gacha roll.
    /// </summary>
    public int minGachaStep;
    /// <summary>
    /// Maximum number of steps in the gacha roll.
    /// </summary>
    public int maxGachaStep;

    /// <summary>
    /// Delay between each frames in the gacha roll, first value.
    /// </summary>
    public float minGachaDelay;
    /// <summary>
    /// Delay between each frames in the gacha roll, last value.
    /// </summary>
    public float maxGachaDelay;

    /// <summary>
    /// Filled once by Init and split by rarity, so each loaded skin lands in exactly one of these
    /// lists.
    /// </summary>
    private List<SkinData> m_GachaSkinDatas = null;
    private List<SkinData> m_SecretSkinDatas = null;
    private List<SkinData> m_SocialSkinDatas = null;
    /// <summary>
    /// Reused between gacha rolls so the locked-skin list is not reallocated on every purchase.
    /// </summary>
    private List<SkinData> m_CachedLockedSkins = null;

    private bool m_IsInitialized = false;

    [SerializeField]
    [Tooltip("Debug only: skip gacha animation")]
    private bool m_NoRoll = false;

    public List<SkinData> gachaSkinDatas { get { return m_GachaSkinDatas; } }
    public List<SkinData> secretSkinDatas { get { return m_SecretSkinDatas; } }
    public List<SkinData> levelSkinDatas { get; private set; }
    public List<SkinData> socialSkinDatas { get { return m_SocialSkinDatas; } }

    internal bool noRoll { get { return m_NoRoll; } set { m_NoRoll = value; } }

    /// <summary>
    /// Init is also public so other code can force loading before Awake; the flag makes any second
    /// call do nothing.
    /// </summary>
    void Awake()
    {
        Init();
    }

    public void Init()
    {
        if(m_IsInitialized)
        {
            return;
        }
        m_IsInitialized = true;

        // Random.Range with ints excludes its upper bound, so max must exceed min by at least one.
        // Example: min 10 and max 10 becomes max 11, and every roll then takes 10 steps.
        maxGachaStep = Mathf.Max(minGachaStep + 1, maxGachaStep);

        SkinData[] skins = Resources.LoadAll<SkinData>(c_SkinPath);

        m_GachaSkinDatas = new List<SkinData>(skins.Length);
        m_SecretSkinDatas = new List<SkinData>(skins.Length);
        m_SocialSkinDatas = new List<SkinData>(skins.Length);
        levelSkinDatas = new List<SkinData>(skins.Length);
        
        for (int i = 0; i < skins.Length; i++)
        {
            // Any rarity not listed here falls through to the gacha pool.
            switch(skins[i].Rarity)
            {
                case SkinRarity.Secret:
                    m_SecretSkinDatas.Add(skins[i]);
                    break;
                case SkinRarity.Social:
                    m_SocialSkinDatas.Add(skins[i]);
                    break;
                case SkinRarity.Level:
                    levelSkinDatas.Add(skins[i]);
                    break;
                case SkinRarity.Common:
                case SkinRarity.Rare:
                case SkinRarity.Epic:
                default:
                    m_GachaSkinDatas.Add(skins[i]);
                    break;
            }

            // Because the default value is 'false', we don't have too look - only unlock if necessary
            if(skins[i].UnlockedAtStart)
            {
                // Skins flagged to start unlocked are written to the save on every launch, after
                // being sorted into their list.
                SaveManager.Instance.UnlockSkin(skins[i].Name, true);
            }
        }

        // Capacity was sized for all skins; trimming releases the unused slots in each per-rarity
        // list.
        m_GachaSkinDatas.TrimExcess();
        m_SecretSkinDatas.TrimExcess();
        m_SocialSkinDatas.TrimExcess();
        levelSkinDatas.TrimExcess();
    }

    /// <summary>
    /// Reads the save on each call with no caching, so the count reflects unlocks made since Init.
    /// </summary>
    public int GetSecretLockedSkinCount()
    {
        int count = 0;

        for (int i = 0; i < m_SecretSkinDatas.Count; i++)
        {
            if (!SaveManager.Instance.IsSkinUnlocked(m_SecretSkinDatas[i].Name))
            {
                count++;
            }
        }

        return count;
    }

    public int GetGachaLockedSkinCount()
    {
        int count = 0;

        for (int i = 0; i < m_GachaSkinDatas.Count; i++)
        {
            if (!SaveManager.Instance.IsSkinUnlocked(m_GachaSkinDatas[i].Name))
            {
                count++;
            }
        }

        return count;
    }

    /// <summary>
    /// A passed list is cleared and refilled so callers can reuse a buffer; a new list is made only
    /// for null.
    /// </summary>
    public List<SkinData> GetGachaLockedSkins(List<SkinData> lockedSkinDatas = null)
    {
        if (lockedSkinDatas == null)
        {
            lockedSkinDatas = new List<SkinData>();
        }

        lockedSkinDatas.Clear();

        for (int i = 0; i < m_GachaSkinDatas.Count; i++)
        {
            if (!SaveManager.Instance.IsSkinUnlocked(m_GachaSkinDatas[i].Name))
            {
                lockedSkinDatas.Add(m_GachaSkinDatas[i]);
            }
        }

        return lockedSkinDatas;
    }

    /// <summary>
    /// Searches social, gacha, secret, then level skins, and the first match wins, so a name
    /// repeated across lists resolves to the earlier list. Logs an error and returns null when no
    /// skin has the name.
    /// </summary>
    public SkinData GetSkinData(string _SkinName)
    {
        foreach (SkinData skin in m_SocialSkinDatas)
        {
            if (skin.Name.Equals(_SkinName))
            {
                return skin;
            }
        }

        foreach (SkinData skin in m_GachaSkinDatas)
        {
            if (skin.Name.Equals(_SkinName))
            {
                return skin;
            }
        }
        
        foreach (SkinData skin in m_SecretSkinDatas)
        {
            if(skin.Name.Equals(_SkinName))
            {
                return skin;
            }
        }

        foreach (SkinData skin in levelSkinDatas)
        {
            if (skin.Name.Equals(_SkinName))
            {
                return skin;
            }
        }

        Debug.LogError("Skin not found.");
        return null;
    }

    /// <summary>
    /// Unlock the specified skin.
    /// </summary>
    /// <param name="skinName">The name of the skin to unlock.</param>
    /// <param name="queuePopup">Flag indicating if we want to queue the popup or directly show it.</param>
    public void UnlockSkin(string skinName, bool queuePopup = false)
    {
        // Unlock the skin
        SaveManager.Instance.UnlockSkin(skinName, false);

        // Setup popup
        m_GachaPopup.SetData(GetSkinData(skinName), null, -1, -1);

        // Show (or queue) gacha popup on screen if necessary
        if (!queuePopup)
        {
            // The popup gets no roll list and -1 for steps and index, so it shows only this skin
            // rather than a roll.
            m_GachaPopup.Show();
        }
        else
        {
            PopupView.Instance.QueuePopup(m_GachaPopup);
        }
    }

    /// <summary>
    /// Starts the gacha to unlock a random skin.
    /// </summary>
    public void UnlockGachaSkin()
    {
        // Remove the amount of coins needed
        GameManager.Instance.AddCurrency(-GameManager.Instance.m_GatchaPrice);

        // Get all the locked skins
        m_CachedLockedSkins = GetGachaLockedSkins(m_CachedLockedSkins);

        // First shuffle the locked skins array
        for (int i = m_CachedLockedSkins.Count - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            SkinData swap = m_CachedLockedSkins[i];
            m_CachedLockedSkins[i] = m_CachedLockedSkins[j];
            m_CachedLockedSkins[j] = swap;
        }

        // Make the roll
        RollGacha(m_CachedLockedSkins);
    }

    /// <summary>
    /// Starts the gacha to unlock a random skin.
    /// </summary>
    public void UnlockSecretSkin()
    {
        // Secret unlocks are queued, so they wait behind any popup already on screen.
        RollGacha(GetSecretLockedSkins(), queuePopup:true);
    }


    /// <summary>
    /// The list must not be empty, since the index wraps modulo its count. The roll walks steps
    /// entries from index, and the skin it stops on is the one unlocked. Example: 5 skins, index 3,
    /// steps 4 gives (3 + 4 - 1) % 5 = 1. The unlock is saved before the popup shows.
    /// </summary>
    private void RollGacha(List<SkinData> elligibleSkins, bool queuePopup = false)
    {
        // Get amount of steps to do (have a minimum of 1 roll + the original skin)
        int steps = Random.Range(minGachaStep, maxGachaStep);

        // Get the last index
        int index = Random.Range(0, elligibleSkins.Count);

        // Unlock the skin
        SkinData unlockedSkinData = elligibleSkins[(index + steps - 1) % elligibleSkins.Count];
        SaveManager.Instance.UnlockSkin(unlockedSkinData.Name, false);

        // Setup popup
        m_GachaPopup.SetData(unlockedSkinData, m_NoRoll ? null : elligibleSkins, steps, index);

        // Show (or queue) gacha popup on screen if necessary
        if (!queuePopup)
        {
            m_GachaPopup.Show();
        }
        else
        {
            PopupView.Instance.QueuePopup(m_GachaPopup);
        }
    }


    /// <summary>
    /// Maps a rarity to its shop label; Level and unknown rarities fall back to the common label.
    /// </summary>
    public static string GetLocalizedRarityName(SkinRarity rarity)
    {
        LocalizationKey key;

        switch (rarity)
        {
            case SkinRarity.Common:
                key = LocalizationKey.BallzRushShop_CommonBall;
                break;
            case SkinRarity.Rare:
                key = LocalizationKey.BallzRushShop_RareBall;
                break;
            case SkinRarity.Epic:
                key = LocalizationKey.BallzRushShop_EpicBall;
                break;
            case SkinRarity.Secret:
                key = LocalizationKey.BallzRushShop_SecretBall;
                break;
            case SkinRarity.Social:
                key = LocalizationKey.BallzRushShop_SocialBall;
                break;
            default:
                key = LocalizationKey.BallzRushShop_CommonBall;
                break;
        }
        
        return LocalizationManager.Instance.GetLocalizedString(key);
    }

    private List<SkinData> GetSecretLockedSkins()
    {
        return GetLockedSkins(SkinRarity.Secret);
    }

    /// <summary>
    /// Always returns a new list; any rarity other than Secret or Level reads the gacha list.
    /// </summary>
    private List<SkinData> GetLockedSkins(SkinRarity rarity)
    {
        List<SkinData> lockedSkinDatas = new List<SkinData>();
        List<SkinData> skinDatas;

        switch (rarity)
        {
            case SkinRarity.Secret:
                skinDatas = m_SecretSkinDatas;
                break;
            case SkinRarity.Level:
                skinDatas = levelSkinDatas;
                break;
            default:
                skinDatas = m_GachaSkinDatas;
                break;
        }
        
        for (int i = 0; i < skinDatas.Count; i++)
        {
            if (!SaveManager.Instance.IsSkinUnlocked(skinDatas[i].Name))
            {
                lockedSkinDatas.Add(skinDatas[i]);
            }
        }

        return lockedSkinDatas;
    }

}
