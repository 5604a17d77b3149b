/*
 * Runs one game session as a singleton: Start settles the daily gift, starts music and ads, then
 * enters the main menu. ChangeMode is the single switch between screens. Entering GAME from the
 * menu or highscores resets the run, and entering HIGHSCORES closes the run and fills the results
 * screen. During GAME, Update spawns followers on a timer and spawns a row of obstacles each time
 * the player climbs m_RowDistance. A death offers one video-paid revive per run, which the ad
 * callback settles, and gems live in PlayerPrefs behind AddCurrency.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Runs the game: modes and their screens, the run's spawning, score, gems and launch rewards.
/// </summary>
public class GameManager : SingletonMB<GameManager>
{
    /// <summary>
    /// When set, OnPlayerKilled offers the revive even with no rewarded video available, but still
    /// only once per run.
    /// </summary>
    public static bool alwaysGetSaveMe;
    /// <summary>
    /// When set, SpawnRow skips phases and every row comes from m_StaticSpawner.
    /// </summary>
    public static bool disablePhases;
    public static string trackingName;

    public Transform player;
    public float m_XLimits = 2.2f;
    public float followerSpeed = 125f;
    public float m_IphoneXFollowerSpeedMultiplier = 1f;
    public float m_StaticSquareColliderSize = 0.9f;
    public float m_MovingSquareColliderSize = 0.9f;
    public float m_MovingSquareColliderOffset;
    public int m_GatchaPrice = 100;
    public int shopVideoReward = 20;
    public int levelVideoReward = 10;
    public int[] dailyGiftRewards = { 10, 20, 30, 40, 50 };
    public DailyGiftPopup m_DailyGiftPopup;
    public GameObject m_TapToContinue;
    public AudioClip m_MusicIntro;
    public AudioClip m_MusicLoop;
    public Phase[] m_Phases;
    public ObstacleSpawner m_StaticSpawner;
    public float m_RowDistance = 3f;
    public float m_FollowerInterval = 0.5f;
    public int m_GemRowInterval = 4;

    public event Action<GameMode> onGameModeChanged;
    public event Action<int> onScoreUpdated;

    public GameMode currentMode { get; private set; }
    public int lastScore { get; private set; } = -1;
    public bool gemNeeded { get; private set; }
    /// <summary>
    /// Read from PlayerPrefs on every access, so it always reflects the last AddCurrency.
    /// </summary>
    public int currencyCount { get { return PlayerPrefs.GetInt("CurrencyCount"); } }

    int m_Score;
    bool m_SaveMeUsed;
    bool m_SaveMeShown;
    float m_NextRowY;
    float m_FollowerTimer;
    int m_RowsWithoutGem;
    Phase m_Phase;
    List<ObstacleSpawner> m_Spawners = new List<ObstacleSpawner>();

    void Start()
    {
        AdsManager ads = AdsManager.Instance;
        ads.rewardedVideoCallbacks += OnRewardedVideo;

        SaveManager sm = SaveManager.Instance;
        // Zero days, or a first session, gives no gift; exactly 1 advances the reward step, and 2
        // or more resets the rewards.
        int days = sm.IsFirstSession() ? 0 : sm.GetDaysSinceLastSession();
        if (days > 0)
        {
            if (days == 1) sm.GoToNextReward();
            else sm.ResetRewards();

            int step = sm.GetCurrentRewardStep();
            // The last day gives the secret ball (through the popup) while one is locked.
            if (step < dailyGiftRewards.Length - 1 || SkinManager.Instance.GetSecretLockedSkinCount() == 0)
            {
                AddCurrency(dailyGiftRewards[step]);
            }
            m_DailyGiftPopup.SetCurrentDay(step + 1);
            m_DailyGiftPopup.Show();
        }
        sm.UpdateLastDate();

        TransitionView.Instance.FadeIn(0.5f, null);
        SoundManager.Instance.PlayMusic(m_MusicIntro, m_MusicLoop);
        ads.ShowBanner();
        ads.FetchRewardedVideo();
        ChangeMode(GameMode.MAIN_MENU);
    }

    void Update()
    {
        // Walks backwards so RemoveAt does not skip the next spawner; spawners keep updating in
        // every mode, not only in GAME.
        for (int i = m_Spawners.Count - 1; i >= 0; i--)
        {
            if (!m_Spawners[i].Update()) m_Spawners.RemoveAt(i);
        }

        if (currentMode != GameMode.GAME) return;

        // Counts down each frame; with m_FollowerInterval 0.5 a follower appears about twice a
        // second at a random spawn point.
        if ((m_FollowerTimer -= Time.deltaTime) <= 0f)
        {
            m_FollowerTimer = m_FollowerInterval;
            List<Transform> points = SpaceManager.Instance.m_FollowerSpawnPoints;
            PoolManager.Instance.GetInstance("FollowerPool").transform.position = points[Random.Range(0, points.Count)].position;
        }

        if (player.position.y >= m_NextRowY)
        {
            // The next row is measured from the player's current height, not from the old target,
            // so a fast climb spawns at most one row per frame.
            m_NextRowY = player.position.y + m_RowDistance;
            SpawnRow();
        }
    }

    void SpawnRow()
    {
        ObstacleSpawner asset = null;
        if (!disablePhases)
        {
            // The current phase is kept while isActive; otherwise the first phase in m_Phases
            // whose TryPick accepts the score replaces it, or null, which leaves asset null.
            if (m_Phase == null || !m_Phase.isActive)
            {
                m_Phase = Array.Find(m_Phases, p => p.TryPick(m_Score));
            }
            if (m_Phase != null) m_Phase.MoveNext(m_Score, out asset);
        }

        // Example with m_GemRowInterval 4: rows 1 to 3 leave gemNeeded false and row 4 sets it.
        // The counter resets only if that row's spawner can place a gem; otherwise row 5 asks
        // again.
        gemNeeded = ++m_RowsWithoutGem >= m_GemRowInterval;
        ObstacleSpawner spawner = ObstacleSpawner.GetInstance(asset != null ? asset : m_StaticSpawner);
        spawner.Spawn();
        if (gemNeeded && spawner.canSpawnGem) m_RowsWithoutGem = 0;
        m_Spawners.Add(spawner);
    }

    public void ChangeMode(GameMode mode)
    {
        GameMode previous = currentMode;
        currentMode = mode;

        HighscoreView.Instance.gameObject.SetActive(mode == GameMode.HIGHSCORES);
        SaveMeView.Instance.gameObject.SetActive(false);
        // SaveMeView is hidden on every change, since OnPlayerKilled shows it outside ChangeMode.
        m_TapToContinue.SetActive(mode == GameMode.SAVEME);
        // The camera's save-me state set in OnPlayerKilled survives a change to DEAD and is
        // cleared by any other mode.
        if (m_SaveMeShown && mode != GameMode.DEAD)
        {
            m_SaveMeShown = false;
            MainCamera.Instance.SaveMe(false);
        }

        switch (mode)
        {
            case GameMode.GAME:
                // A revive through SAVEME re-enters GAME without StartRun, so the score and the
                // used revive carry over.
                if (previous == GameMode.MAIN_MENU || previous == GameMode.HIGHSCORES) StartRun();
                // The first row comes one m_RowDistance above the player: with the player at y 10
                // and a distance of 3, the row comes at 13.
                m_NextRowY = player.position.y + m_RowDistance;
                break;
            case GameMode.HIGHSCORES:
                EndRun();
                break;
            case GameMode.SHOP:
                ShopView.Instance.gameObject.SetActive(true);
                ShopView.Instance.InitView();
                break;
            case GameMode.MISSIONS:
                MissionsView.Instance.gameObject.SetActive(true);
                MissionsView.Instance.Init();
                break;
            case GameMode.ACHIEVEMENT:
                AchievementView.Instance.gameObject.SetActive(true);
                AchievementView.Instance.Refresh();
                break;
            case GameMode.SETTINGS:
                SettingsView.Instance.gameObject.SetActive(true);
                break;
        }

        // The music plays at half volume while a run is over.
        SoundManager.Instance.HalfMusicVolume(mode == GameMode.DEAD || mode == GameMode.SAVEME || mode == GameMode.HIGHSCORES);
        if (onGameModeChanged != null) onGameModeChanged(mode);
    }

    void StartRun()
    {
        m_Score = 0;
        // Adding 0 pushes the reset score to ScoreView and onScoreUpdated.
        AddScore(0);
        m_SaveMeUsed = false;
        m_FollowerTimer = 0f;
        ProgressionManager.Instance.GameStarted();
        ProgressionManager.Instance.IncrementChallenge("Play", 1);
    }

    void EndRun()
    {
        lastScore = m_Score;
        SaveManager sm = SaveManager.Instance;
        // Checked before SaveHighscore runs, so the comparison is against the previous best.
        bool newBest = m_Score > sm.GetHighscore();
        sm.SaveHighscore(m_Score);
        SocialManager.Instance.ReportScore(m_Score);

        ProgressionManager pm = ProgressionManager.Instance;
        pm.IncrementChallenge("Highscore", m_Score);
        pm.GameEnded();
        pm.ApplyChallengeScore();

        HighscoreView hv = HighscoreView.Instance;
        hv.SetScore(m_Score, newBest);
        hv.m_RewardedVideoButton.SetActive(AdsManager.Instance.isRewardedVideoAvailable);
        // The gacha button needs m_GatchaPrice gems and a locked gacha skin; when the button is
        // hidden, the rate button shows instead.
        bool gacha = currencyCount >= m_GatchaPrice && SkinManager.Instance.GetGachaLockedSkinCount() > 0;
        hv.m_GatchaButton.SetActive(gacha);
        if (!gacha) hv.ShowRateButton(true);
        if (pm.CanClaimChallenges()) hv.ShowMissionBullet();

        AdsManager.Instance.ShowInterstitial();
    }

    public void OnPlayerKilled()
    {
        // The revive is offered once per run, since m_SaveMeUsed is cleared only in StartRun.
        if (!m_SaveMeUsed && (alwaysGetSaveMe || AdsManager.Instance.isRewardedVideoAvailable))
        {
            m_SaveMeUsed = m_SaveMeShown = true;
            SaveMeView.Instance.gameObject.SetActive(true);
            SaveMeView.Instance.InitView();
            MainCamera.Instance.SaveMe(true);
        }
        else
        {
            // With no revive left, or no video to pay for one, the run ends and HIGHSCORES calls
            // EndRun.
            ChangeMode(GameMode.HIGHSCORES);
        }
    }

    void OnRewardedVideo(string state, string tag)
    {
        bool complete = state == "incentivized_result_complete";
        if (currentMode == GameMode.DEAD)
        {
            // A save-me video: a full view revives, a skipped one ends the run.
            if (complete) ChangeMode(GameMode.SAVEME);
            else if (state == "incentivized_result_incomplete") ChangeMode(GameMode.HIGHSCORES);
        }
        else if (complete)
        {
            AddCurrency(AdsManager.Instance.pendingReward);
        }
    }

    public void AddScore(int amount)
    {
        m_Score += amount;
        ScoreView.Instance.SetScore(m_Score);
        if (onScoreUpdated != null) onScoreUpdated(m_Score);
    }

    public void AddCurrency(int amount)
    {
        // Clamped at zero: a balance of 30 with amount -100 leaves 0.
        int count = Mathf.Max(0, currencyCount + amount);
        PlayerPrefs.SetInt("CurrencyCount", count);
        CurrencyView.Instance.SetCurrencyCount(count, true);
    }

    public void PackPurchaseCallback(bool result, string id, string error)
    {
        if (result) AddCurrency(IapManager.Instance.GetPack(id).gems);
    }
}
