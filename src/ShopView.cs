/*
 * Runs the skin shop screen. Awake builds one SkinView per gacha skin, sorted and sorted into
 * rarity containers, plus one per secret skin, then wires the scene's level and social balls. Each
 * entry's click plays a sound and calls SelectSkin by name. Locked social balls are unlocked
 * there, and other skins are applied to the player only if already unlocked. RefreshButtons keeps
 * the gacha button and every entry's lock state in line with save data. It must run after any
 * unlock, as LaunchGatcha and OnSocialBall do.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShopView : SingletonMB<ShopView>
{
    public Button m_GatchaButton;
    public Button m_ReturnButton;
    public Tweener_Scale m_GatchaTweenerScale;

    public AudioClip m_ItemButtonSound;
    public Text m_GatchaPriceText;

    public RectTransform m_Outline;
    public SkinView m_SkinItemPrefab;

    public ScrollRect m_ScrollRect;

    // Socials
    public SkinView m_FacebookBall;
    public SkinView m_InstagramBall;
    public SkinView m_YouTubeBall;
    public SkinView m_TwitterBall;

    // Levels
    public SkinView[] m_LevelBalls;

    // Containers
    public RectTransform m_CommonContainer;
    public RectTransform m_RareContainer;
    public RectTransform m_EpicContainer;
    public RectTransform m_SecretContainer;
    public RectTransform m_LevelContainer;

    public Color[] m_RarityColors;

    List<SkinView> m_Skins;

    private RectTransform m_GatchaButtonTransform;
    private Vector2 m_ScrollPosition;
    private Color m_ActiveColor;
    private Image m_GatchaPriceImage;
    private bool m_IsGridInit;

    private void Awake()
    {
        m_GatchaButtonTransform = m_GatchaButton.GetComponent<RectTransform>();
        m_GatchaPriceText.text = GameManager.Instance.m_GatchaPrice.ToString();
        // Gacha price tint used while a pull is affordable.
        m_ActiveColor = new Color(0.11764706f, 0.40392157f, 0.67058825f, 1);

        m_GatchaPriceImage = m_GatchaButton.GetComponent<Image>();

        // Skin data must be loaded before InitSkins reads the gacha and secret lists.
        SkinManager.Instance.Init();

        InitSkins();
    }

    private void InitSkins()
    {
        m_Skins = new List<SkinView>();
        SkinData[] gachaSkins = SkinManager.Instance.gachaSkinDatas.ToArray();
        SkinDataComparer comparer = new SkinDataComparer();
        // Sorted with SkinDataComparer before placement, so sibling order inside each container
        // follows the comparer, apart from the moves to the front below.
        System.Array.Sort(gachaSkins, comparer);

        for (int i = 0; i < gachaSkins.Length; i++)
        {
            SkinData data = gachaSkins[i];
            RectTransform container = null;
            // A rarity other than the three listed leaves container null, and that view is
            // instantiated without a parent.
            switch (data.Rarity)
            {
                case SkinRarity.Common:
                    container = m_CommonContainer;
                    break;
                case SkinRarity.Rare:
                    container = m_RareContainer;
                    break;
                case SkinRarity.Epic:
                    container = m_EpicContainer;
                    break;
            }

            m_Skins.Add(CreateSkinView(container, data));
        }

        List<SkinData> secrets = SkinManager.Instance.secretSkinDatas;
        for (int i = 0; i < secrets.Count; i++)
        {
            m_Skins.Add(CreateSkinView(m_SecretContainer, secrets[i]));
        }


        for (int i = 0; i < m_LevelBalls.Length; ++i)
        {
            // Level balls take icon and rarity color from skin data named by m_DataName; social
            // balls keep what the scene gave them.
            ManualBallInit(m_LevelBalls[i], true);
        }

        ManualBallInit(m_FacebookBall);
        ManualBallInit(m_InstagramBall);
        ManualBallInit(m_YouTubeBall);
        ManualBallInit(m_TwitterBall);
    }

    private void ManualBallInit(SkinView ball, bool loadDataFromName = false)
    {
        if (loadDataFromName)
        {
            SkinData data = SkinManager.Instance.GetSkinData(ball.m_DataName);
            ball.m_Icon.texture = data.Texture;
            ball.m_Background.color = m_RarityColors[(int)data.Rarity];
        }
        ball.gameObject.SetActive(true);
        Button button = ball.GetComponent<Button>();
        // Two listeners, in order: click sound, then selection by the ball's data name.
        button.onClick.AddListener(() =>
        {
            SoundManager.Instance.PlaySingle(m_ItemButtonSound, true);
        });
        button.onClick.AddListener(() =>
        {
            SelectSkin(ball.m_DataName);
        });
        // Manually placed balls join m_Skins, so refresh, outline lookup and selection treat them
        // like generated entries.
        m_Skins.Add(ball);
    }

    private SkinView CreateSkinView(Transform _Parent, SkinData _SkinData)
    {
        SkinView sView = Instantiate(m_SkinItemPrefab, _Parent);
        sView.m_DataName = _SkinData.Name;
        sView.m_Icon.texture = _SkinData.Texture;
        // The rarity enum value indexes m_RarityColors directly, so the array needs one color per
        // rarity in enum order.
        sView.m_Background.color = m_RarityColors[(int)_SkinData.Rarity];

        Button button = sView.GetComponent<Button>();
        button.onClick.AddListener(() =>
        {
            SoundManager.Instance.PlaySingle(m_ItemButtonSound, true);
        });
        button.onClick.AddListener(() =>
        {
            SelectSkin(_SkinData.Name);
        });

        // Skins unlocked from the start move to the front of their container, ahead of the sorted
        // order.
        if (_SkinData.UnlockedAtStart)
        {
            sView.transform.SetAsFirstSibling();
        }

        return sView;
    }

    public void InitView()
    {
        AdsManager.Instance.FetchRewardedVideo();
        MainCamera.Instance.ShopPreview(true);
        RefreshButtons();
        // The selection outline is placed one frame later by the coroutine rather than
        // immediately.
        StartCoroutine(WaitAndRefresh());
    }

    void OnDisable()
    {
        if (MainCamera.Instance != null)
        {
            MainCamera.Instance.ShopPreview(false);
        }
        // 1 is the top of a vertical ScrollRect, so the list reopens at the top.
        m_ScrollRect.verticalNormalizedPosition = 1.0f;
    }

    private IEnumerator WaitAndRefresh()
    {
        yield return null;
        RefreshOutline(Player.Instance.selectedSkin);
    }

    public void RefreshButtons()
    {
        // A pull is offered only while some gacha skin is still locked and gems cover the price.
        bool shopOk = SkinManager.Instance.GetGachaLockedSkinCount() > 0 && GameManager.Instance.currencyCount >= GameManager.Instance.m_GatchaPrice;

        m_GatchaButton.interactable = shopOk;
        m_GatchaPriceImage.color = shopOk ? m_ActiveColor : m_GatchaButton.colors.disabledColor;
        m_GatchaPriceText.color = shopOk ? Color.white : m_GatchaButton.colors.disabledColor;

        if (shopOk)
            m_GatchaTweenerScale.Play();
        else
            m_GatchaTweenerScale.Stop();

        // Refresh enables only unlocked buttons; the social balls sit in m_Skins too, and are
        // refreshed again below with their buttons forced back on, so they stay clickable while
        // locked.
        for (int i = 0; i < m_Skins.Count; ++i)
        {
            m_Skins[i].Refresh();
        }
        // refresh social balls
        m_FacebookBall.Refresh();
        m_FacebookBall.GetComponent<Button>().enabled = true;
        m_InstagramBall.Refresh();
        m_InstagramBall.GetComponent<Button>().enabled = true;
        m_YouTubeBall.Refresh();
        m_YouTubeBall.GetComponent<Button>().enabled = true;
        m_TwitterBall.Refresh();
        m_TwitterBall.GetComponent<Button>().enabled = true;
    }

    public void LaunchGatcha()
    {
        // Unlocking happens in SkinManager; RefreshButtons then updates lock icons and may disable
        // the button if no locked gacha skin remains or gems fall short.
        SkinManager.Instance.UnlockGachaSkin();

        RefreshButtons();
        SoundManager.Instance.PlayButtonSound();
    }

    public void Update()
    {
        // Escape is ignored while a popup is open.
        if (Input.GetKeyDown(KeyCode.Escape) && !PopupView.Instance.IsActive())
        {
            ReturnToMainMenu();
        }
    }

    public void ReturnToMainMenu()
    {
        GameManager.Instance.ChangeMode(GameMode.MAIN_MENU);
        gameObject.SetActive(false);
        SoundManager.Instance.PlayButtonSound();
    }

    /// <summary>
    /// Same enum-to-index rule as the views use for their backgrounds.
    /// </summary>
    public Color GetRarityColor(SkinRarity rarity) => m_RarityColors[(int)rarity];

    int GetUnlockCount()
    {
        int unlockCount = 0;

        for (int i = 0; i < m_Skins.Count; ++i)
        {
            if (m_Skins[i].unlocked)
            {
                ++unlockCount;
            }
        }

        return unlockCount;
    }

    void RefreshOutline(string _SkinName)
    {
        // Moves the outline to the first entry with a matching name; an unknown name leaves it
        // where it was.
        for (int i = 0; i < m_Skins.Count; ++i)
        {
            if (m_Skins[i].m_DataName.Equals(_SkinName))
            {
                RefreshOutline(m_Skins[i]);
                return;
            }
        }
    }

    void RefreshOutline(SkinView _SkinView)
    {
        // The outline is reparented to the chosen entry and centered on it, so it moves with that
        // entry as the list scrolls.
        m_Outline.SetParent(_SkinView.GetComponent<RectTransform>());
        m_Outline.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Social balls unlock on click and are then selected; other names select the first matching
    /// entry, and an unmatched name does nothing.
    /// </summary>
    public void SelectSkin(string _SkinName)
    {
        // special: social socialBall
        if (_SkinName.Equals(m_FacebookBall.m_DataName))
        {
            UnlockSkin(m_FacebookBall);
            return;
        }
        if (_SkinName.Equals(m_InstagramBall.m_DataName))
        {
            UnlockSkin(m_InstagramBall);
            return;
        }
        if (_SkinName.Equals(m_YouTubeBall.m_DataName))
        {
            UnlockSkin(m_YouTubeBall);
            return;
        }
        if (_SkinName.Equals(m_TwitterBall.m_DataName))
        {
            UnlockSkin(m_TwitterBall);
            return;
        }

        // otherwise:
        for (int i = 0; i < m_Skins.Count; ++i)
        {
            if (_SkinName.Equals(m_Skins[i].m_DataName))
            {
                SelectSkin(m_Skins[i]);
                return;
            }
        }
    }

    private void UnlockSkin(SkinView skin)
    {
        // The unlock is written to save data before Refresh, which reads the lock state from
        // there.
        SaveManager.Instance.UnlockSkin(skin.m_DataName, false);
        skin.Refresh();
        SelectSkin(skin);
    }

    private void SelectSkin(SkinView _SkinView)
    {
        // Clicks on locked entries do nothing, so only unlocked skins reach the player.
        if (!_SkinView.unlocked) return;

        SkinData iData = SkinManager.Instance.GetSkinData(_SkinView.m_DataName);
        Player.Instance.ApplySkin(iData);
        RefreshOutline(_SkinView);
    }

    public void OnRewardedVideoButton()
    {
        // When ShowRewardedVideo returns false a localized failure popup is shown; the button
        // sound plays either way.
        if (!AdsManager.Instance.ShowRewardedVideo(GameManager.Instance.shopVideoReward))
        {
            PopupView.Instance.ShowSimplePopup(LocalizationManager.Instance.GetLocalizedString(LocalizationKey.Popup_VideoFailed));
        }

        SoundManager.Instance.PlayButtonSound();
    }

    public void OnScroll(Vector2 _ScrollPosition)
    {
        m_ScrollPosition = _ScrollPosition;
    }

    public void OnSocialBall(string dataName)
    {
        // Only the first call for a skin unlocks it and opens a page; later calls return here.
        if (SaveManager.Instance.IsSkinUnlocked(dataName)) return;

        SkinManager.Instance.UnlockSkin(dataName, false);
        RefreshButtons();

        // Other names still unlock and refresh but open no page.
        switch (dataName)
        {
            case "Facebook":
                ViralityManager.Instance.OpenFacebookPage();
                break;
            case "Insta":
                ViralityManager.Instance.OpenInstagramPage();
                break;
            case "Twitter":
                ViralityManager.Instance.OpenTwitterPage();
                break;
            case "YouTube":
                ViralityManager.Instance.OpenYouTubePage();
                break;
        }
    }
}
