using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>Jobs 1 to 11 of shared/JOBS.md, each started from the main menu as a player does.</summary>
public class JobTests1 : GameTest
{
    string Ball { get { return ((SkinData)Serializer.Get(Player.Instance, "m_CurrentSkin")).Name; } }

    /// <summary>Plays a run from the menu: invisible for a while, then until the highscores show.</summary>
    void PlayRun(float invisibleSeconds)
    {
        Do("debug isInvisible true", "click PlayButton", "wait " + invisibleSeconds, "debug isInvisible false");
        for (int i = 0; i < 120 && Mode != GameMode.HIGHSCORES; i++) Do("wait 0.5");
        Assert.Equal(GameMode.HIGHSCORES, Mode);
    }

    /// <summary>The seconds played, as the last level of the Run achievement shows them.</summary>
    int RunSeconds()
    {
        return int.Parse(Regex.Match(Screen, @"Progress: (\d+)/500\n  RewardAmount: 100").Groups[1].Value);
    }

    void Save(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
        PlayerPrefs.Save();
    }

    // Job 1: the saved best score, level and gems on the slid-in menu, the fade, the music, the banner and the badges.
    [Fact]
    public void Launch_ShowsTheMainMenuWithTheSavedProgress()
    {
        Save("HighScore", 42);
        Save("CurrencyCount", 7);
        Save("Achievement_Progression_Run", 10);
        Launch();
        Do("wait 1");
        string s = Screen;
        Assert.Equal(GameMode.MAIN_MENU, Mode);
        Assert.Contains("BestScore: BEST: 42", s);
        Assert.Contains("LevelNumber: 1\n  LevelName: Rookie", s);
        Assert.Contains("GemCount: 7", s);
        Assert.Contains("PlayButton", s);
        Assert.Equal(0f, TransitionView.Instance.m_Background.color.a);
        Assert.True(SoundManager.Instance.m_MusicSource.isPlaying);
        Assert.Equal("MusicIntro", SoundManager.Instance.m_MusicSource.clip.name);
        Assert.Equal("bottom", Heyzap.HZBannerAd.shownAt);
        var badges = Object.FindObjectOfType<MainMenuView>().GetComponentsInChildren<NotificationBadge>();
        Assert.Equal(new[] { false, true }, badges.Select(b => b.GetComponent<Image>().enabled));
    }

    // Job 2: play, steer to the X limit, followers and rows spawn, followers score on blocks, the ball dies.
    [Fact]
    public void PlayARun_SteersScoresAndDies()
    {
        Do("wait 1", "debug isInvisible true", "click PlayButton", "touch 540 1200", "touch 1080 1200", "wait 1");
        Assert.Equal(GameMode.GAME, Mode);
        Assert.Equal(2.2f, Player.Instance.transform.position.x, 2);
        Do("release", "wait 20");
        Assert.True(Score > 0);
        Assert.Contains("ScoreText: " + Score, Screen);
        Assert.NotNull(Object.FindObjectOfType<Square>());
        Assert.NotNull(Object.FindObjectOfType<Follower>());
        Do("debug isInvisible false");
        for (int i = 0; i < 120 && Mode == GameMode.GAME; i++) Do("wait 0.25");
        Assert.Equal(GameMode.DEAD, Mode);
        Do("wait 8");
        Assert.Equal(GameMode.HIGHSCORES, Mode);
    }

    // Job 3: with the cheat on, Save Me plays the video, clears the blocks, recentres the ball; a tap goes on with the same score.
    [Fact]
    public void SaveMe_RevivesWithTheSameScore()
    {
        Do("wait 1", "debug alwaysGetSaveMe true", "debug isInvisible true", "click PlayButton", "wait 10", "debug isInvisible false");
        for (int i = 0; i < 120 && !Screen.Contains("SaveMeButton"); i++) Do("wait 0.25");
        int score = Score;
        Assert.True(score > 0);
        Do("click SaveMeButton");
        Assert.Contains("[Ads] rewarded video shown to the end", Output.ToString());
        Assert.Equal(GameMode.SAVEME, Mode);
        Assert.Contains("TAP TO CONTINUE", Screen);
        Assert.Null(Object.FindObjectOfType<Square>());
        Assert.Equal(0f, Player.Instance.transform.position.x);
        Do("tap 540 960", "wait 1");
        Assert.Equal(GameMode.GAME, Mode);
        Assert.Equal(score, Score);
    }

    // Job 4: the run's score is a new best with its buttons, and the best shows on the menu after a restart.
    [Fact]
    public void Highscores_ShowAndKeepANewBest()
    {
        Do("wait 1");
        PlayRun(10);
        string s = Screen;
        Assert.Contains("NEW BEST!", s);
        Assert.Contains("NewBestScore: " + Score, s);
        foreach (string b in new[] { "RetryButton", "MainMenuButton", "ShopButton", "MissionsButton", "AchievementsButton", "LeaderboardButton", "ShareButton" })
        {
            Assert.Contains(b, s);
        }
        int best = Score;
        Restart();
        Do("wait 1");
        Assert.Contains("BestScore: BEST: " + best, Screen);
    }

    // Job 5: the gacha takes its price and unlocks a skin through the roll popup; a chosen skin is kept after a restart.
    [Fact]
    public void Shop_GachaUnlocksAndTheChosenSkinIsKept()
    {
        Do("wait 1", "debug gems 100", "click ShopButton", "wait 1");
        Assert.Equal(GameMode.SHOP, Mode);
        Do("click GachaButton", "wait 10");
        Assert.Equal(0, Gems);
        string won = Ball;
        Assert.NotEqual("WhiteBasic", won);
        Assert.Contains("PopupButtonText0: CLAIM", Screen);
        Do("click PopupButton0", "click WhiteBasic");
        Assert.Equal("WhiteBasic", Ball);
        Do("click " + won, "key Escape", "wait 1");
        Assert.Equal(GameMode.MAIN_MENU, Mode);
        Restart();
        Assert.Equal(won, Ball);
    }

    // Job 6: three challenges, progress from a run, a video skip completes one, the claim gives its gems and 1 XP.
    [Fact]
    public void DailyMissions_ProgressFromPlayAndClaim()
    {
        Do("wait 1", "click MissionsButton", "wait 1");
        Assert.Equal(GameMode.MISSIONS, Mode);
        Assert.Equal(3, Regex.Matches(Screen, "\n  Count: 0/").Count);
        Do("click BackButton", "wait 1");
        PlayRun(20);
        Do("click MissionsButton", "wait 1");
        ProgressionManager pm = ProgressionManager.Instance;
        // A run always moves these; which three come up depends on the day.
        if (pm.GetTodayChallenges(pm.GetTodayChallengeID()).Any(c => new[] { "Play", "KillEnemies", "KillEnemiesOneRun", "Highscore" }.Contains(c.name)))
            Assert.Matches("Count: (COMPLETED!|[1-9])", Screen);
        if (Screen.Contains("SkipButton")) Do("click SkipButton");
        MatchCollection done = Regex.Matches(Screen, @"Count: COMPLETED!\n  RewardAmount: (\d+)");
        int gems = Gems, reward = done.Sum(m => int.Parse(m.Groups[1].Value));
        Assert.True(reward > 0);
        Do("click ClaimButton");
        Assert.Equal(gems + reward, Gems);
        Assert.Contains("LevelXp: " + done.Count + "/5", Screen);
        Assert.Contains("PopupText: You received " + reward + " gems!", Screen);
    }

    // Job 7: the seconds played add up across runs; the claim pays every reached level and moves it to the completed tab.
    [Fact]
    public void Achievements_ProgressAcrossRunsAndClaim()
    {
        Do("wait 1");
        PlayRun(6);
        Do("click AchievementsButton", "wait 1");
        int first = RunSeconds();
        Assert.True(first >= 6);
        Do("click BackButton", "wait 1");
        PlayRun(6);
        Do("click AchievementsButton", "wait 1");
        int second = RunSeconds();
        Assert.True(second >= first + 6);
        int gems = Gems;
        Assert.Contains("Objective: Play for 10 seconds", Screen);
        Do("click ClaimButton");
        Assert.True(Gems >= gems + 10);
        Assert.DoesNotContain("ClaimButton", Screen);
        Assert.DoesNotContain("Objective: Play for 10 seconds", Screen);
        Do("click PopupButton0", "click CompletedTab", "wait 1");
        Assert.Contains("Objective: Play for 10 seconds\n  Progress: 10/10", Screen);
    }

    // Job 8: the XP of five claimed levels takes the player to level 3, with the level-up notice and the bronze milestone ball.
    [Fact]
    public void PlayerLevel_ClaimsLevelUpAndUnlockTheMilestoneBall()
    {
        Save("Achievement_Progression_Run", 500);
        Launch();
        Do("wait 1", "click AchievementsButton", "wait 1", "click ClaimButton", "wait 1");
        Assert.Equal(210, Gems);
        string s = Screen;
        Assert.Contains("LevelNumber: 3\n  LevelName: Runner\n  LevelXp: 2/10", s);
        Assert.Contains("LevelUpNotificationText: LEVEL UP! / Apprentice", s);
        Assert.Contains("PopupText: You received 210 gems!", s);
        Do("click PopupButton0", "wait 1");
        Assert.Contains("PopupTitle: CONGRATULATIONS!", Screen);
        Assert.Equal("LevelBronze", Ball);
    }

    // Job 9: completed missions slide in during a run, one at a time, the next after the first.
    [Fact]
    public void Notifications_MissionsCompleteSlideInOneAtATime()
    {
        Do("wait 1", "debug isInvisible true", "click PlayButton");
        Assert.DoesNotContain("MissionNotificationText", Screen);
        var firstObjectives = new[] { ("CollectGacha", 1), ("CollectGem", 10), ("CollectGemOneRun", 3), ("DestroyBlock", 20), ("DestroyBlockOneRun", 5), ("Highscore", 10), ("KillEnemies", 20), ("KillEnemiesOneRun", 5), ("Play", 2) };
        foreach (var (mission, count) in firstObjectives)
        {
            Do("debug mission " + mission, "debug incrementation " + count, "debug SetProgression");
        }
        Do("wait 1");
        string first = Regex.Match(Screen, "MissionNotificationText: MISSION COMPLETE! / (.+)").Groups[1].Value;
        Assert.NotEmpty(first);
        Do("wait 3");
        Assert.Contains(first, Screen);
        Do("wait 1.5");
        Assert.Contains(first, Screen);
        Do("wait 1.5");
        string second = Regex.Match(Screen, "MissionNotificationText: MISSION COMPLETE! / (.+)").Groups[1].Value;
        Assert.NotEmpty(second);
        Assert.NotEqual(first, second);
    }

    // Job 10: the first launch on the next day adds day 2's gems and shows the gift popup on day 2.
    [Fact]
    public void DailyGift_NextDayGivesTheSecondDay()
    {
        Do("quit");
        PlayerPrefs.SetString("LastSessionDate", DateTime.Now.AddDays(-1).ToString(System.Globalization.CultureInfo.InvariantCulture));
        PlayerPrefs.Save();
        Launch();
        Do("wait 1");
        Assert.Equal(20, Gems);
        Assert.Contains("PopupTitle: DAILY GIFT", Screen);
        DailyGiftBlock today = PopupView.Instance.GetComponentsInChildren<DailyGiftBlock>().Single(b => b.m_Background.color == b.m_CurrentDayColor);
        Assert.Equal("Day 2", today.m_DayText.text);
        Assert.Equal("20", today.m_RewardAmount.text);
        Do("click PopupButton0");
        Assert.Contains("PopupText: You received 20 gems!", Screen);
        Restart();
        Do("wait 1");
        Assert.Equal(20, Gems);
        Assert.DoesNotContain("DAILY GIFT", Screen);
    }

    // Job 11: sound off is kept after a restart; no ads answers unpaid; credits; back to the menu.
    [Fact]
    public void Settings_SoundNoAdsCreditsAndBack()
    {
        Do("wait 1", "click SettingsButton", "wait 1");
        Assert.Equal(GameMode.SETTINGS, Mode);
        Assert.Contains("SoundText: SOUND: ON", Screen);
        Do("click SoundButton");
        Assert.Contains("SoundText: SOUND: OFF", Screen);
        Do("click NoAdsButton", "wait 1");
        Assert.Contains("[IAP] purchase of noads declined: not paid", Output.ToString());
        Assert.Contains("PopupText: The purchase failed.", Screen);
        Do("click PopupButton0", "click CreditsButton");
        Assert.Contains("PopupText: Game design / Programming / Art / Sound", Screen);
        Do("click PopupButton0", "click FacebookButton", "pause", "resume", "wait 1");
        Assert.Contains("[Browser] opened fb://", Output.ToString());
        Assert.DoesNotContain("[Browser] opened https://www.facebook.com", Output.ToString());
        Do("click BackButton", "wait 1");
        Assert.Equal(GameMode.MAIN_MENU, Mode);
        Restart();
        Do("wait 1", "click SettingsButton", "wait 1");
        Assert.Contains("SoundText: SOUND: OFF", Screen);
        Assert.True(SoundManager.Instance.m_MusicSource.mute);
    }
}
