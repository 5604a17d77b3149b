/*
 * Stores player progress in PlayerPrefs under fixed or composed string keys: skin unlocks, high
 * score, selected skin, session stamps, a daily reward step, challenge slots and levels,
 * achievement progress and claims, and player level and XP. A missing key reads as a default: 0,
 * false, level 1 or the "WhiteBasic" skin. GetSelectedSkin and GetCurrentRewardStep also write
 * that default on first read. Unlocking a skin for the first time reports to ProgressionManager,
 * so skin unlocks and progression counters stay linked.
 */
using System.Collections.Generic;
using System;
using System.Globalization;
using UnityEngine;

public class SaveManager : SingletonMB<SaveManager>
{
    /// <summary>
    /// The key is the skin name plus "_Unlocked". A missing key means locked, and only a stored
    /// value of exactly 1 counts as unlocked.
    /// </summary>
    public bool IsSkinUnlocked(string _SkinName)
    {
        var skinKey = _SkinName + "_Unlocked";
        if (!PlayerPrefs.HasKey(skinKey))
            return false;

        return PlayerPrefs.GetInt(skinKey) == 1;
    }

    /// <summary>
    /// This writes 0 only when the key is absent, so an earlier unlock is never undone. LockSkin
    /// overwrites the value unconditionally.
    /// </summary>
    public void InitSkin(string _SkinName)
    {
        if (!PlayerPrefs.HasKey(_SkinName + "_Unlocked"))
        {
            PlayerPrefs.SetInt(_SkinName + "_Unlocked", 0); // 0: false
        }
    }

    public void LockSkin(string _SkinName)
    {
        PlayerPrefs.SetInt(_SkinName + "_Unlocked", 0); // 0: false
    }

    /// <summary>
    /// The unlock check must come before the SetInt below. If the write came first, IsSkinUnlocked
    /// would always be true and the CollectGacha and Balls counters would never advance. Skins
    /// granted at start, or already unlocked, are not counted.
    /// </summary>
    public void UnlockSkin(string _SkinName, bool isUnlockedAtStart = false)
    {
        if (!isUnlockedAtStart && !IsSkinUnlocked(_SkinName))
        {
            SingletonMB<ProgressionManager>.Instance.IncrementChallenge("CollectGacha", 1);
            SingletonMB<ProgressionManager>.Instance.IncrementAchievement("Balls", 1);
        }

        PlayerPrefs.SetInt(_SkinName + "_Unlocked", 1); // 1: true
    }

    public int GetHighscore()
    {
        if (!PlayerPrefs.HasKey("HighScore"))
            return 0;

        return PlayerPrefs.GetInt("HighScore");
    }

    /// <summary>
    /// Only a strictly higher score replaces the stored one. With 120 stored, 90 or 120 leaves it
    /// unchanged and 150 is written.
    /// </summary>
    public void SaveHighscore(int _Score)
    {
        if (!PlayerPrefs.HasKey("HighScore") || PlayerPrefs.GetInt("HighScore") < _Score)
        {
            PlayerPrefs.SetInt("HighScore", _Score);
        }
    }

    public void SaveSelectedSkin(string _SkinId)
    {
        PlayerPrefs.SetString("CurrentSkin", _SkinId);
    }

    /// <summary>
    /// On first read this also persists "WhiteBasic", so later reads find the key.
    /// </summary>
    public string GetSelectedSkin()
    {
        if(!PlayerPrefs.HasKey("CurrentSkin"))
        {
            PlayerPrefs.SetString("CurrentSkin", "WhiteBasic");
            return "WhiteBasic";
        }

        return PlayerPrefs.GetString("CurrentSkin");
    }

    /// <summary>
    /// Walks the gacha, secret, social and level lists from SkinManager through UnlockSkin. Each
    /// skin that was still locked advances the progression counters once, and skins that were
    /// already unlocked add nothing.
    /// </summary>
    public void UnlockAllGachaSkins()
    {
        List<SkinData> gachaList    = SkinManager.Instance.gachaSkinDatas;
        List<SkinData> secretList   = SkinManager.Instance.secretSkinDatas;
        List<SkinData> socialList   = SkinManager.Instance.socialSkinDatas;
        List<SkinData> levelList = SkinManager.Instance.levelSkinDatas;

        for (int i = 0; i < gachaList.Count; i++)
        {
            UnlockSkin(gachaList[i].Name);
        }
        for (int i = 0; i < secretList.Count; i++)
        {
            UnlockSkin(secretList[i].Name);
        }
        for (int i = 0; i < socialList.Count; i++)
        {
            UnlockSkin(socialList[i].Name);
        }
        for (int i = 0; i < levelList.Count; i++)
        {
            UnlockSkin(levelList[i].Name);
        }
    }

	/// <summary>
	/// The first call sets FirstSessionTriggered, the second sets SecondSessionTriggered, and later
	/// calls only refresh the date. IsFirstSession is therefore true until one call has run, and
	/// IsSecondSession until two have.
	/// </summary>
	public void UpdateLastDate()
	{
		DateTime now = DateTime.Now;
		// Written and read in the invariant culture, so a change of the device's culture reads the same date.
		PlayerPrefs.SetString("LastSessionDate", now.ToString(CultureInfo.InvariantCulture));

		if (!PlayerPrefs.HasKey("FirstSessionTriggered"))
		{
			PlayerPrefs.SetInt("FirstSessionTriggered", 1);
		}
		else if (!PlayerPrefs.HasKey("SecondSessionTriggered"))
		{
			PlayerPrefs.SetInt("SecondSessionTriggered", 1);
		}
	}

	public bool IsFirstSession()
	{
		return (!PlayerPrefs.HasKey("FirstSessionTriggered"));
	}

	public bool IsSecondSession()
	{
		return (!PlayerPrefs.HasKey("SecondSessionTriggered"));
	}

	/// <summary>
	/// This needs a date already stored by UpdateLastDate. Call it before this session's
	/// UpdateLastDate, or the gap measured is about zero. TimeSpan.Days truncates, so a gap of 1
	/// day 23 hours returns 1.
	/// </summary>
	public int GetDaysSinceLastSession()
	{
		DateTime now = DateTime.Now;
		string prevSession = PlayerPrefs.GetString("LastSessionDate");
		DateTime parsedDate = DateTime.Parse(prevSession, CultureInfo.InvariantCulture);
		
		return now.Subtract(parsedDate).Days;
	}

	/// <summary>
	/// A missing step is seeded to 0 and returned.
	/// </summary>
	public int GetCurrentRewardStep()
	{
		if (!PlayerPrefs.HasKey("CurrentRewardStep"))
		{
			PlayerPrefs.SetInt("CurrentRewardStep", 0);
			return 0;
		}

		return PlayerPrefs.GetInt("CurrentRewardStep");
	}

	/// <summary>
	/// The step cycles through 0 to 4. From 4 it increments to 5, reaches the limit and wraps back
	/// to 0.
	/// </summary>
	public void GoToNextReward()
	{
		if (!PlayerPrefs.HasKey("CurrentRewardStep"))
		{
			PlayerPrefs.SetInt("CurrentRewardStep", 0);
		}

		int currentRewardStep = PlayerPrefs.GetInt("CurrentRewardStep");
		currentRewardStep++;
			
		if (currentRewardStep >= 5)
				currentRewardStep = 0;
		
		PlayerPrefs.SetInt("CurrentRewardStep", currentRewardStep);
	}

	public void ResetRewards()
	{
		PlayerPrefs.SetInt("CurrentRewardStep", 0);
	}

    /// <summary>
    /// Per-challenge keys append either the slot number or the challenge's name to a prefix.
    /// Achievement claims append the name and then the level with no separator, so an achievement
    /// named Combo at level 2 uses "Achievement_Claimed_Combo2".
    /// </summary>
    private const string ChallengeDayKey                = "ChallengeDay_";
    private const string ChallengeKey                   = "Challenge_";
    private const string ChallengeClaimKey              = "Challenge_Claimed_";
    private const string ChallengeIndexKey              = "Challenge_Index_";
    private const string ChallengeGenerationOffset      = "Challenge_GenOffset_";
    private const string ChallengeLevelKey              = "Challenge_Level_";
    private const string ChallengeSkippedKey            = "Challenge_Skipped_";
    private const string ChallengeGlobalClaim           = "Challenge_Global_Claim_";
    private const string ChallengeGlobalOffsetKey       = "Challenge_GlobalOffset_";
    private const string AchievementProgressionKey      = "Achievement_Progression_";
    private const string AchievementClaimedKey          = "Achievement_Claimed_";
    private const string PlayerLevelKey                 = "Player_Level";
    private const string PlayerXpKey                    = "Player_XP";

    /// <summary>
    /// The day counter reads 0 until SetChallengeDay first writes it.
    /// </summary>
    public int GetChallengeDay()
    {
        if (!PlayerPrefs.HasKey(ChallengeDayKey))
            return 0;

        return PlayerPrefs.GetInt(ChallengeDayKey);
    }

    public void SetChallengeDay(int value)
    {
        PlayerPrefs.SetInt(ChallengeDayKey, value);
    }

    /// <summary>
    /// Progress is keyed by slot index, so slot 3 reads "Challenge_3". An empty slot reads 0.
    /// </summary>
    public int GetChallengeProgression(int challenge)
    {
        if (!PlayerPrefs.HasKey(ChallengeKey + challenge.ToString()))
            return 0;

        return PlayerPrefs.GetInt(ChallengeKey + challenge.ToString());
    }

    public void SetChallengeProgression(int challenge, int value)
    {
        PlayerPrefs.SetInt(ChallengeKey + challenge.ToString(), value);
    }

    public int GetChallengeClaimed(int challenge)
    {
        if (!PlayerPrefs.HasKey(ChallengeClaimKey + challenge.ToString()))
            return 0;

        return PlayerPrefs.GetInt(ChallengeClaimKey + challenge.ToString());
    }

    public void SetChallengeClaimed(int challenge, int value)
    {
        PlayerPrefs.SetInt(ChallengeClaimKey + challenge.ToString(), value);
    }

    public int GetChallengeIndex(int challenge)
    {
        if (!PlayerPrefs.HasKey(ChallengeIndexKey + challenge.ToString()))
            return 0;

        return PlayerPrefs.GetInt(ChallengeIndexKey + challenge.ToString());
    }

    /// <summary>
    /// This is a read-modify-write on the stored index. An absent index counts as 0, so the first
    /// call stores 1.
    /// </summary>
    public void IncrementChallengeIndex(int challenge)
    {
        int current = GetChallengeIndex(challenge);
        PlayerPrefs.SetInt(ChallengeIndexKey + challenge.ToString(), current + 1);
    }

    public int GetChallengeGenerationOffset(int challenge)
    {
        if (!PlayerPrefs.HasKey(ChallengeGenerationOffset + challenge.ToString()))
            return 0;

        return PlayerPrefs.GetInt(ChallengeGenerationOffset + challenge.ToString());
    }

    /// <summary>
    /// The offset has no bounds. Decrementing an absent offset stores -1, and a larger value
    /// argument moves it by that many steps at once.
    /// </summary>
    public void IncrementChallengeGenerationOffset(int challenge, int value = 1)
    {
        int current = GetChallengeGenerationOffset(challenge);
        PlayerPrefs.SetInt(ChallengeGenerationOffset + challenge.ToString(), current + value);
    }

    public void DecrementChallengeGenerationOffset(int challenge)
    {
        int current = GetChallengeGenerationOffset(challenge);
        PlayerPrefs.SetInt(ChallengeGenerationOffset + challenge.ToString(), current - 1);
    }

    /// <summary>
    /// The level is keyed by the ChallengeData name, not the slot number, so it stays with the
    /// challenge whichever slot holds it.
    /// </summary>
    public int GetChallengeLevel(ChallengeData challenge)
    {
        if (!PlayerPrefs.HasKey(ChallengeLevelKey + challenge.name))
            return 0;

        return PlayerPrefs.GetInt(ChallengeLevelKey + challenge.name);
    }

    public void SetChallengeLevel(ChallengeData challenge, int level)
    {
        PlayerPrefs.SetInt(ChallengeLevelKey + challenge.name, level);
    }

    /// <summary>
    /// The flag is stored as 1 or 0, and a missing key reads false.
    /// </summary>
    public bool GetChallengeGlobalClaim()
    {
        if (!PlayerPrefs.HasKey(ChallengeGlobalClaim))
            return false;

        return PlayerPrefs.GetInt(ChallengeGlobalClaim) == 1;
    }

    public void SetChallengeGlobalClaim(bool value)
    {
        PlayerPrefs.SetInt(ChallengeGlobalClaim, value ? 1 : 0);
    }

    public int GetChallengeGlobalOffset()
    {
        if (!PlayerPrefs.HasKey(ChallengeGlobalOffsetKey))
            return 0;

        return PlayerPrefs.GetInt(ChallengeGlobalOffsetKey);
    }

    /// <summary>
    /// As with the per-slot offsets, an absent value starts from 0 before the increment is added.
    /// </summary>
    public void IncrementChallengeGlobalOffset(int increment = 1)
    {
        int current = GetChallengeGlobalOffset();
        PlayerPrefs.SetInt(ChallengeGlobalOffsetKey, current + increment);
    }

    public void SetAchievementProgression(AchievementData achievement, int value)
    {
        PlayerPrefs.SetInt(AchievementProgressionKey + achievement.name, value);
    }

    /// <summary>
    /// This reads through GetAchievementProgression, so a missing key starts from 0 before the
    /// increment is added.
    /// </summary>
    public void IncrementAchievementProgression(AchievementData achievement, int increment = 1)
    {
        int current = GetAchievementProgression(achievement);
        SetAchievementProgression(achievement, current + increment);
    }

    public int GetAchievementProgression(AchievementData achievement)
    {
        if (!PlayerPrefs.HasKey(AchievementProgressionKey + achievement.name))
            return 0;

        return PlayerPrefs.GetInt(AchievementProgressionKey + achievement.name);
    }

    /// <summary>
    /// Each level has its own claim flag, so claiming level 2 does not mark level 1.
    /// </summary>
    public void SetAchievementClaimed(AchievementData achievement, int level, bool value = true)
    {
        PlayerPrefs.SetInt(AchievementClaimedKey + achievement.name + level.ToString(), value ? 1 : 0);
    }

    public bool GetAchievementClaimed(AchievementData achievement, int level)
    {
        if (!PlayerPrefs.HasKey(AchievementClaimedKey + achievement.name + level.ToString()))
            return false;

        return PlayerPrefs.GetInt(AchievementClaimedKey + achievement.name + level.ToString()) == 1;
    }

    public void SetPlayerLevel(int level)
    {
        PlayerPrefs.SetInt(PlayerLevelKey, level);
    }

    /// <summary>
    /// A player with no saved level starts at level 1, and GetPlayerXP falls back to 0.
    /// </summary>
    public int GetPlayerLevel()
    {
        return PlayerPrefs.GetInt(PlayerLevelKey, 1);
    }

    public void SetPlayerXP(int xp)
    {
        PlayerPrefs.SetInt(PlayerXpKey, xp);
    }

    public int GetPlayerXP()
    {
        return PlayerPrefs.GetInt(PlayerXpKey, 0);
    }
}
