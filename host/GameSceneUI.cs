/*
 * Builds the whole interface in code: BuildUI creates a canvas with a safe-area panel, then each
 * screen view under it with its labels, buttons and tweens, wiring each button straight to a
 * method of its view and storing the created parts in the view's fields. Link runs on the finished
 * scene, finds GameManager, IapManager, SkinManager and hidden objects with
 * FindObjectOfType(true), and fills their popups and prefabs, so both BuildUI and BuildWorld must
 * already have run. The helpers at the end all start from Rect and return what they made, so calls
 * nest, and views built with active false start hidden.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using K = LocalizationKey;

/// <summary>The canvas, the views with their buttons and prefabs (BuildUI), and the managers' references to them (Link).</summary>
public static partial class GameScene
{
    /// <summary>
    /// Gold is used for the gift's current day, the all-missions reward, the credits title and the
    /// last rarity color; green is the reached color of challenge rows and achievement items.
    /// </summary>
    static readonly Color s_Gold = new Color(1, 0.8f, 0.2f), s_Green = new Color(0.3f, 0.8f, 0.3f);

    static partial void BuildUI()
    {
        // The safe area is the canvas's child and the parent of every view but the transition
        // overlay; SetCanvasBounds is given both rects just below.
        RectTransform canvas = Rect("Canvas", null), safe = Rect("SafeArea", canvas);
        // Screen.width / 2 is integer division, so an odd width rounds down: 1081 gives 540.
        canvas.position = new Vector3(Screen.width / 2, Screen.height / 2);
        // Clicks on any button need both this GraphicRaycaster on the canvas and the EventSystem
        // added below.
        Add<GraphicRaycaster>(canvas.gameObject);
        SetCanvasBounds bounds = Add<SetCanvasBounds>(canvas.gameObject);
        bounds.canvas = canvas;
        bounds.panel = safe;
        Add<EventSystem>("EventSystem");
        // Made once and shared: the settings screen and the main menu both receive these same two
        // sprite instances.
        Sprite soundOn = new Sprite { name = "SoundOn" }, soundOff = new Sprite { name = "SoundOff" };

        ScoreView sv = UI<ScoreView>("Score", safe);
        sv.m_ScoreText = Label("ScoreText", sv.transform);
        sv.m_ScoreTextTransform = sv.m_ScoreText.rectTransform;

        CurrencyView cv = UI<CurrencyView>("Currency", safe);
        cv.m_CurrencyCount = Label("GemCount", cv.transform);
        // Not looping, so Tween never plays it from Start; it scales the gem count from 1.3 down
        // to 1.
        cv.m_ScaleTweener = Tween(cv.m_CurrencyCount, false, false, 1.3f, 1);
        // The store button's own Image is kept as the plus icon.
        cv.m_PlusIcon = Btn("StoreButton", cv.transform, cv.ShowStorePopup).GetComponent<Image>();

        // Created inactive, as are all screens except score, currency, main menu, notifications
        // and popup.
        HighscoreView hv = UI<HighscoreView>("Highscore", safe, false);
        Transform t = hv.transform;
        // At returns its argument, so the label is placed 300 above its anchor and stored in one
        // expression.
        hv.m_CurrentScore = At(Label("Score", t), 0, 300);
        hv.m_HighScore = Label("Best", t);
        // A RectTransform is a Component, so Tween accepts it; the NewBest group scales from 2 to
        // 1 and does not start on its own.
        hv.m_BestScoreTween = Tween(Rect("NewBest", t), false, false, 2, 1);
        // The NewBest heading is created before the score label that follows it in the same group.
        L(hv.m_BestScoreTween.transform, K.Label_NewBest);
        hv.m_NewBestScoreText = Label("NewBestScore", hv.m_BestScoreTween.transform);
        hv.m_ScoreAnimCurve = AnimationCurve.Linear(0, 0, 1, 1);
        hv.m_CrossPromoSquareAnchor = Rect("CrossPromoAnchor", t);
        Btn("RetryButton", t, hv.OnRetryButton, K.Label_Retry);
        Btn("MainMenuButton", t, hv.OnMainMenuButton);
        Btn("ShopButton", t, hv.OnShopButton, K.Label_Shop);
        // With label true, Badge adds a CLAIM label driven by ClaimActivator instead of the image
        // badge the main menu uses.
        Badge(Btn("MissionsButton", t, hv.OnProgressionButton), NotificationType.MISSION, true);
        Badge(Btn("AchievementsButton", t, hv.OnAchievementButton), NotificationType.ACHIEVEMENT, true);
        Btn("LeaderboardButton", t, hv.OnLeaderboardButton);
        // Looping and played from Start; only the button's GameObject is kept.
        hv.m_RewardedVideoButton = Tween(Btn("FreeGemsButton", t, hv.OnRewardedVideoButton, K.Label_FreeGems), true).gameObject;
        // Kept in a local so the price label can be created inside the button.
        Button gacha = Btn("GachaButton", t, hv.LaunchGatcha, K.Label_NewBall);
        hv.m_GatchaButton = Tween(gacha, true).gameObject;
        hv.m_GatchaButtonText = Label("GachaPrice", gacha.transform);
        hv.m_ShareTween = Tween(Btn("ShareButton", t, hv.OnShareButton, K.Label_Share), true);
        hv.m_RateButton = Tween(Btn("RateButton", t, hv.OnRateButton, K.Label_Rate), true).gameObject;
        // Inactive at first, 300 to the left of its anchor.
        hv.m_MissionBullet = At(UI<MissionBullet>("MissionBullet", t, false), -300, 0);

        SaveMeView sm = UI<SaveMeView>("SaveMe", safe, false);
        sm.m_GrowImage = UI<Image>("Countdown", sm.transform).rectTransform;
        // The countdown image is sized 40 wide by 400 tall.
        sm.m_GrowImage.sizeDelta = new Vector2(40, 400);
        Btn("SaveMeButton", sm.transform, sm.OnSaveMe, K.Label_SaveMe);

        // Inactive at build time; Link finds its TapDown only because it searches with
        // includeInactive set to true.
        GameObject tap = Rect("TapToContinue", safe, false).gameObject;
        Add<TapDown>(tap);
        L(tap.transform, K.Label_TapToContinue);
        HandSlider hand = UI<HandSlider>("Hand", tap.transform);
        Add<Image>(hand.gameObject);
        // The hand gets an Image, a duration of 1, an ease-in-out curve and an x range of -200 to
        // 200.
        hand.m_AnimDuration = 1;
        hand.m_AnimCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
        hand.m_MinMaxX = new Vector2(-200, 200);

        ShopView sh = UI<ShopView>("Shop", safe, false);
        t = sh.transform;
        L(t, K.Label_Shop);
        sh.m_GatchaButton = Btn("GachaButton", t, sh.LaunchGatcha, K.Label_NewBall);
        // Loops but playOnStart is false, so it does not run from Start.
        sh.m_GatchaTweenerScale = Tween(sh.m_GatchaButton, true, false);
        sh.m_GatchaPriceText = Label("GachaPrice", sh.m_GatchaButton.transform);
        Btn("FreeGemsButton", t, sh.OnRewardedVideoButton, K.Label_FreeGems);
        sh.m_ReturnButton = Btn("BackButton", t, sh.ReturnToMainMenu);
        sh.m_ItemButtonSound = Clip("SkinSelect", 0.2f);
        // Six colors, the last being the shared gold.
        sh.m_RarityColors = new[] { Color.white, new Color(0.2f, 0.5f, 1), new Color(0.6f, 0.2f, 0.9f), Color.black, new Color(0.3f, 0.5f, 0.9f), s_Gold };
        // Built with no parent and turned into a prefab, so the tile is a template, not a child of
        // the shop.
        sh.m_SkinItemPrefab = Prefab(Tile("SkinTile", null));
        sh.m_ScrollRect = Scroll("Scroll", t);
        sh.m_ScrollRect.onValueChanged.AddListener(sh.OnScroll);
        RectTransform content = sh.m_ScrollRect.content;
        // Created before any section, so the outline is the content's first child.
        sh.m_Outline = UI<Image>("Outline", content).rectTransform;
        // Each call adds a heading label and then an empty container, in call order, so the
        // content runs Common, Rare, Epic, Secret, Social, then Level.
        RectTransform Section(K key, string name)
        {
            L(content, key);
            return Rect(name, content);
        }
        sh.m_CommonContainer = Section(K.BallzRushShop_CommonBall, "CommonBalls");
        sh.m_RareContainer = Section(K.BallzRushShop_RareBall, "RareBalls");
        sh.m_EpicContainer = Section(K.BallzRushShop_EpicBall, "EpicBalls");
        sh.m_SecretContainer = Section(K.BallzRushShop_SecretBall, "SecretBalls");
        RectTransform social = Section(K.BallzRushShop_SocialBall, "SocialBalls");
        // The skin string is captured by the click lambda, so each tile reports its own name: the
        // Insta tile calls OnSocialBall("Insta").
        SkinView Social(string skin)
        {
            SkinView ball = Tile(skin + "Ball", social, skin);
            ball.GetComponent<Button>().onClick.AddListener(() => sh.OnSocialBall(skin));
            return ball;
        }
        sh.m_FacebookBall = Social("Facebook");
        sh.m_InstagramBall = Social("Insta");
        sh.m_TwitterBall = Social("Twitter");
        sh.m_YouTubeBall = Social("YouTube");
        sh.m_LevelContainer = Section(K.Label_LevelBalls, "LevelBalls");
        // Three tiles, LevelBronzeBall and so on, whose data names LevelBronze, LevelSilver and
        // LevelGold match the skins the level milestones in BuildWorld reward.
        sh.m_LevelBalls = System.Array.ConvertAll(new[] { "LevelBronze", "LevelSilver", "LevelGold" }, s => Tile(s + "Ball", sh.m_LevelContainer, s));

        MissionsView mv = UI<MissionsView>("Missions", safe, false);
        t = mv.transform;
        L(t, K.Label_Missions);
        mv.LevelView = Level(t);
        mv.ChallengeHolder = Rect("Challenges", t).gameObject;
        // The challenge row is a prefab built apart from the screen; the view holds it for later
        // copies.
        mv.ChallengeItemPrefab = ChallengeRow();
        GlobalMissionView gv = UI<GlobalMissionView>("AllMissions", t);
        L(gv.transform, K.Label_AllMissions);
        gv.m_Fill = Bar(gv.transform);
        gv.m_Text = Label("AllMissionsCount", gv.transform);
        gv.m_RewardBackground = UI<Image>("Reward", gv.transform);
        gv.m_RewardText = Label("AllMissionsReward", gv.m_RewardBackground.transform);
        gv.m_RewardAvailableColor = s_Gold;
        mv.m_ClaimBtn = Btn("ClaimButton", t, mv.Claim, K.Popup_Claim);
        Btn("BackButton", t, mv.ReturnToMainMenu);

        AchievementView av = UI<AchievementView>("Achievements", safe, false);
        t = av.transform;
        L(t, K.Label_Achievements);
        av.LevelView = Level(t);
        av.m_HeaderRect = Rect("Tabs", t);
        // As wide as the 1000-wide sliding panel the tabs switch between.
        av.m_HeaderRect.sizeDelta = new Vector2(1000, 100);
        Btn("InProgressTab", av.m_HeaderRect, av.ShowInProgress, K.Label_InProgress);
        Btn("CompletedTab", av.m_HeaderRect, av.ShowCompleted, K.Label_Completed);
        av.m_Selection = UI<Image>("Selection", av.m_HeaderRect).rectTransform;
        av.SlidingPanel = Rect("Panels", t);
        av.SlidingPanel.sizeDelta = new Vector2(1000, 1400);
        av.m_InProgressRect = List("InProgress", av.SlidingPanel);
        // The completed list sits one panel width, 1000, to the right of the in-progress list
        // inside the sliding panel.
        av.m_CompletedRect = At(List("Completed", av.SlidingPanel), 1000, 0);
        av.ContentTransform = av.m_InProgressRect.content;
        av.CompletedTransform = av.m_CompletedRect.content;
        // The cast holds because List builds the scroll rect through UI, whose object comes from
        // Rect.
        av.CompletedPanel = (RectTransform)av.m_CompletedRect.transform;
        av.AchievementPrefab = AchievementItem();
        av.m_ClaimButton = Btn("ClaimButton", t, av.Claim, K.Popup_Claim);
        Btn("BackButton", t, av.ReturnToMainMenu);

        SettingsView st = UI<SettingsView>("Settings", safe, false);
        t = st.transform;
        L(t, K.Label_Settings);
        Button sound = Btn("SoundButton", t, st.OnSoundButton);
        st.m_SoundImage = sound.GetComponent<Image>();
        st.m_SoundText = Label("SoundText", sound.transform);
        st.m_SoundOnSprite = soundOn;
        st.m_SoundOffSprite = soundOff;
        // Only the GameObject is kept for the no-ads and restore buttons.
        st.m_NoAdsButton = Btn("NoAdsButton", t, st.OnNoAdsButton, K.Label_NoAds).gameObject;
        st.m_RestorePurchaseBtn = Btn("RestoreButton", t, st.OnRefundButton, K.Label_RestorePurchases).gameObject;
        Btn("CreditsButton", t, st.OnCreditsButton, K.Label_Credits);
        Btn("RateButton", t, st.OnRateButton, K.Label_Rate);
        st.m_ShareButton = Btn("ShareButton", t, st.OnShareButton, K.Label_Share).gameObject;
        Btn("FacebookButton", t, st.OnFacebookButton);
        Btn("InstagramButton", t, st.OnInstagramButtom);
        Btn("TwitterButton", t, st.OnTwitterButton);
        Btn("YouTubeButton", t, st.OnYouTubeButton);
        Btn("BackButton", t, st.ReturnToMainMenu);
        // The settings' no-ads popup gets its title and sound; Link applies the same helper to the
        // store's own no-ads popup.
        NoAds(st.m_NoAdsPopup);
        // Pop returns the popup with its own type, so the names can be set on the result; one role
        // per line.
        Pop(st.m_CreditsPopup, K.Label_Credits).names = "Game design\nProgramming\nArt\nSound";
        st.m_CreditsPopup.titleColor = s_Gold;

        // Main menu, after the screens it slides away for (its buttons stay pressable then): its own raycaster, off while
        // the panels slide in; the authored panel positions are the off-screen ends.
        MainMenuView mm = UI<MainMenuView>("MainMenu", safe);
        mm.m_Raycaster = Add<GraphicRaycaster>(mm.gameObject);
        // The top panel is placed 1200 above its anchor and the bottom panel mirrors it at -1200.
        t = mm.m_TopPanel = At(Rect("TopPanel", mm.transform), 0, 1200);
        mm.m_BestScoreText = Label("BestScore", t);
        mm.m_LevelView = Level(t);
        mm.m_SoundImage = Btn("SoundButton", t, mm.OnSoundButton).GetComponent<Image>();
        mm.m_SoundOnSprite = soundOn;
        mm.m_SoundOffSprite = soundOff;
        Btn("SettingsButton", t, mm.OnSettingsButton);
        // The mission bullet sits 800 to the left and holds the missions button with its image
        // badge.
        mm.m_MissionBullet = At(Rect("MissionBullet", mm.transform), -800, 0);
        Badge(Btn("MissionsButton", mm.m_MissionBullet, mm.GoToProgressionMenu), NotificationType.MISSION);
        t = mm.m_BottomPanel = At(Rect("BottomPanel", mm.transform), 0, -1200);
        Btn("ShopButton", t, mm.GoToShopMenu, K.Label_Shop);
        Badge(Btn("AchievementsButton", t, mm.GoToAchievementMenu), NotificationType.ACHIEVEMENT);
        Btn("LeaderboardButton", t, mm.OpenLeaderboard);
        Btn("RateButton", t, mm.OnRateButton, K.Label_Rate);
        // The play button is the menu's own child, outside both sliding panels.
        mm.m_PlayButton = Btn("PlayButton", mm.transform, mm.PlayGame, K.Label_Play).gameObject;
        Add<PlayButtonView>(mm.m_PlayButton);

        // Notifications slide in from beyond the right edge: the hidden x, -5, is just off screen.
        NotificationView nv = At(UI<NotificationView>("Notifications", safe), Screen.width / 2 + 5, 0);
        // Notifications are stacked 150 apart, at y 700, 550 and 400, each 500 left of the root.
        GameNotification Note(string name, float y)
        {
            GameNotification n = At(UI<GameNotification>(name, nv.transform), -500, y);
            n.m_ObjectiveText = Label(name + "Text", n.transform);
            return n;
        }
        nv.m_MissionNotification = Note("MissionNotification", 700);
        nv.m_AchievementNotification = Note("AchievementNotification", 550);
        nv.m_LevelUpNotification = Note("LevelUpNotification", 400);

        // The shared popup: store and daily gift blocks go in after the text, in the same parent.
        PopupView pv = UI<PopupView>("Popup", safe);
        t = pv.transform;
        // Set assigns these fields by name rather than through direct assignment.
        Set(pv, "m_TitleText", Label("PopupTitle", t));
        Set(pv, "m_Text", Label("PopupText", t));
        // The two gaps bracket the gacha slot: gap 0 is created before it and gap 1 after, so the
        // children run title, text, gap, slot, gap, then the buttons.
        GameObject gap = Rect("GachaGap0", t).gameObject;
        RectTransform slot = Rect("GachaSlot", t);
        // The glow is created first, so the ball image is the later sibling and draws over it.
        UI<Image>("Glow", slot);
        UI<RawImage>("Ball", slot);
        Set(pv, "m_GachaSlot", slot);
        pv.m_GachaGaps = new[] { gap, Rect("GachaGap1", t).gameObject };
        var buttons = new Button[2];
        for (int i = 0; i < buttons.Length; i++)
        {
            // Copying i gives each lambda its own index; capturing i itself would make both
            // buttons call OnButtonPressed(2), its value after the loop.
            int index = i;
            buttons[i] = Button("PopupButton" + i, t, () => pv.OnButtonPressed(index));
            Label("PopupButtonText" + i, buttons[i].transform);
        }
        Set(pv, "m_Buttons", buttons);

        // Created last and straight under the canvas, outside the safe area, so it is the last
        // sibling and draws over every view.
        Image fade = UI<Image>("Transition", canvas);
        fade.color = Color.black;
        Add<TransitionView>(fade.gameObject).m_Background = fade;
    }

    static partial void Link()
    {
        // Every search here passes true so inactive objects are found too.
        GameManager gm = Object.FindObjectOfType<GameManager>(true);
        gm.m_TapToContinue = Object.FindObjectOfType<TapDown>(true).gameObject;
        // The gift block is built unparented and becomes a prefab at the end of the chain, handed
        // to the popup that Pop titles DailyGift with a single Claim button.
        DailyGiftBlock day = UI<DailyGiftBlock>("DailyGiftBlock", null);
        day.m_Background = Add<Image>(day.gameObject);
        day.m_DayBackground = UI<Image>("Day", day.transform);
        day.m_DayText = Label("DayText", day.m_DayBackground.transform);
        day.m_RewardAmount = Label("DayReward", day.transform);
        day.m_Check = UI<Image>("Check", day.transform).gameObject;
        day.m_SecretBall = UI<RawImage>("SecretBall", day.transform, false).gameObject;
        day.m_CurrentDayColor = s_Gold;
        Pop(gm.m_DailyGiftPopup, K.Label_DailyGift, K.Popup_Claim).m_DailyGiftBlock = Prefab(day);

        // The store popup is read from IapManager by field name and cast; Pop titles it before its
        // prefabs are set.
        StorePopup store = Pop((StorePopup)Serializer.Get(Object.FindObjectOfType<IapManager>(true), "m_StorePopup"), K.Label_Store);
        // Both prefabs get no click handler here.
        Set(store, "m_RestorePurchasePrefab", Prefab(Btn("RestoreButton", null, null, K.Label_RestorePurchases)));
        Set(store, "m_NoAdsPrefab", Prefab(Btn("NoAdsButton", null, null, K.Label_NoAds)));
        // A plain button carrying GemPackButton, which holds the button and its gem and price
        // labels, then made a prefab.
        Button buy = Button("BuyGemsButton", null);
        GemPackButton pack = Add<GemPackButton>(buy.gameObject);
        pack.button = buy;
        pack.gemAmount = Label("PackGems", buy.transform);
        pack.price = Label("PackPrice", buy.transform);
        Set(store, "m_GemPackPrefab", Prefab(buy));
        NoAds((NoAdsPopup)Serializer.Get(store, "m_NoAdsPopup"));

        GachaPopup roll = Pop(Object.FindObjectOfType<SkinManager>(true).m_GachaPopup, K.Label_NewBall, K.Popup_Claim);
        // The roll's body text key is the common-ball heading.
        roll.textLocId = K.BallzRushShop_CommonBall;
        Set(roll, "m_GachaSound", Clip("Gacha", 1));
        Set(roll, "m_TickSound", Clip("GachaTick", 0.05f));

        // The share picture's score: a canvas that only the (disabled) share camera draws.
        ShareView share = Object.FindObjectOfType<ShareView>(true);
        // With no ShareView in the scene, one is made under the object tagged ShareCamera, or at
        // the root when Unity's bool test finds no such object.
        if (share == null)
        {
            GameObject cam = GameObject.FindGameObjectWithTag("ShareCamera");
            share = UI<ShareView>("ShareCanvas", cam ? cam.transform : null);
        }
        // The score label is added only when missing, so an existing one is kept.
        if (share.m_ScoreText == null) share.m_ScoreText = Label("ShareScore", share.transform);
    }

    /// <summary>
    /// The element starts as a Rect object, which also receives the active flag; the added
    /// component is returned.
    /// </summary>
    static T UI<T>(string name, Transform parent, bool active = true) where T : Component
    {
        return Rect(name, parent, active).gameObject.AddComponent<T>();
    }

    static T At<T>(T c, float x, float y) where T : Component
    {
        ((RectTransform)c.transform).anchoredPosition = new Vector2(x, y);
        return c;
    }

    static T Prefab<T>(T c) where T : Component
    {
        // Engine.Prefab acts on the whole GameObject; the same component comes back so the call
        // can wrap a builder.
        Engine.Prefab(c.gameObject);
        return c;
    }

    /// <summary>
    /// The label's object is named after the key: K.Label_Shop gives a child called Label_Shop.
    /// </summary>
    static Text L(Transform parent, K key) { return Label(key.ToString(), parent, key); }

    static Button Btn(string name, Transform parent, UnityAction onClick, K key = K.None)
    {
        Button b = Button(name, parent, onClick);
        // K.None, the default, adds no label child, as for the Back and Leaderboard buttons.
        if (key != K.None) L(b.transform, key);
        return b;
    }

    /// <summary>Tweens that are only enabled and disabled loop and play from Start.</summary>
    static Tweener_Scale Tween(Component c, bool loop, bool playOnStart = true, float from = 1, float to = 1.1f)
    {
        Tweener_Scale tw = Add<Tweener_Scale>(c.gameObject);
        tw.m_Loop = loop;
        // A non-looping tween never plays from Start, whatever playOnStart says; from and to are
        // uniform scales, so the defaults pulse between 1 and 1.1.
        tw.m_PlayOnStart = loop && playOnStart;
        tw.m_From = Vector3.one * from;
        tw.m_To = Vector3.one * to;
        return tw;
    }

    /// <summary>A claimable-progression badge: an image on the main menu, a CLAIM label on the highscores.</summary>
    static void Badge(Button b, NotificationType type, bool label = false)
    {
        // The CLAIM label is named after its button, e.g. MissionsButtonClaim; the image badge is
        // always named Badge.
        GameObject g = label ? Label(b.name + "Claim", b.transform, K.Popup_Claim).gameObject : UI<Image>("Badge", b.transform).gameObject;
        if (label) Add<ClaimActivator>(g).Type = type;
        else Add<NotificationBadge>(g).Type = type;
    }

    /// <summary>A progress bar's fill: its right offset is the empty end that SetBulletFill starts from.</summary>
    static RectTransform Bar(Transform parent)
    {
        RectTransform bar = Rect("Bar", parent);
        bar.sizeDelta = new Vector2(300, 30);
        RectTransform fill = UI<Image>("Fill", bar).rectTransform;
        fill.anchorMin = Vector2.zero;
        fill.anchorMax = Vector2.one;
        fill.sizeDelta = Vector2.zero;
        // The bar is 300 wide; the fill stretches to its corners with zero size, then its right
        // edge is pulled in by 300, so it starts 0 wide.
        fill.offsetMax = new Vector2(-300, 0);
        return fill;
    }

    static LevelView Level(Transform parent)
    {
        LevelView v = UI<LevelView>("Level", parent);
        // The badge is 80 square, 20 left of the anchor, with its Level heading before the number.
        RectTransform badge = At(Rect("LevelBadge", v.transform), -20, 0);
        badge.sizeDelta = new Vector2(80, 80);
        L(badge, K.Label_Level);
        v.levelCount = Label("LevelNumber", badge);
        v.levelName = Label("LevelName", v.transform);
        v.fillTransform = Bar(v.transform);
        v.xpDisplay = Label("LevelXp", v.transform);
        return v;
    }

    static ScrollRect Scroll(string name, Transform parent)
    {
        ScrollRect s = UI<ScrollRect>(name, parent);
        // Only the content is linked; no viewport or scrollbars are set.
        s.content = Rect("Content", s.transform);
        return s;
    }

    /// <summary>A list as tall as the achievements' panel, whose layout stacks its items from the top, as in Unity.</summary>
    static ScrollRect List(string name, Transform parent)
    {
        // The list and its content are both 1000 by 1400, the sliding panel's size.
        ScrollRect s = Scroll(name, parent);
        ((RectTransform)s.transform).sizeDelta = s.content.sizeDelta = new Vector2(1000, 1400);
        s.content.gameObject.AddComponent<VerticalLayoutGroup>();
        return s;
    }

    static SkinView Tile(string name, Transform parent, string skin = null)
    {
        Button b = Button(name, parent);
        SkinView v = Add<SkinView>(b.gameObject);
        v.m_DataName = skin;
        // The tile's background is the button's own Image; m_DataName stays null for the SkinTile
        // prefab.
        v.m_Background = b.GetComponent<Image>();
        v.m_Icon = UI<RawImage>("Icon", b.transform);
        v.m_LockSprite = UI<Image>("Lock", b.transform).gameObject;
        return v;
    }

    static T Pop<T>(T popup, K title, K button = K.Popup_Close) where T : Popup
    {
        // Replaces any earlier keys; every popup set up here gets exactly one button, Close unless
        // another key is passed.
        popup.titleLocId = title;
        popup.buttonLocIds = new[] { button };
        return popup;
    }

    /// <summary>
    /// The no-ads popup gets its title and a purchase sound stored in its m_GachaSound field.
    /// </summary>
    static void NoAds(NoAdsPopup popup) { Set(Pop(popup, K.Label_NoAds), "m_GachaSound", Clip("NoAdsBought", 1)); }

    /// <summary>The challenge row prefab: Skip and CompleteHalf call the row's own ChallengeView; Hours' grandparent is the timer.</summary>
    static GameObject ChallengeRow()
    {
        // Built unparented and returned as a prefab's GameObject; the Unclaimed group holds
        // objective, bar, count and reward.
        ChallengeView c = UI<ChallengeView>("ChallengeRow", null);
        c.ReachedColor = s_Green;
        Transform u = (c.m_UnclaimedObject = Rect("Unclaimed", c.transform).gameObject).transform;
        c.m_ObjectiveText = Label("Objective", u);
        c.m_Fill = Bar(u);
        c.m_CountText = Label("Count", u);
        c.m_RewardBackground = UI<Image>("Reward", u);
        c.m_RewardAmount = Label("RewardAmount", c.m_RewardBackground.transform);
        c.CompletedTick = UI<Image>("Tick", c.transform).gameObject;
        Transform skip = (c.m_SkipButton = Rect("Skip", c.transform).gameObject).transform;
        Btn("SkipButton", skip, c.Skip, K.Label_Skip);
        Btn("CompleteHalfButton", skip, c.CompleteHalf, K.Label_CompleteHalf);
        // Timer gets the NextMissions heading before Clock and its three labels.
        RectTransform timer = Rect("Timer", c.transform), clock = Rect("Clock", timer);
        L(timer, K.Label_NextMissions);
        c.Hours = Label("Hours", clock);
        c.Minutes = Label("Minutes", clock);
        c.Seconds = Label("Seconds", clock);
        return Prefab(c).gameObject;
    }

    static AchievementItemView AchievementItem()
    {
        AchievementItemView a = UI<AchievementItemView>("AchievementItem", null);
        Transform t = a.transform;
        ((RectTransform)t).sizeDelta = new Vector2(1000, 55);
        a.m_ObjectiveText = Label("Objective", t);
        a.m_FillImage = Bar(t).GetComponent<Image>();
        a.m_CompletionText = Label("Progress", t);
        a.m_TickImage = UI<Image>("Tick", t);
        a.m_RewardHolder = Rect("RewardHolder", t).gameObject;
        a.m_Border = Rect("Border", a.m_RewardHolder.transform);
        a.m_RewardBg = UI<Image>("Reward", a.m_RewardHolder.transform);
        a.m_RewardText = Label("RewardAmount", a.m_RewardBg.transform);
        a.m_ReachedColor = s_Green;
        return Prefab(a);
    }
}
