#define PROGRESSION
// The progression methods are [Conditional("PROGRESSION")]: without this symbol their calls here compile to nothing.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Heyzap;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>The rules, branches and error paths the jobs rest on, through the scene's own managers and buttons.</summary>
public class RuleTests : GameTest
{
    const string NoVideo = "PopupText: No video available, try again later.";
    static readonly string[] GachaBalls = { "Aurora", "Blue", "Cyan", "Green", "Orange", "Purple", "Red", "Sunset", "Yellow" };

    GameManager Gm { get { return GameManager.Instance; } }
    ProgressionManager Pm { get { return ProgressionManager.Instance; } }
    SaveManager Sm { get { return SaveManager.Instance; } }
    ChallengeData[] Today { get { return Pm.GetTodayChallenges(Pm.GetTodayChallengeID()); } }
    string Yesterday { get { return DateTime.Now.AddDays(-1).ToString(CultureInfo.InvariantCulture); } }

    static List<T> Live<T>() where T : Component
    {
        return Engine.Roots.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<T>()).Where(c => c != null).ToList();
    }

    int Progress(string achievement)
    {
        return Sm.GetAchievementProgression(Pm.GetAchievements().First(a => a.name == achievement));
    }

    /// <summary>Saves the given PlayerPrefs, starts the program again and lets the menu slide in.</summary>
    void Relaunch(params (string key, object value)[] prefs)
    {
        foreach (var (key, value) in prefs)
        {
            if (value is int i) PlayerPrefs.SetInt(key, i);
            else PlayerPrefs.SetString(key, (string)value);
        }
        PlayerPrefs.Save();
        Launch();
        Do("wait 1");
    }

    /// <summary>Starts a run and kills the ball at once, as a block would, then waits out the death.</summary>
    void PlayAndDie(string button = "PlayButton")
    {
        Do("click " + button, "wait 0.5");
        Player.Instance.Kill();
        Do("wait 2");
    }

    string GiftDay()
    {
        return PopupView.Instance.GetComponentsInChildren<DailyGiftBlock>().Single(b => b.m_Background.color == b.m_CurrentDayColor).m_DayText.text;
    }

    // Phases: never below the minimum or above the maximum score, 3 picks in 10 at chance 3, always at chance 10.
    [Fact]
    public void Phase_PicksOnlyWithinItsScoresAndAtItsChance()
    {
        Phase p = Gm.m_Phases[2];
        Assert.Equal(0, Enumerable.Range(0, 50).Count(i => p.TryPick(7)));
        Assert.InRange(Enumerable.Range(0, 1000).Count(i => p.TryPick(100000)), 240, 360);
        p.chance = 10;
        p.maxScore = 20;
        Assert.Equal(50, Enumerable.Range(0, 50).Count(i => p.TryPick(8)));
        Assert.True(p.TryPick(20));
        Assert.False(p.TryPick(21));
    }

    // Phases: active for min..max turns spawning its own spawners, then cooling down its turns, then free again.
    [Fact]
    public void Phase_SpawnsItsTurnsThenCoolsDownThenEnds()
    {
        Phase p = Gm.m_Phases[0];
        p.chance = 10;
        var turns = new HashSet<int>();
        var picked = new HashSet<ObstacleSpawner>();
        for (int run = 0; run < 60; run++)
        {
            Assert.True(p.TryPick(40));
            int spawns = 0;
            ObstacleSpawner s;
            Phase.State state;
            do
            {
                state = p.MoveNext(40, out s);
                Assert.NotNull(s);
                picked.Add(s);
                spawns++;
            }
            while (state == Phase.State.Active && spawns < 10);
            Assert.Equal(Phase.State.CoolingDown, state);
            Assert.Equal(Phase.State.CoolingDown, p.MoveNext(40, out s));
            Assert.Null(s);
            Assert.True(p.isActive);
            Assert.Equal(Phase.State.Inactive, p.MoveNext(40, out s));
            Assert.Null(s);
            Assert.False(p.isActive);
            turns.Add(spawns);
        }
        Assert.Equal(new[] { 2, 3, 4 }, turns.OrderBy(t => t));
        Assert.True(picked.SetEquals(p.spawners));
        // No turn drawn and no cooldown: one spawn, then free again.
        p.minTurns = p.maxTurns = p.cooldownTurns = 0;
        Assert.True(p.TryPick(40));
        Assert.Equal(Phase.State.CoolingDown, p.MoveNext(40, out ObstacleSpawner last));
        Assert.NotNull(last);
        Assert.Equal(Phase.State.Inactive, p.MoveNext(40, out last));
    }

    // Spawners: a static row has 3 blocks of 1..5 on distinct spawn points and no gem unless one is needed; overriding values come first.
    [Fact]
    public void Spawner_RowsHaveTheirCountOnDistinctPointsAndTheirOverridingValues()
    {
        var points = SpaceManager.Instance.m_SquareSpawnPoints.Select(t => t.position).ToList();
        List<Square> row = null;
        for (int i = 0; i < 10; i++)
        {
            List<Square> before = Live<Square>();
            ObstacleSpawner.GetInstance(Gm.m_StaticSpawner).Spawn();
            row = Live<Square>().Except(before).ToList();
            Assert.Equal(3, row.Count);
            Assert.Equal(3, row.Select(q => q.transform.position).Distinct().Count());
            Assert.All(row, q => Assert.Contains(q.transform.position, points));
            Assert.All(row, q => Assert.InRange(int.Parse(q.m_CountText.text), 1, 5));
        }
        Assert.Empty(Live<Gem>());
        row = Live<Square>();
        ObstacleSpawner.GetInstance(Gm.m_Phases[2].spawners[0]).Spawn();
        Assert.Equal(new[] { "1", "2" }, Live<Square>().Except(row).Select(q => q.m_CountText.text).OrderBy(t => t));
    }

    // Spawners: a needed gem takes a point no block holds; a spawner that can't hold gems spawns none.
    [Fact]
    public void Spawner_GemTakesAFreePointOnlyWhenNeededAndAllowed()
    {
        Gm.m_GemRowInterval = 1;
        GameManager.disablePhases = true;
        HZIncentivizedAd.noFill = true;
        Do("wait 1", "debug isInvisible true", "click PlayButton", "wait 6");
        Assert.NotEmpty(Live<Gem>());
        var blocks = Live<Square>().Select(q => q.transform.position).ToList();
        Assert.All(Live<Gem>(), g => Assert.DoesNotContain(g.transform.position, blocks));
        Do("debug isInvisible false");
        Player.Instance.Kill();
        Do("wait 2");
        Assert.Equal(GameMode.HIGHSCORES, Mode);
        Assert.Empty(Live<Square>());
        Assert.Empty(Live<Gem>());
        ObstacleSpawner.GetInstance(Gm.m_Phases[0].spawners[2]).Spawn();
        List<Square> gate = Live<Square>();
        Assert.Equal(new[] { "2", "2" }, gate.Select(q => q.m_CountText.text));
        Assert.Empty(Live<Gem>());
        ObstacleSpawner.GetInstance(Gm.m_StaticSpawner).Spawn();
        Gem gem = Assert.Single(Live<Gem>());
        Assert.DoesNotContain(gem.transform.position, Live<Square>().Except(gate).Select(q => q.transform.position));
    }

    // Blocks: the value picks the colour (1-5, 7, other); each follower hit lowers it, scores 1 and kills the follower; 0 explodes it.
    [Fact]
    public void Square_ValueSetsTheColourAndFollowerHitsCountItDown()
    {
        Square sq = PoolManager.Instance.GetInstance("SquarePool").GetComponent<Square>();
        List<Color> colours = sq.m_Colors;
        for (int i = 0; i < 40; i++)
        {
            sq.Init(null);
            int v = int.Parse(sq.m_CountText.text);
            Assert.InRange(v, 1, 5);
            Assert.Equal(colours[v - 1], sq.m_Renderer.material.color);
        }
        sq.Init(null, 7);
        Assert.Equal(colours[5], sq.m_Renderer.material.color);
        Follower f = PoolManager.Instance.GetInstance("FollowerPool").GetComponent<Follower>();
        sq.OnFollowerTouched(f);
        Assert.Equal("6", sq.m_CountText.text);
        Assert.Equal(colours[6], sq.m_Renderer.material.color);
        Assert.Equal(1, Score);
        Assert.False(f.gameObject.activeSelf);
        Assert.Equal(0, Progress("DestroyBlocks"));
        sq.Init(null, 2);
        sq.OnFollowerTouched(PoolManager.Instance.GetInstance("FollowerPool").GetComponent<Follower>());
        Assert.True(sq.gameObject.activeSelf);
        Assert.Equal(colours[0], sq.m_Renderer.material.color);
        sq.OnFollowerTouched(PoolManager.Instance.GetInstance("FollowerPool").GetComponent<Follower>());
        Assert.False(sq.gameObject.activeSelf);
        Assert.Contains(Live<Effect>(), e => e.m_PoolName == "SquareExplosionPool");
        Assert.Equal(1, Progress("DestroyBlocks"));
    }

    // Pooling: a freed instance is handed out again; freeing it twice doesn't hand it out twice.
    [Fact]
    public void Pool_ReusesAFreedInstanceAndIgnoresADoubleFree()
    {
        PoolManager pool = PoolManager.Instance;
        GameObject a = pool.GetInstance("GemPool");
        pool.FreeInstance("GemPool", a);
        pool.FreeInstance("GemPool", a);
        Assert.False(a.activeSelf);
        Assert.Same(a, pool.GetInstance("GemPool"));
        Assert.True(a.activeSelf);
        Assert.NotSame(a, pool.GetInstance("GemPool"));
    }

    // Pooling: a spawner goes back to its asset's pool once its blocks fell off the screen, and spawns anew from there,
    // its moving block again one spacing beside the static one.
    [Fact]
    public void Pool_SpawnerIsReusedOnceItsBlocksLeftTheScreen()
    {
        ObstacleSpawner asset = Gm.m_Phases[1].spawners[1], s = ObstacleSpawner.GetInstance(asset);
        s.Spawn();
        for (int i = 0; i < 40; i++) Assert.True(s.Update());
        foreach (Square q in Live<Square>()) q.transform.position = new Vector3(0, -100, 0);
        Do("wait 0.1");
        Assert.Empty(Live<Square>());
        Assert.False(s.Update());
        Assert.Same(s, ObstacleSpawner.GetInstance(asset));
        s.Spawn();
        Assert.True(s.Update());
        float[] x = Live<Square>().Select(q => q.transform.position.x).ToArray();
        Assert.Equal(2, x.Length);
        Assert.InRange(Math.Abs(x[0] - x[1]), 0.9f, 1.1f);
    }

    // Daily missions: three different challenges, the same ones after a restart the same day.
    [Fact]
    public void Challenges_SameDaySameThreeAfterARestart()
    {
        string[] first = Today.Select(c => c.name).ToArray();
        Assert.Equal(3, first.Distinct().Count());
        Restart();
        Assert.Equal(first, Today.Select(c => c.name));
    }

    // Daily missions, next day: an unfinished challenge stays with its progress; a claimed one levels up and starts over; the global claim resets.
    [Fact]
    public void Challenges_NextDayKeepsUnfinishedOnesAndLevelsUpClaimedOnes()
    {
        int today = Pm.GetTodayChallengeID();
        ChallengeData[] before = Pm.GetTodayChallenges(today - 1);
        Relaunch(("ChallengeDay_", today - 1), ("Challenge_Claimed_0", 1), ("Challenge_0", before[0][0].Objective),
            ("Challenge_1", 1), ("Challenge_Global_Claim_", 1));
        ChallengeData[] now = Today;
        Assert.Equal(before[1].name, now[1].name);
        Assert.Equal(before[2].name, now[2].name);
        Assert.Equal(1, Sm.GetChallengeProgression(1));
        Assert.Equal(0, Sm.GetChallengeProgression(0));
        Assert.Equal(0, Sm.GetChallengeClaimed(0));
        Assert.Equal(1, Sm.GetChallengeLevel(before[0]));
        Assert.Equal(0, Sm.GetChallengeLevel(before[1]));
        Assert.False(Sm.GetChallengeGlobalClaim());
    }

    // Daily missions: a one-run challenge loses an unfinished run's progress but keeps a reached one; others add up; both stop at the objective.
    [Fact]
    public void Challenges_OneRunProgressResetsUnlessReachedOthersAddUp()
    {
        ChallengeData[] c = Today.OrderByDescending(x => x[0].Objective).ToArray();
        ChallengeData oneRun = c[0], total = c[1];
        oneRun.ResetOnLaunch = true;
        total.ResetOnLaunch = false;
        int a = Pm.GetChallengeIndex(oneRun), b = Pm.GetChallengeIndex(total);
        Pm.IncrementChallenge(oneRun.name, oneRun[0].Objective - 1);
        Pm.IncrementChallenge(total.name, 1);
        Pm.ApplyChallengeScore();
        Assert.Equal(0, Sm.GetChallengeProgression(a));
        Assert.Equal(1, Sm.GetChallengeProgression(b));
        Pm.IncrementChallenge(oneRun.name, oneRun[0].Objective + 5);
        Pm.IncrementChallenge(total.name, 1);
        Pm.ApplyChallengeScore();
        Assert.Equal(oneRun[0].Objective, Sm.GetChallengeProgression(a));
        Assert.Equal(2, Sm.GetChallengeProgression(b));
        Pm.IncrementChallenge(total.name, 100);
        Pm.ApplyChallengeScore();
        Assert.Equal(total[0].Objective, Sm.GetChallengeProgression(b));
    }

    // Daily missions: only reached challenges are claimed, each once, for gems and 1 XP; the global 75 comes once, after all three.
    [Fact]
    public void Challenges_ClaimReachedOnesOnceThenTheGlobalRewardOnce()
    {
        ChallengeData[] c = Today;
        Pm.IncrementChallenge(c[0].name, c[0][0].Objective);
        Pm.ApplyChallengeScore();
        Assert.True(Pm.CanClaimChallenges());
        Assert.True(Pm.ClaimChallenges());
        int gems = c[0][0].Reward;
        Assert.Equal(gems, Gems);
        Assert.Equal(1, Pm.playerXp);
        Assert.False(Pm.ClaimChallenges());
        Assert.False(Pm.CanClaimChallenges());
        Pm.ClaimChallengeGlobal();
        Assert.Equal(gems, Gems);
        for (int i = 1; i < 3; i++)
        {
            Pm.IncrementChallenge(c[i].name, c[i][0].Objective);
            Pm.ApplyChallengeScore();
            Assert.True(Pm.ClaimChallenges());
            gems += c[i][0].Reward;
        }
        Assert.Equal(gems, Gems);
        Assert.Equal(3, Pm.playerXp);
        Assert.True(Pm.CanClaimChallenges());
        Pm.ClaimChallengeGlobal();
        Pm.ClaimChallengeGlobal();
        Assert.Equal(gems + 75, Gems);
        Assert.False(Pm.CanClaimChallenges());
    }

    // Achievements: every reached level is claimed once for its gems and 3 XP, which levels the player up; unreached levels stay.
    [Fact]
    public void Achievements_ClaimEveryReachedLevelOnceAndLevelUp()
    {
        AchievementData balls = Pm.GetAchievements().First(a => a.name == "Balls");
        Assert.False(Pm.CanClaimAchievements());
        Pm.IncrementAchievement("Balls", 6);
        Assert.True(Pm.CanClaimAchievements());
        Pm.ClaimAchievements();
        Assert.Equal(30, Gems);
        Pm.ClaimAchievements();
        Assert.Equal(30, Gems);
        Assert.False(Pm.CanClaimAchievements());
        Assert.False(Pm.IsAchievementClaimed(balls, 2));
        Assert.Equal(2, Pm.playerLevel);
        Assert.Equal(1, Pm.playerXp);
        Restart();
        Assert.Equal(2, Pm.playerLevel);
        Assert.Equal(1, Pm.playerXp);
        Assert.Equal(30, Gems);
    }

    // Player level: reaching level 6 from 5 unlocks every milestone ball up to it (bronze missed, silver), each counted once, silver shown.
    [Fact]
    public void Level_MilestoneBallsPassedOnTheWayAreAllUnlocked()
    {
        Relaunch(("Player_Level", 5), ("Player_XP", 14));
        Pm.IncrementChallenge(Today[0].name, Today[0][0].Objective);
        Do("click MissionsButton", "wait 1", "click ClaimButton");
        Assert.Equal(6, Pm.playerLevel);
        Assert.True(Sm.IsSkinUnlocked("LevelBronze"));
        Assert.True(Sm.IsSkinUnlocked("LevelSilver"));
        Assert.False(Sm.IsSkinUnlocked("LevelGold"));
        Assert.Equal(2, Progress("Balls"));
        Do("click PopupButton0", "wait 2");
        Assert.Contains("PopupTitle: CONGRATULATIONS!", Screen);
        Assert.Equal("LevelSilver", Player.Instance.selectedSkin);
    }

    // Daily gift: a missed day starts over at day 1; the day after day 5 is day 1 again.
    [Fact]
    public void DailyGift_MissedDayStartsOverAndDayFiveWraps()
    {
        Relaunch(("LastSessionDate", DateTime.Now.AddDays(-3).ToString(CultureInfo.InvariantCulture)), ("CurrentRewardStep", 2));
        Assert.Equal(10, Gems);
        Assert.Equal("Day 1", GiftDay());
        Relaunch(("LastSessionDate", Yesterday), ("CurrentRewardStep", 4));
        Assert.Equal(20, Gems);
        Assert.Equal("Day 1", GiftDay());
        Relaunch(("LastSessionDate", DateTime.Now.AddHours(-2).ToString(CultureInfo.InvariantCulture)));
        Assert.Equal(20, Gems);
        Assert.DoesNotContain("DAILY GIFT", Screen);
        // A session saved under one culture and read under another the same day gives no gift.
        CultureInfo culture = CultureInfo.CurrentCulture;
        try
        {
            CultureInfo.CurrentCulture = new CultureInfo("en-US");
            Restart();
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            Restart();
            Do("wait 1");
            Assert.Equal(20, Gems);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    // Daily gift: day 5 gives the locked secret ball instead of gems; once it is owned, day 5 gives its 50 gems.
    [Fact]
    public void DailyGift_DayFiveGivesTheSecretBallWhileItIsLocked()
    {
        Relaunch(("LastSessionDate", Yesterday), ("CurrentRewardStep", 3));
        Assert.Equal("Day 5", GiftDay());
        Assert.Equal(0, Gems);
        Do("click PopupButton0", "wait 2");
        Assert.True(Sm.IsSkinUnlocked("Galaxy"));
        Assert.Contains("PopupText: You unlocked a special ball!", Screen);
        Assert.Equal("Galaxy", Player.Instance.selectedSkin);
        Relaunch(("LastSessionDate", Yesterday), ("CurrentRewardStep", 3));
        Assert.Equal(50, Gems);
    }

    // Save me: offered once a run; the second death of the run goes to the highscores; the next run offers it again.
    [Fact]
    public void SaveMe_OfferedOnceARunAndAgainTheNextRun()
    {
        GameManager.alwaysGetSaveMe = true;
        Do("wait 1");
        PlayAndDie();
        Do("click SaveMeButton", "tap 540 960", "wait 0.5");
        Assert.Equal(GameMode.GAME, Mode);
        Player.Instance.Kill();
        Do("wait 2");
        Assert.Equal(GameMode.HIGHSCORES, Mode);
        PlayAndDie("RetryButton");
        Assert.Equal(GameMode.DEAD, Mode);
        Assert.Contains("SaveMeButton", Screen);
    }

    // Save me: a video stopped before its end ends the run; no video at all shows the video-failed popup and goes on as the code says.
    [Fact]
    public void SaveMe_AStoppedVideoEndsTheRunAndAMissingOneShowsThePopup()
    {
        GameManager.alwaysGetSaveMe = true;
        HZIncentivizedAd.incomplete = true;
        Do("wait 1");
        PlayAndDie();
        Do("click SaveMeButton");
        Assert.Equal(GameMode.HIGHSCORES, Mode);
        HZIncentivizedAd.incomplete = false;
        HZIncentivizedAd.noFill = true;
        PlayAndDie("RetryButton");
        Do("click SaveMeButton");
        Assert.Contains(NoVideo, Screen);
        Assert.Equal(GameMode.SAVEME, Mode);
    }

    // Gems: a spend larger than the balance leaves 0, not less; the counter shows at most 99999 while the balance is kept.
    [Fact]
    public void Currency_NeverBelowZeroAndTheCounterCapsItsDisplay()
    {
        Do("wait 1", "debug gems 30");
        Gm.AddCurrency(-50);
        Assert.Equal(0, Gems);
        Assert.Contains("GemCount: 0", Screen);
        Gm.AddCurrency(150000);
        Assert.Contains("GemCount: 99999", Screen);
        Restart();
        Assert.Equal(150000, Gems);
    }

    // Localization CSV: quoted commas and line ends, "" escapes, \n, CRLF, unknown keys skipped; a language without a column reads English.
    [Fact]
    public void Csv_ParsesQuotesEscapesAndFallsBackToEnglish()
    {
        string csv = "Key,en,fr\r\nLabel_Play,PLAY,JOUER\r\nLabel_Shop,\"SHOP, NOW\",\"LA \"\"BOUTIQUE\"\"\"\n"
            + "Popup_Close,ONE\\nTWO,\"UN\nDEUX\"\nNoSuchKey,x,y\nLabel_Rate,RATE,NOTER";
        Dictionary<int, string> fr = null, de = null;
        CsvParser.ParseLocalizationCSV(csv, "fr", ref fr, true, 10);
        Assert.Equal(4, fr.Count);
        Assert.Equal("JOUER", fr[(int)LocalizationKey.Label_Play]);
        Assert.Equal("LA \"BOUTIQUE\"", fr[(int)LocalizationKey.Label_Shop]);
        Assert.Equal("UN\nDEUX", fr[(int)LocalizationKey.Popup_Close]);
        Assert.Equal("NOTER", fr[(int)LocalizationKey.Label_Rate]);
        CsvParser.ParseLocalizationCSV(csv, "de", ref de, true, 10);
        Assert.Equal("SHOP, NOW", de[(int)LocalizationKey.Label_Shop]);
        Assert.Equal("ONE\nTWO", de[(int)LocalizationKey.Popup_Close]);
        Assert.Equal("RATE", de[(int)LocalizationKey.Label_Rate]);
    }

    // Skins: a locked ball can't be chosen; a social ball unlocks, counts once and opens its page only the first time.
    [Fact]
    public void Skins_LockedBallIsNotChosenAndASocialBallOpensItsPageOnce()
    {
        Do("wait 1", "click ShopButton", "wait 1");
        ShopView.Instance.SelectSkin("Red");
        Assert.Equal("WhiteBasic", Player.Instance.selectedSkin);
        Assert.Throws<ArgumentException>(() => Do("click Red"));
        Do("click Facebook", "wait 1", "click PopupButton0", "click Facebook");
        Assert.True(Sm.IsSkinUnlocked("Facebook"));
        Assert.Equal("Facebook", Player.Instance.selectedSkin);
        Assert.Single(Output.ToString().Split('\n'), l => l.StartsWith("[Browser] opened") && l.Contains("facebook"));
        Assert.Equal(1, Progress("Balls"));
    }

    // Gacha: each roll unlocks one of the locked gacha balls only, and takes its price once.
    [Fact]
    public void Gacha_RollsOnlyLockedGachaBallsAndTakesThePriceOnce()
    {
        var prefs = GachaBalls.Where(n => n != "Red" && n != "Aurora").Select(n => (n + "_Unlocked", (object)1)).ToList();
        prefs.Add(("CurrencyCount", 250));
        Relaunch(prefs.ToArray());
        Do("click ShopButton", "wait 1", "click GachaButton");
        Assert.Equal(150, Gems);
        Do("wait 10");
        string won = Player.Instance.selectedSkin;
        Assert.Contains(won, new[] { "Red", "Aurora" });
        Assert.Equal(150, Gems);
        Do("click PopupButton0", "click GachaButton", "wait 10");
        Assert.Equal(won == "Red" ? "Aurora" : "Red", Player.Instance.selectedSkin);
        foreach (string other in new[] { "Galaxy", "LevelBronze", "Facebook" }) Assert.False(Sm.IsSkinUnlocked(other));
        Assert.Equal(50, Gems);
        Assert.Contains("GemCount: 50", Screen);
    }

    // Gacha: not offered with fewer gems than its price, nor when every gacha ball is owned (secret, level, social ones locked).
    [Fact]
    public void Gacha_NotOfferedWithTooFewGemsOrNoLockedGachaBall()
    {
        Do("wait 1", "debug gems 99", "click ShopButton", "wait 1");
        Assert.False(ShopView.Instance.m_GatchaButton.interactable);
        var prefs = GachaBalls.Select(n => (n + "_Unlocked", (object)1)).ToList();
        prefs.Add(("CurrencyCount", 200));
        Relaunch(prefs.ToArray());
        Do("click ShopButton", "wait 1");
        Assert.False(ShopView.Instance.m_GatchaButton.interactable);
        Assert.Equal(200, Gems);
    }

    // Store: an unknown product is refused; a paid pack adds its gems, is reported to attribution, and can be bought again.
    [Fact]
    public void Store_PaidPackIsReportedAndAnUnknownProductRefused()
    {
        var answers = new List<bool>();
        Assert.False(IapManager.Instance.Buy("gems_huge", (ok, id, error) => answers.Add(ok)));
        Assert.Equal(new[] { false }, answers);
        UnityPurchasing.answerPaid = true;
        Do("wait 1", "click StoreButton", "click BuyGemsButton(Clone)#3");
        Assert.Equal(2000, Gems);
        Assert.Contains("[Tenjin] transaction gems_large x1 at 9.99 USD", Output.ToString());
        Do("click BuyGemsButton(Clone)#3");
        Assert.Equal(4000, Gems);
    }

    // No ads: a restore that finds nothing changes nothing; one that finds the purchase removes the banner, and the flag is kept.
    [Fact]
    public void NoAds_RestoreFindsNothingThenTheOwnedPurchaseWhichIsKept()
    {
        Do("wait 1", "click SettingsButton", "wait 1", "click RestoreButton");
        Assert.Contains("PopupText: Searching for your purchases...", Screen);
        Do("wait 1.5", "click PopupButton0");
        Assert.Equal("bottom", HZBannerAd.shownAt);
        Assert.False(AdsManager.Instance.hasBoughtNoAds);
        UnityPurchasing.owned.Add("noads");
        Do("click RestoreButton");
        Assert.Contains("PopupText: Ads removed. Thank you!", Screen);
        Assert.Null(HZBannerAd.shownAt);
        UnityPurchasing.owned.Clear();
        Restart();
        Do("wait 1");
        Assert.Null(HZBannerAd.shownAt);
        Assert.True(AdsManager.Instance.hasBoughtNoAds);
    }

    // No ads: a store receipt seen at launch sets the flag: no banner, no interstitial after a run, no no-ads offer in the store.
    [Fact]
    public void NoAds_AReceiptSeenAtLaunchRemovesAdsAndTheOffer()
    {
        UnityPurchasing.owned.Add("noads");
        HZIncentivizedAd.noFill = true;
        Relaunch();
        Assert.Null(HZBannerAd.shownAt);
        PlayAndDie();
        Assert.Equal(GameMode.HIGHSCORES, Mode);
        Assert.DoesNotContain("interstitial shown", Output.ToString());
        Do("click StoreButton");
        Assert.Contains("PackGems: 250", Screen);
        Assert.DoesNotContain("NoAdsButton", Screen);
    }

    // Rewarded videos: none available shows the video-failed popup, a stopped one gives nothing, a full one the shop's 20 gems.
    [Fact]
    public void Ads_AnUnavailableOrStoppedVideoGivesNoGems()
    {
        HZIncentivizedAd.noFill = true;
        Do("wait 1", "click ShopButton", "wait 1", "click FreeGemsButton");
        Assert.Contains(NoVideo, Screen);
        Do("click PopupButton0");
        HZIncentivizedAd.noFill = false;
        HZIncentivizedAd.incomplete = true;
        Do("click FreeGemsButton");
        Assert.Contains("[Ads] rewarded video shown, stopped before the end", Output.ToString());
        Assert.Equal(0, Gems);
        HZIncentivizedAd.incomplete = false;
        Do("click FreeGemsButton");
        Assert.Equal(20, Gems);
    }

    // Daily missions: a skip with no video shows the popup and completes nothing; with a video it completes the challenge.
    [Fact]
    public void Missions_SkipNeedsAVideo()
    {
        HZIncentivizedAd.noFill = true;
        Do("wait 1", "click MissionsButton", "wait 1", "click SkipButton");
        Assert.Contains(NoVideo, Screen);
        Assert.Equal(0, Sm.GetChallengeProgression(0));
        Do("click PopupButton0");
        HZIncentivizedAd.noFill = false;
        Do("click SkipButton");
        Assert.Equal(Today[0][0].Objective, Sm.GetChallengeProgression(0));
        Assert.True(Pm.CanClaimChallenges());
        Assert.Equal(0, Gems);
    }

    // Missions: complete half adds half a row's objective, up to the objective.
    [Fact]
    public void Missions_CompleteHalfAddsHalfTheObjectiveUpToIt()
    {
        foreach (ChallengeData c in Today)
        {
            c.ResetOnLaunch = false;
            c.Levels[0].Objective = 5;
        }
        Do("wait 1", "click MissionsButton", "wait 1", "click CompleteHalfButton#2");
        Assert.Equal(2, Sm.GetChallengeProgression(1));
        Assert.Contains("Count: 2/5", Screen);
        Do("click CompleteHalfButton#2", "click CompleteHalfButton#2");
        Assert.Equal(5, Sm.GetChallengeProgression(1));
    }

    // Sound: a single clip plays as looping music.
    [Fact]
    public void Sound_OneClipPlaysAsLoopingMusic()
    {
        AudioClip clip = AudioClip.Create("Theme", 44100, 1, 44100, false);
        SoundManager.Instance.PlayMusic(clip);
        Do("wait 2");
        AudioSource music = SoundManager.Instance.m_MusicSource;
        Assert.True(music.clip == clip && music.loop && music.isPlaying);
    }
}
