#define PROGRESSION

using Heyzap;
using System;
using System.Collections.Generic;
using UnityEngine;

public class ProgressionManager : SingletonMB<ProgressionManager> {
#region CHALLENGES
    public const int CHALLENGE_COUNT = 3;

    private static readonly int[] GlobalChallengeReward = { 30, 40, 50, 60, 70, 80 };

    /////////////////////////////////// <EXPOSED VARIABLES>

    [SerializeField]
    private ChallengeData[] m_Challenges;
    [SerializeField]
    private AchievementData[] m_Achievements;
    [SerializeField]
    private LevelMilestone[] m_LevelMilestones;

    public LocalizationKey[] levelNames;
    public int[] requiredPoints;

    public int DebugOffset = 0;

    /////////////////////////////////// </EXPOSED VARIABLES>

    [SerializeField]
    private int m_DailyMissionXpRewards = 1;
    [SerializeField]
    private int m_AchievementXpRewards = 3;

    private Dictionary<string, int> m_ChallengeObjectiveCount;
    private Dictionary<string, int> m_AchievementObjectiveCount;

    private Dictionary<string, ChallengeData> m_ChallengeDictionary;
    private Dictionary<string, AchievementData> m_AchievementDictionary;

    private int m_LastIncrementID = 0;
    private DateTime m_OriginOfTime;

    private bool[] m_IsOldChallenge;

    private ChallengeData[] m_TodayChallengeCache;

    /////////////////////////////////// <ACHIEVEMNT>

    private Dictionary<string, int[]> m_AchievementResultCache;
    private bool m_IsRunning = false;

    /////////////////////////////////// </ACHIEVEMNT>

    ////////////////////////////////// <SKIP MISSION>

    private int m_SkipChallengeId = -1;

    ////////////////////////////////// <SKIP MISSION>

    /// <PLAYER LEVEL>

    public int playerLevel { get; private set; }
    public int playerXp { get; private set; }

    private static LevelUpData m_LevelUpData;

    public int XPPerLevel {
        get {
            if (playerLevel >= requiredPoints.Length) {
                return requiredPoints[requiredPoints.Length - 1];
            }
            return requiredPoints[playerLevel];
        }
    }

#region MONOBEHAVIOUR_METHODS
    private void Awake() {
        Init();
    }

    private void OnApplicationQuit() {
        ApplyChallengeScore();
        ApplyAchievementScore();
    }
#endregion

#if PROGRESSION
    [System.Diagnostics.Conditional("PROGRESSION")]
    public void IncrementChallenge(string challengeName, int amount) {
        CheckChallengeDay();
        if (!m_ChallengeObjectiveCount.ContainsKey(challengeName))  
            return;

        m_ChallengeObjectiveCount[challengeName] += amount;

        ChallengeData data = m_ChallengeDictionary[challengeName];
        
        int challengeIndex = GetChallengeIndex(data);
        if (challengeIndex >= 0) {
            if (SaveManager.Instance.GetChallengeClaimed(challengeIndex) == 1)
                return;

            int level = SaveManager.Instance.GetChallengeLevel(data);
            int currentObjective = SaveManager.Instance.GetChallengeProgression(challengeIndex);

            int total = m_ChallengeObjectiveCount[challengeName] + currentObjective;
            if (total >= data[level].Objective && total - amount < data[level].Objective) {
                SingletonMB<NotificationView>.Instance.DisplayNotification(data, level);
            }
        }
    }

    /// <summary>
    /// Please do not forget to apply challenge score when player is closing the game with button
    /// </summary>
    [System.Diagnostics.Conditional("PROGRESSION")]
    public void ApplyChallengeScore() {
        CheckChallengeDay();
        ChallengeData[] challenges = GetTodayChallenges(GetTodayChallengeID());

        for (int i = 0; i < challenges.Length; i++) {
            int challengeIndex = GetChallengeIndex(challenges[i]);

            int existingObjectiveCount = SaveManager.Instance.GetChallengeProgression(challengeIndex);
            int level = SaveManager.Instance.GetChallengeLevel(challenges[i]);

            existingObjectiveCount += m_ChallengeObjectiveCount[challenges[i].name];
            existingObjectiveCount = Mathf.Min(challenges[i][level].Objective, existingObjectiveCount);
            if (challenges[i].ResetOnLaunch && existingObjectiveCount < challenges[i][level].Objective) {
                SaveManager.Instance.SetChallengeProgression(challengeIndex, 0);
            }
            else {
                SaveManager.Instance.SetChallengeProgression(challengeIndex, existingObjectiveCount);
            }
        }

        for (int i = 0; i < m_Challenges.Length; i++) {
            m_ChallengeObjectiveCount[m_Challenges[i].name] = 0;
        }
    }

    public bool CanClaimChallenges() {
        ChallengeData[] challenges = GetTodayChallenges(GetTodayChallengeID());
        if (challenges == null) return false;

        int claimedCount = 0;

        for (int i = 0; i < CHALLENGE_COUNT; i++) {
            if (SaveManager.Instance.GetChallengeClaimed(i) == 1) {
                ++claimedCount;
            }
            else {
                int level = SaveManager.Instance.GetChallengeLevel(challenges[i]);
                int objective = challenges[i][level].Objective;
                int challengeProgression = SaveManager.Instance.GetChallengeProgression(i);
                if (challengeProgression >= objective)
                    return true;
            }
        }

        if (!SaveManager.Instance.GetChallengeGlobalClaim() && claimedCount == CHALLENGE_COUNT)
            return true;

        return false;
    }

    public bool ClaimChallenges() {
        bool showProgression = false;
        ChallengeData[] challenges = GetTodayChallenges(GetTodayChallengeID());

        int claimedCount = 0;

        for (int i = 0; i < challenges.Length; i++) {
            int challengeIndex = GetChallengeIndex(challenges[i]);

            bool challengeClaimed = SaveManager.Instance.GetChallengeClaimed(challengeIndex) == 1;
            if (challengeClaimed) {
                ++claimedCount;
                continue;
            }

            int challengeProgression = SaveManager.Instance.GetChallengeProgression(challengeIndex);
            int level = SaveManager.Instance.GetChallengeLevel(challenges[i]);

            if (challengeProgression == challenges[i][level].Objective) {
                showProgression = true;
                ++claimedCount;

                SaveManager.Instance.SetChallengeClaimed(challengeIndex, 1);

                SingletonMB<GameManager>.Instance.AddCurrency(challenges[i][level].Reward);

                AddXp(m_DailyMissionXpRewards);
            }
        }

        return showProgression;
    }

    public bool ClaimChallengeGlobal() {
        bool showProgression = false;
        ChallengeData[] challenges = GetTodayChallenges(GetTodayChallengeID());

        int claimedCount = 0;
        for (int i = 0; i < challenges.Length; i++) {
            int challengeIndex = GetChallengeIndex(challenges[i]);
            if (SaveManager.Instance.GetChallengeClaimed(challengeIndex) == 1) {
                claimedCount++;
            }
        }

        if (claimedCount == CHALLENGE_COUNT && !SaveManager.Instance.GetChallengeGlobalClaim()) {
            ClaimGlobalReward();
            SaveManager.Instance.SetChallengeGlobalClaim(true);
        }

        return showProgression;
    }

    public ChallengeData[] GetTodayChallenges(int dayID) {
        if (m_Challenges == null) {
            return null;
        }

        int currentDayID = dayID;

        if (currentDayID == GetTodayChallengeID() && m_TodayChallengeCache != null) {
            return m_TodayChallengeCache;
        }

        int[] Generation = new int[ CHALLENGE_COUNT ];
        for (int i = 0; i < CHALLENGE_COUNT; i++) {
            Generation[i] = -1;
            if (!m_IsOldChallenge[i])
                continue;

            int random = GetRandom( Mathf.Abs( currentDayID + 5000 * i - SaveManager.Instance.GetChallengeGenerationOffset(i) ) );

            Generation[i] = random % m_Challenges.Length;
        }

        for (int i = 0; i < CHALLENGE_COUNT; i++) {
            while(Generation[i] < 0) { // try new seed if we already have generated the exact same mission type
                int random = GetRandom( Mathf.Abs( currentDayID + 5000 * i - SaveManager.Instance.GetChallengeGenerationOffset(i) ) );

                int result = random % m_Challenges.Length;
                if ( Array.IndexOf(Generation, result) < 0 ) {
                    Generation[i] = result;
                }
                else {
                    // decrement offset to get a different seed
                    SaveManager.Instance.DecrementChallengeGenerationOffset(i);
                }
            }
        }

        ChallengeData[] challenges = new ChallengeData[ CHALLENGE_COUNT ];

        for (int i = 0; i < CHALLENGE_COUNT; i++) {
            challenges[i] = m_Challenges[ Generation[i] ];
        }

        return challenges;
    }

    public IList<AchievementData> GetAchievements() {
        return m_Achievements;
    }

    public int GetTodayGlobalReward() {
        return 75;
    }

    public int GetTomorrowGlobalReward() {
        return 75;
    }

    public int GetChallengeIndex(ChallengeData challenge) {
        return Array.IndexOf(GetTodayChallenges(GetTodayChallengeID()), challenge);
    }

    public bool SkipChallenge(int challengeID) {
        if (m_SkipChallengeId >= 0) {
            return true;
        }

        m_SkipChallengeId = challengeID;

        var adsManager = SingletonMB<AdsManager>.Instance;
        adsManager.rewardedVideoCallbacks += RewardedVideoCallback;

        bool videoAvailable = adsManager.ShowRewardedVideo();
        if (!videoAvailable) {
            m_SkipChallengeId = -1;
            adsManager.rewardedVideoCallbacks -= RewardedVideoCallback;

            return false;
        }

        return true;
    }

    public bool IsSkippable(int challengeID) {
        ChallengeData data = GetTodayChallenges(GetTodayChallengeID())[challengeID];
        int level = SaveManager.Instance.GetChallengeLevel(data);
        return (SaveManager.Instance.GetChallengeProgression(challengeID) < data[level].Objective) && (SaveManager.Instance.GetChallengeClaimed(challengeID) == 0);
    }

    public void CompleteHalfChallenge(int challengeID) {
        ChallengeData data = GetTodayChallenges(GetTodayChallengeID())[challengeID];
        int level = SaveManager.Instance.GetChallengeLevel(data);

        int objective = data[level].Objective;
        int currentProgression = SaveManager.Instance.GetChallengeProgression(challengeID);

        int newProgression = Mathf.Min(objective, currentProgression + (objective / 2));

        SaveManager.Instance.SetChallengeProgression(challengeID, newProgression);

        SingletonMB<MissionsView>.Instance.UpdateChallengeView();
    }

    public bool ShouldDisplayTimer() {
        for (int i = 0; i < CHALLENGE_COUNT; i++) {
            if (SaveManager.Instance.GetChallengeClaimed(i) == 1) return true;
        }

        return false;
    }

    public int GetTodayChallengeID() {
        DateTime now = DateTime.Now;

        return Mathf.Abs((int)(m_OriginOfTime - now).TotalDays);
    }
#endif

#if PROGRESSION
    [System.Diagnostics.Conditional("PROGRESSION")]
	public void GameStarted() {
        m_TodayChallengeCache = GetTodayChallenges(GetTodayChallengeID());

        m_IsRunning = true;

        for (int i = 0; i < m_Achievements.Length; i++) {
            int progression = SaveManager.Instance.GetAchievementProgression(m_Achievements[i]);

            int nextObjective = m_Achievements[i][0].Objective;

            int startIndex = 0;
            while (progression > nextObjective) {
                ++startIndex;
                if (startIndex == m_Achievements[i].Levels.Length) break;
                nextObjective = m_Achievements[i][startIndex].Objective;
            }

            int[] thresholds = new int[m_Achievements[i].Levels.Length - startIndex];
            for (int j = 0; j < thresholds.Length; j++) {
                thresholds[j] = m_Achievements[i][startIndex + j].Objective - progression;
            }

            m_AchievementResultCache[m_Achievements[i].name] = thresholds;
        }
    }
#endif

#if PROGRESSION
    [System.Diagnostics.Conditional("PROGRESSION")]
    public void GameEnded() {
        m_TodayChallengeCache = null;
        m_IsRunning = false;
        ApplyAchievementScore();

        m_AchievementResultCache.Clear();
    }
#endif

#if PROGRESSION
    [System.Diagnostics.Conditional("PROGRESSION")]
    public void IncrementAchievement(string achievementName, int amount = 1) {
        if (!m_AchievementObjectiveCount.ContainsKey(achievementName))
            return;

        if (m_IsRunning) {
            m_AchievementObjectiveCount[achievementName] += amount;

            int[] thresholds = m_AchievementResultCache[achievementName];

            for (int i = 0; i < thresholds.Length; i++) {
                if (m_AchievementObjectiveCount[achievementName] >= thresholds[i] && m_AchievementObjectiveCount[achievementName] - amount < thresholds[i]) {
                    AchievementData data = m_AchievementDictionary[achievementName];
                    SingletonMB<NotificationView>.Instance.DisplayNotification(data, data.Levels.Length - thresholds.Length + i);
                }
            }
        }
        else {
            AchievementData data = m_AchievementDictionary[achievementName];
            int progression = SaveManager.Instance.GetAchievementProgression(data);
            int updatedProgression = progression + amount;
            SaveManager.Instance.SetAchievementProgression(data, updatedProgression);

            int level = data.Levels.Length - 1;
            for (int i = 0; i < data.Levels.Length; i++) {
                if (updatedProgression < data[i].Objective) {
                    level = i - 1;
                    break;
                }
            }

            if (level >= 0) {
                if (progression < data[level].Objective) {
                    SingletonMB<NotificationView>.Instance.DisplayNotification(data, level);
                }
            }
        }
    }
#endif

    public bool CanClaimAchievements() {
        IList<AchievementData> achievements = GetAchievements();
        if (achievements == null) return false;

        for (int i = 0; i < achievements.Count; i++) {
            var data = achievements[i];
            for (int j = 0; j < data.Levels.Length; j++) {
                if (!SaveManager.Instance.GetAchievementClaimed(data, j)) {
                    int progression = SaveManager.Instance.GetAchievementProgression(data);
                    if (progression >= data[j].Objective) {
                        return true;
                    }

                    break;
                }
            }
        }

        return false;
    }

    public void ClaimAchievements() {
        IList<AchievementData> achievements = GetAchievements();
        for (int i = 0; i < achievements.Count; i++) {
            var data = achievements[i];
            for (int j = 0; j < data.Levels.Length; j++) {
                if (!SaveManager.Instance.GetAchievementClaimed(data, j)) {
                    int progression = SaveManager.Instance.GetAchievementProgression(data);
                    if (progression >= data[j].Objective) {
                        SingletonMB<GameManager>.Instance.AddCurrency(data[j].Reward);
                        SaveManager.Instance.SetAchievementClaimed(data, j, true);
                        AddXp(m_AchievementXpRewards);
                    }
                }
            }
        }
    }

    public bool IsAchievementClaimed(AchievementData data, int level) {
        return SaveManager.Instance.GetAchievementClaimed(data, level);
    }

    public bool IsAchievementCompleted(AchievementData data, int level) {
        int progression = SaveManager.Instance.GetAchievementProgression(data);
        return progression >= data[level].Objective;
    }

    public bool IsLastLevel() {
        return playerLevel == requiredPoints.Length;
    }

    public void HandleProgressionRewards(GemRewardPopup gemPopup, int gems, int newLevel) {
        if (gems <= 0) {
            return;
        }

        gemPopup.SetAmount(gems);
        gemPopup.Show();
        if (newLevel > 0) {
            SaveManager saveManager = SingletonMB<SaveManager>.Instance;
            string unlockedSkinName = null;
            foreach (LevelMilestone levelMilestone in m_LevelMilestones) {
                if (newLevel >= levelMilestone.level && !saveManager.IsSkinUnlocked(levelMilestone.rewardSkinName)) {
                    unlockedSkinName = levelMilestone.rewardSkinName;
                    saveManager.UnlockSkin(unlockedSkinName, false);
                }
            }

            if (!string.IsNullOrEmpty(unlockedSkinName)) {
                SingletonMB<SkinManager>.Instance.UnlockSkin(unlockedSkinName, true);
            }
        }
    }

    //////////////////////////////////////////////////////////////////////////////////////////////////////////

    /// <PRIVATE METHODS>
#if PROGRESSION
    [System.Diagnostics.Conditional("PROGRESSION")]
    private void Init() {
        m_OriginOfTime = new DateTime(2000, 1, 1);
        m_IsOldChallenge = new bool[CHALLENGE_COUNT];

        m_ChallengeObjectiveCount = new Dictionary<string, int>(m_Challenges.Length);
        m_AchievementObjectiveCount = new Dictionary<string, int>(m_Achievements.Length);

        m_ChallengeDictionary = new Dictionary<string, ChallengeData>(m_Challenges.Length);
        m_AchievementDictionary = new Dictionary<string, AchievementData>(m_Achievements.Length);

        for (int i = 0; i < m_Challenges.Length; i++) {
            m_ChallengeObjectiveCount[m_Challenges[i].name] = 0;
            m_ChallengeDictionary[m_Challenges[i].name] = m_Challenges[i];
        }

        for (int i = 0; i < m_Achievements.Length; i++) {
            m_AchievementObjectiveCount[m_Achievements[i].name] = 0;
            m_AchievementDictionary[m_Achievements[i].name] = m_Achievements[i];
        }

        m_AchievementResultCache = new Dictionary<string, int[]>();

        int todayID = GetTodayChallengeID();
        int challengeDay = SaveManager.Instance.GetChallengeDay();
        if (challengeDay != todayID) {
            ChallengeData[] todayChallenges = GetTodayChallenges(challengeDay);

            for (int i = 0; i < CHALLENGE_COUNT; i++) {
                bool claimed = SaveManager.Instance.GetChallengeClaimed(i) == 1;
                if (claimed) {
                    int level = SaveManager.Instance.GetChallengeLevel(todayChallenges[i]);
                    if (level < todayChallenges[i].Levels.Length - 1) {
                        SaveManager.Instance.SetChallengeLevel(todayChallenges[i], level + 1);
                    }

                    SaveManager.Instance.SetChallengeProgression(i, 0);
                    SaveManager.Instance.SetChallengeClaimed(i, 0);
                }
                else {
                    if (challengeDay != 0) {
                        m_IsOldChallenge[i] = true;
                        SaveManager.Instance.IncrementChallengeGenerationOffset(i, todayID - challengeDay);
                    }
                }
            }
            // reset global claim state while setting offset
            if (SaveManager.Instance.GetChallengeGlobalClaim() == false) {
                SaveManager.Instance.IncrementChallengeGlobalOffset();
            }
            SaveManager.Instance.SetChallengeGlobalClaim(false);
            SaveManager.Instance.SetChallengeDay(todayID);
        }

        m_LastIncrementID = todayID;

        playerLevel = SaveManager.Instance.GetPlayerLevel();
        playerXp = SaveManager.Instance.GetPlayerXP();

        m_LevelUpData = new LevelUpData();
    }
#endif

#if PROGRESSION
    private void AddXp(int xp) {
        playerXp += xp;

        int xpPerLevel = XPPerLevel;
        if (playerXp >= xpPerLevel) {
            ++playerLevel;

            SaveManager.Instance.SetPlayerLevel(playerLevel);

            SingletonMB<NotificationView>.Instance.DisplayNotification(m_LevelUpData, playerLevel);

            playerXp -= xpPerLevel;
        }

        SaveManager.Instance.SetPlayerXP(playerXp);
    }

    private string GetLevelName(int level) {
        var key = levelNames[level - 1];
        return SingletonMB<LocalizationManager>.Instance.GetLocalizedString(key);
    }

    private void ClaimGlobalReward() {
        SingletonMB<GameManager>.Instance.AddCurrency(GetTodayGlobalReward());
    }

    private void CheckChallengeDay() {
        if (m_LastIncrementID != GetTodayChallengeID()) {
            ResetChallengeProgression();
            m_LastIncrementID = GetTodayChallengeID();
        }
    }

    public void ApplyAchievementScore() {
        for (int i = 0; i < m_Achievements.Length; i++) {
            var data = m_Achievements[i];
            int progression = SaveManager.Instance.GetAchievementProgression(data);
            int newProgression = progression + m_AchievementObjectiveCount[data.name];

            SaveManager.Instance.SetAchievementProgression(data, newProgression);

            m_AchievementObjectiveCount[data.name] = 0;
        }
    }

    private void ResetChallengeProgression() {
        int todayID = GetTodayChallengeID();
        // The day that ends: its claimed challenges level up, as at startup.
        ChallengeData[] oldChallenges = GetTodayChallenges(m_LastIncrementID);
        m_TodayChallengeCache = null;
        for (int i = 0; i < CHALLENGE_COUNT; i++) {
            m_IsOldChallenge[i] = false;
            bool claimed = SaveManager.Instance.GetChallengeClaimed(i) == 1;
            if (claimed) {
                int level = SaveManager.Instance.GetChallengeLevel(oldChallenges[i]);
                if (level < oldChallenges[i].Levels.Length - 1) {
                    SaveManager.Instance.SetChallengeLevel(oldChallenges[i], level + 1);
                }

                SaveManager.Instance.SetChallengeProgression(i, 0);
                SaveManager.Instance.SetChallengeClaimed(i, 0);
            }
            else {
                m_IsOldChallenge[i] = true;
                SaveManager.Instance.IncrementChallengeGenerationOffset(i);
            }
        }

        // reset global claim state
        SaveManager.Instance.SetChallengeGlobalClaim(false);
        SaveManager.Instance.SetChallengeDay(todayID);

        for (int i = 0; i < m_Challenges.Length; i++) {
            m_ChallengeObjectiveCount[m_Challenges[i].name] = 0;
        }
    }

    private int GetRandom(int seed) {
        Vector2 V = new Vector2(23.140692f, 2.6651442f);
        Vector2 I = new Vector2(seed, -seed);
        float a = Mathf.Cos(Vector2.Dot(I, V));
        float b = 12345.679f;
        return Mathf.Abs(Mathf.RoundToInt(a * b));
    }

    private double Frac(double value) {
        return value - Math.Truncate(value);
    }

    private void RewardedVideoCallback(string state, string tag) {
        if (state.Equals("incentivized_result_complete")) {
            if (SingletonMB<GameManager>.Instance.currentMode == GameMode.MISSIONS &&
                m_SkipChallengeId >= 0) {
                ChallengeData data = GetTodayChallenges(GetTodayChallengeID())[m_SkipChallengeId];
                int level = SaveManager.Instance.GetChallengeLevel(data);

                int objective = data[level].Objective;

                SaveManager.Instance.SetChallengeProgression(m_SkipChallengeId, objective);
                SingletonMB<MissionsView>.Instance.UpdateChallengeView();
            }

            SingletonMB<AdsManager>.Instance.rewardedVideoCallbacks -= RewardedVideoCallback;
            m_SkipChallengeId = -1;
        } else if (state.Equals("incentivized_result_incomplete")) {
            SingletonMB<AdsManager>.Instance.rewardedVideoCallbacks -= RewardedVideoCallback;
            m_SkipChallengeId = -1;
        }
    }

    private int GetGlobalReward(int dayOffset) {
        int todayID = GetTodayChallengeID();
        todayID -= SaveManager.Instance.GetChallengeGlobalOffset();

        todayID += dayOffset;
        int random = GetRandom(todayID);

        int index = random % GlobalChallengeReward.Length;

        return GlobalChallengeReward[index];
    }
#endif
#endregion
}
