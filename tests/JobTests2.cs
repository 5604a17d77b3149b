/*
 * Drives the game through text commands sent with Do (click, wait, debug, key, tap, pause,
 * resume). It then checks three things: the Screen dump string, the captured log in Output, and
 * static switches on the billing, social and ad classes. PlayAndDie is the shared way to reach the
 * highscores screen with a real score. Tests that change process-wide state (currency code,
 * GAME_LANGUAGE, screen resolution) put it back in finally, because those values outlive the test.
 * Launch and Restart rebuild the game, so anything read at start-up is changed first and then
 * followed by one of them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Heyzap;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 12 to 22 of shared/JOBS.md, each started as a player starts it.</summary>
public class JobTests2 : GameTest
{
    /// <summary>
    /// Social.bestScores is indexed with this id, and the leaderboard log line must contain it, so
    /// it has to be the id the game reports scores under.
    /// </summary>
    const string Board = "YOUR_LEADERBOARD_ID";

    public JobTests2()
    {
        // Every test body starts after one second of game time, so its first click reaches a menu
        // that has finished starting.
        Do("wait 1");
    }

    /// <summary>Plays a run with the invisible cheat for some seconds, then lets the ball die and waits for the highscores.</summary>
    void PlayAndDie(int seconds = 10)
    {
        // The ball can't die while invisible, so turning the cheat off after the wait lets the
        // next obstacle end the run. The loop then polls for up to 40 one-second waits.
        Do("debug isInvisible true", "click PlayButton", "wait " + seconds, "debug isInvisible false");
        for (int i = 0; i < 40 && Mode != GameMode.HIGHSCORES; i++) Do("wait 1");
        Assert.Equal(GameMode.HIGHSCORES, Mode);
    }

    static T Find<T>(string name) where T : Component
    {
        return GameObject.Find(name).GetComponent<T>();
    }

    /// <summary>
    /// The dump has one line starting "buttons: " followed by comma-separated names. Substring(9)
    /// drops that nine-character prefix, so "buttons: PlayButton, ShopButton" gives ["PlayButton",
    /// "ShopButton"]. First throws if no such line exists.
    /// </summary>
    string[] Buttons()
    {
        return Screen.Split('\n').First(l => l.StartsWith("buttons: ")).Substring(9).Trim().Split(", ");
    }

    /// <summary>
    /// Splitting on a substring gives one more piece than there are non-overlapping matches:
    /// "a|b|c" split on "|" is 3 pieces, so the result is 2.
    /// </summary>
    static int Count(string text, string part)
    {
        return text.Split(part).Length - 1;
    }

    /// <summary>
    /// A PNG starts with an 8-byte signature, then the first chunk's 4-byte length and 4-byte type
    /// at offsets 12 to 15. The assertion requires that type to be IHDR, whose width and height
    /// follow as big-endian 32-bit integers at offsets 16 and 20.
    /// </summary>
    static (int, int) PngSize(string path)
    {
        byte[] b = File.ReadAllBytes(path);
        // Builds a big-endian int from four bytes, so 00 00 04 38 gives 1080.
        Func<int, int> at = i => b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3];
        Assert.Equal("IHDR", System.Text.Encoding.ASCII.GetString(b, 12, 4));
        return (at(16), at(20));
    }

    // Job 12: the + by the gems lists the packs priced in the store's currency; unpaid buys fail, paid ones add the pack.
    [Fact]
    public void Store_ListsPacksAndBuysThroughBilling()
    {
        Do("click StoreButton");
        string s = Screen;
        Assert.Contains("PopupTitle: GEM STORE", s);
        // The three packs must appear back to back in this order. Removing \r makes the match work
        // with either line ending.
        Assert.Contains("PackGems: 250\n  PackPrice: $1.99\n  PackGems: 750\n  PackPrice: $4.99\n  PackGems: 2000\n  PackPrice: $9.99", s.Replace("\r", ""));
        Assert.Contains("NoAdsButton", s);
        // The first clone of the buy button is the small pack. While answerPaid is false the
        // purchase is declined, so the gems stay at 0.
        Do("click BuyGemsButton(Clone)");
        Assert.Contains("[IAP] purchase of gems_small declined", Output.ToString());
        Assert.Equal(0, Gems);
        UnityPurchasing.answerPaid = true;
        // The #2 suffix picks the second clone, and the 750 result confirms that it is the middle
        // pack.
        Do("click BuyGemsButton(Clone)#2");
        Assert.Equal(750, Gems);
        Assert.Contains("GemCount: 750", Screen);
        try
        {
            // The currency code is read when the store loads, hence the Launch. The finally block
            // sets it back to USD because the field is static.
            UnityPurchasing.isoCurrencyCode = "EUR";
            Launch();
            Do("wait 1", "click StoreButton");
            Assert.Contains("€", Find<Text>("PackPrice").text);
        }
        finally
        {
            UnityPurchasing.isoCurrencyCode = "USD";
        }
    }

    // Job 13: texts in the system language, English for a language without a column, the fallback font where needed.
    [Fact]
    public void Localization_FollowsSystemLanguage()
    {
        try
        {
            // The language is read at launch, so each change is followed by Launch. French has its
            // own texts, German falls back to the English PLAY, and Japanese also shows English
            // but must switch to FallbackFont.
            Environment.SetEnvironmentVariable("GAME_LANGUAGE", "French");
            Launch();
            Do("wait 1");
            string s = Screen;
            Assert.Contains("Label_Play: JOUER", s);
            Assert.Contains("BestScore: MEILLEUR : 0", s);
            // The ?. makes a label with no font compare as null, which still passes NotEqual.
            Assert.NotEqual("FallbackFont", Find<Text>("Label_Play").font?.name);
            Environment.SetEnvironmentVariable("GAME_LANGUAGE", "German");
            Launch();
            Do("wait 1");
            Assert.Contains("Label_Play: PLAY", Screen);
            Environment.SetEnvironmentVariable("GAME_LANGUAGE", "Japanese");
            Launch();
            Do("wait 1");
            Assert.Contains("Label_Play: PLAY", Screen);
            Assert.Equal("FallbackFont", Find<Text>("Label_Play").font?.name);
            Assert.Equal("FallbackFont", Find<Text>("LevelName").font?.name);
            // Walks through the store, settings and credits so that a popup's text is also checked
            // for the fallback font.
            Do("click StoreButton", "click PopupButton0", "click SettingsButton", "wait 1", "click CreditsButton");
            Assert.Equal("FallbackFont", Find<Text>("PopupText").font?.name);
        }
        finally
        {
            // Setting null removes the variable, so later launches use the system language again.
            Environment.SetEnvironmentVariable("GAME_LANGUAGE", null);
        }
    }

    // Job 14: banner at the bottom; the interstitial at the end of a run mutes the game while it plays; a rewarded video gives gems.
    [Fact]
    public void Ads_BannerInterstitialAndRewardedVideo()
    {
        Assert.Equal("bottom", HZBannerAd.shownAt);
        // Reads the game's private static listener by reflection and wraps it. The wrapper
        // forwards each event to the game first, so the volume recorded afterwards already shows
        // how the game reacted.
        var game = (HZInterstitialAd.AdDisplayListener)typeof(HZInterstitialAd).GetField("listener", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        AudioSource music = SoundManager.Instance.m_MusicSource;
        var heard = new List<string>();
        HZInterstitialAd.SetDisplayListener((state, tag) => { game(state, tag); heard.Add(state + " " + music.volume); });
        PlayAndDie();
        Assert.Equal(1, Count(Output.ToString(), "[Ads] interstitial shown"));
        // Music was at volume 0 when the ad's audio started, and the last event is the hide, by
        // which time the volume is back to 1.
        Assert.Contains("audio_starting 0", heard);
        Assert.Equal("hide 1", heard.Last());
        int gems = Gems;
        Do("click FreeGemsButton");
        Assert.Contains("[Ads] rewarded video shown to the end", Output.ToString());
        Assert.Equal(gems + 10, Gems);
    }

    // Job 14: a paid no-ads purchase removes the banner and the interstitials, also after a restart.
    [Fact]
    public void Ads_NoAdsPurchaseRemovesBannerAndInterstitials()
    {
        // Purchases are only granted while the billing stub answers paid.
        UnityPurchasing.answerPaid = true;
        Do("click StoreButton", "click NoAdsButton(Clone)");
        Assert.Null(HZBannerAd.shownAt);
        // The banner must still be absent after a restart, which shows the no-ads state is saved.
        Restart();
        Do("wait 1");
        Assert.Null(HZBannerAd.shownAt);
        PlayAndDie();
        Assert.DoesNotContain("interstitial shown", Output.ToString());
    }

    // Job 15: sign-in at launch, the leaderboard signs in first when needed, the run's score is reported and shown.
    [Fact]
    public void Leaderboard_SignsInReportsAndShows()
    {
        ((Dictionary<string, long>)Social.bestScores).Clear();
        // Earlier entries are cleared first so that a stale score can't satisfy the equality
        // below. With sign-in refused, the launch sign-in fails, and the first leaderboard click
        // must not open the board.
        Social.refuseSignIn = true;
        Launch();
        Do("wait 1", "click LeaderboardButton");
        Assert.Contains("[Social] sign-in refused", Output.ToString());
        Assert.DoesNotContain("[Leaderboard]", Output.ToString());
        Social.refuseSignIn = false;
        // The second click, now allowed, signs in instead of showing the board.
        Do("click LeaderboardButton");
        Assert.Contains("[Social] signed in to Google Play Games as Player", Output.ToString());
        PlayAndDie();
        Assert.True(Score > 0);
        // The run's score must be reported under Board and become the stored best.
        Assert.Equal(Score, Social.bestScores[Board]);
        Do("click LeaderboardButton");
        Assert.Contains("[Leaderboard] Google Play Games shown: " + Board + ": Player " + Score, Output.ToString());
    }

    // Job 16: the death screenshot with the score is shared with the localized text and the store link.
    [Fact]
    public void Share_SharesDeathScreenshotWithTextAndLink()
    {
        PlayAndDie();
        // The score label under the ShareCamera joins "Score:" and the number with a non-breaking
        // space, U+00A0. Passing true lets GetComponentInChildren also search inactive children.
        Assert.Equal("Score:\u00A0" + Score, GameObject.FindGameObjectWithTag("ShareCamera").GetComponentInChildren<Text>(true).text);
        Do("click ShareButton");
        string link = "https://play.google.com/store/apps/details?id=com.example.swarm";
        // The share log line separates title, text with link, and image with " | ".
        Assert.Contains("[Share] Swarm | I scored " + Score + " points, can you beat me? " + link + " | image ", Output.ToString());
        // The shared screenshot must be 1080 by 1920 pixels.
        Assert.Equal((1080, 1920), PngSize(Path.Combine(DataPath, "share.png")));
    }

    // Job 17: gems, best score, skin, missions, achievements, level and mute survive a restart.
    [Fact]
    public void Saves_SurviveRestart()
    {
        // Creates saved state to compare. It spends 300 gems on a gacha roll (about 9 s of
        // animation), claims a mission, sets a best score and xp with a 30 s run, claims an
        // achievement, and mutes the sound.
        Do("debug gems 300", "click ShopButton", "wait 1", "click GachaButton", "wait 9", "click PopupButton0", "click BackButton", "wait 1");
        Do("click MissionsButton", "wait 1", "click ClaimButton", "click BackButton", "wait 1");
        PlayAndDie(30);
        Do("click AchievementsButton", "wait 1", "click ClaimButton", "click BackButton", "wait 1", "click SoundButton");
        // Snapshots the skin and mute flag plus the menu, missions and achievements screens, then
        // returns to the menu. Only the counter lines are kept, along with unfinished Progress
        // lines: "Progress: 3/10" stays, "Progress: 10/10" is dropped.
        Func<string> saved = () =>
        {
            string text = Player.Instance.selectedSkin + " muted " + SoundManager.Instance.m_MusicSource.mute + "\n" + Screen;
            Do("click MissionsButton", "wait 1");
            text += Screen;
            Do("click BackButton", "wait 1", "click AchievementsButton", "wait 1");
            text += Screen;
            Do("click BackButton", "wait 1");
            return string.Join("\n", text.Split('\n').Where(l => Regex.IsMatch(l, @"^(\w+ muted|  (GemCount|BestScore|LevelNumber|LevelXp|Count|AllMissionsCount): )")
                || Regex.Match(l, @"Progress: (\d+)/(\d+)") is var m && m.Success && int.Parse(m.Groups[1].Value) < int.Parse(m.Groups[2].Value)));
        };
        string before = saved();
        Assert.Contains(" muted True", before);
        // The selected skin is no longer WhiteBasic, so the gacha roll changed it.
        Assert.DoesNotContain("WhiteBasic", before);
        Assert.Contains("Progress: ", before);
        Restart();
        Do("wait 1");
        Assert.Equal(before, saved());
        // The saved prefs file must record the Purple unlock.
        Assert.Contains("Purple_Unlocked", File.ReadAllText(Path.Combine(DataPath, "playerprefs.json")));
    }

    // Job 18: the debug panel's cheats: gems, invisible, no moving blocks, follower speed, always save-me.
    [Fact]
    public void DebugPanel_Cheats()
    {
        Do("debug gems 123");
        Assert.Contains("GemCount: 123", Screen);
        Do("debug isInvisible true", "debug disableMovingBlocks true", "click PlayButton", "wait 30");
        Assert.Equal(GameMode.GAME, Mode);
        // Thirty seconds while invisible must score more than 25.
        Assert.True(Score > 25);
        // Collects the world position of every Square on an active root object. With moving blocks
        // disabled, each x must be a whole number to two decimals.
        Vector3[] squares = Engine.Roots.Where(g => g.activeSelf).SelectMany(g => g.GetComponents<Square>()).Select(q => q.transform.position).ToArray();
        Assert.NotEmpty(squares);
        Assert.All(squares, p => Assert.Equal(Math.Round(p.x), p.x, 2));
        // A speed multiplier of 0 must freeze the followers. Their positions are taken after 0.1 s
        // and must be unchanged 0.5 s later, and NotEmpty keeps the comparison from passing with
        // no followers.
        Do("debug speedMultiplier 0", "wait 0.1");
        Transform[] followers = Engine.Roots.Where(g => g.activeSelf && g.GetComponent<Follower>() != null).Select(g => g.transform).ToArray();
        Vector3[] still = followers.Select(f => f.position).ToArray();
        Do("wait 0.5");
        Assert.NotEmpty(still);
        Assert.Equal(still, followers.Select(f => f.position));
        // With no ad fill, the save-me offer must still appear because alwaysGetSaveMe is on. The
        // loop polls for up to 20 s.
        HZIncentivizedAd.noFill = true;
        Do("debug alwaysGetSaveMe true", "debug isInvisible false");
        for (int i = 0; i < 40 && !Screen.Contains("SaveMeButton"); i++) Do("wait 0.5");
        Assert.Contains("Label_SaveMe: SAVE ME", Screen);
    }

    // Job 18: the debug panel's tools: mediation suite, secret skin, unlock all skins, delete save, skip the gacha roll.
    [Fact]
    public void DebugPanel_Tools()
    {
        Do("debug HeyzapMediationTestSuite");
        Assert.Contains("[Ads] mediation test suite shown", Output.ToString());
        Do("click ShopButton", "wait 1");
        // The shop buttons after a fresh start, used as the baseline below.
        string[] start = Buttons();
        // Unlocking the secret skin while the store is open must replace the store popup with the
        // secret-skin message.
        Do("click BackButton", "wait 1", "click StoreButton", "debug UnlockSecretSkin");
        Assert.Contains("PopupText: Close to receive secret skin", Screen);
        Assert.DoesNotContain("GEM STORE", Screen);
        Assert.DoesNotContain("BuyGemsButton", Screen);
        Do("click PopupButton0", "wait 1");
        Assert.Contains("PopupText: You unlocked a special ball!", Screen);
        Do("click PopupButton0", "click ShopButton", "wait 1");
        // The secret skin adds exactly one shop button, and unlocking all gacha skins adds 13 more
        // over the baseline.
        Assert.Single(Buttons().Except(start));
        Do("debug UnlockAllGachaSkins", "click BackButton", "wait 1", "click ShopButton", "wait 1");
        Assert.Equal(start.Length + 13, Buttons().Length);
        // With every skin now unlocked, this command goes straight through Program.Command, and
        // the log must then show a DivideByZeroException raised in SkinManager.RollGacha.
        Program.Command("debug UnlockSecretSkin");
        Assert.Contains("DivideByZeroException: Attempted to divide by zero.\n   at SkinManager.RollGacha", Output.ToString().Replace("\r", ""));
        // After DeleteSave and a fresh Launch, the shop must match the baseline exactly.
        Do("debug DeleteSave");
        Launch();
        Do("wait 1", "click ShopButton", "wait 1");
        Assert.Equal(start, Buttons());
        // With skipGachaAnim on, the result popup's button is there after 0.1 s instead of after
        // the long roll.
        Do("click BackButton", "wait 1", "debug gems 100", "debug skipGachaAnim true", "click ShopButton", "wait 1", "click GachaButton", "wait 0.1");
        Assert.Contains("PopupButton0", Buttons());
    }

    // Job 19: key C writes one PNG for each line of the resolutions file, at that size.
    [Fact]
    public void Screenshots_OnePngPerResolution()
    {
        try
        {
            Do("key C", "wait 0.5");
            // Each line is "width,height", so "1080,1920" expects a file named 1080x1920.png with
            // exactly that size.
            foreach (string line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Resources", "resolutions.csv")))
            {
                int[] wh = line.Split(',').Select(int.Parse).ToArray();
                Assert.Equal((wh[0], wh[1]), PngSize(Path.Combine(DataPath, wh[0] + "x" + wh[1] + ".png")));
            }
        }
        finally
        {
            // The capture changes the resolution, so it is set back for later tests. The name is
            // fully qualified because Screen in this class is the dump string.
            UnityEngine.Screen.SetResolution(1080, 1920, false);
        }
    }

    // Job 20: the grid scrolls, the walls fall, the camera eases to the shop offset and back and follows the ball, the shade follows the mode.
    [Fact]
    public void SceneMotion_CameraGridWallsShade()
    {
        Transform cam = Camera.main.transform, ball = Player.Instance.transform;
        // Uses the second line renderer under BackgroundGrid. Its first point's y, like the
        // wall's, must change while the scene scrolls.
        LineRenderer grid = GameObject.Find("BackgroundGrid").GetComponentsInChildren<LineRenderer>()[1];
        LineRenderer wall = Find<LineRenderer>("LeftWall");
        Material shade = Find<MeshRenderer>("BackgroundTop").material;
        float menuGap = cam.position.y - ball.position.y, gridY = grid.GetPosition(0).y, wallY = wall.GetPosition(0).y;
        Do("click ShopButton", "wait 1.5");
        // In the shop the camera must sit more than one unit lower relative to the ball than in
        // the menu.
        Assert.True(cam.position.y - ball.position.y < menuGap - 1);
        Assert.NotEqual(gridY, grid.GetPosition(0).y);
        Assert.NotEqual(wallY, wall.GetPosition(0).y);
        Assert.Equal(0f, shade.GetFloat("_Float1"));
        Do("click BackButton", "wait 1.5");
        float backGap = cam.position.y - ball.position.y;
        Do("debug isInvisible true", "click PlayButton", "wait 2");
        // The shade's _Float1 is 0 in the shop and 0.335 during play.
        Assert.Equal(0.335f, shade.GetFloat("_Float1"), 3);
        float gap = cam.position.y - ball.position.y, y = ball.position.y;
        Do("wait 3");
        // The ball climbs more than 4 units in 3 s while the camera-to-ball gap stays fixed to two
        // decimals, so the camera follows it.
        Assert.True(ball.position.y > y + 4);
        Assert.Equal(gap, cam.position.y - ball.position.y, 2);
        // After leaving the shop, the camera returns to the menu gap.
        Assert.Equal(menuGap, backGap, 2);
        // A camera placed above the ball comes back to that height after the shop preview.
        GameObject raised = new GameObject("RaisedCamera");
        raised.transform.position = new Vector3(0, 1.5f, -10);
        raised.AddComponent<Camera>();
        // The MainCamera gets the ball as its target and an ease-in-out curve from 0 to 1. After
        // one second of preview in each direction, the camera must end 1.5 units above the ball,
        // the height it started at.
        MainCamera preview = raised.AddComponent<MainCamera>();
        preview.m_Target = ball;
        preview.m_OffsetCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
        Do("wait 0.1");
        preview.ShopPreview(true);
        Do("wait 1");
        preview.ShopPreview(false);
        Do("wait 1");
        Assert.Equal(1.5f, raised.transform.position.y - ball.position.y, 2);
    }

    // Job 20: pooled effects go back after 1 s, the save-me offset, the tutorial hand slides, the gem count's scale tween.
    [Fact]
    public void SceneMotion_EffectsHandAndTweens()
    {
        // Re-queries on every call, so each assertion sees the effects active at that moment.
        Func<Effect[]> effects = () => Engine.Roots.Where(g => g.activeSelf).SelectMany(g => g.GetComponents<Effect>()).ToArray();
        Do("debug isInvisible true", "click PlayButton", "wait 8");
        Assert.NotEmpty(effects());
        Transform cam = Camera.main.transform, ball = Player.Instance.transform;
        float gap = cam.position.y - ball.position.y;
        Do("debug alwaysGetSaveMe true", "debug isInvisible false");
        for (int i = 0; i < 20 && !Screen.Contains("SaveMeButton"); i++) Do("wait 0.5");
        // A wait of 1.1 s, just past the effects' 1 s lifetime, so all of them must have gone back
        // to the pool.
        Do("wait 1.1");
        Assert.Empty(effects());
        // On the save-me screen the camera sits more than a unit further above the ball than
        // during play.
        Assert.True(cam.position.y - ball.position.y > gap + 1);
        Do("click SaveMeButton", "wait 0.3");
        RectTransform hand = Find<RectTransform>("Hand");
        float x = hand.anchoredPosition.x;
        Do("wait 0.3");
        // The tutorial hand must slide right by more than 50 units within 0.3 s.
        Assert.True(hand.anchoredPosition.x > x + 50);
        // The tap closes the tutorial, and the gem change then starts the count's scale tween. It
        // must be above 1.1 after 0.1 s and back to 1 a second later.
        Do("tap 540 900", "debug gems 50", "wait 0.1");
        Transform gems = Find<Transform>("GemCount");
        Assert.True(gems.localScale.x > 1.1f);
        Do("wait 1");
        Assert.Equal(1f, gems.localScale.x, 3);
    }

    // Job 21: music intro then loop, the button sound on clicks, mute kept across a restart, effects throttled, music halved after a run.
    [Fact]
    public void Sound_MusicButtonsMuteThrottleAndHalving()
    {
        AudioSource music = SoundManager.Instance.m_MusicSource, efx = SoundManager.Instance.m_EfxSource;
        // The intro plays once without looping. After 8 s the loop clip has replaced it with
        // looping on.
        Assert.Equal("MusicIntro", music.clip.name);
        Assert.True(music.isPlaying && !music.loop);
        Do("wait 8");
        Assert.Equal("MusicLoop", music.clip.name);
        Assert.True(music.isPlaying && music.loop);
        Do("click SettingsButton", "wait 1", "click BackButton", "wait 1");
        // Opening settings and going back are two clicks, so exactly two Button one-shots.
        Assert.Equal(2, efx.oneShots.Count(c => c.name == "Button"));
        Do("click SoundButton");
        Restart();
        // Restart builds a new SoundManager, so the source is read again. Both sources must come
        // back muted from the save.
        music = SoundManager.Instance.m_MusicSource;
        Assert.True(music.mute && SoundManager.Instance.m_EfxSource.mute);
        Do("wait 1");
        PlayAndDie(20);
        int sprotches = SoundManager.Instance.m_EfxSource.oneShots.Count(c => c.name == "Sprotch");
        // At least one Sprotch sound is played but fewer than the points scored, so the effect is
        // throttled.
        Assert.InRange(sprotches, 1, Score - 1);
        // Music plays at half volume on the highscores screen and returns to full volume on retry.
        Assert.Equal(0.5f, music.volume);
        Do("click RetryButton");
        Assert.Equal(1f, music.volume);
    }

    // Job 22: Tenjin connects at start and on resume and gets paid purchases; cross promotion unless ads were removed.
    [Fact]
    public void Attribution_TenjinAndCrossPromotion()
    {
        string connect = "[Tenjin] connect, key TENJIN_API_KEY";
        // Exactly one connect at launch. Pausing adds none, and resuming adds a second.
        Assert.Equal(1, Count(Output.ToString(), connect));
        Assert.Contains("[Promo] cross promotion requested", Output.ToString());
        Do("pause");
        Assert.Equal(1, Count(Output.ToString(), connect));
        Do("resume");
        Assert.Equal(2, Count(Output.ToString(), connect));
        UnityPurchasing.answerPaid = true;
        Do("click StoreButton", "click BuyGemsButton(Clone)");
        // Each paid purchase is reported with its product id, quantity, price and currency.
        Assert.Contains("[Tenjin] transaction gems_small x1 at 1.99 USD", Output.ToString());
        Do("click PopupButton0", "click StoreButton", "click NoAdsButton(Clone)");
        Assert.Contains("[Tenjin] transaction noads x1 at 2.99 USD", Output.ToString());
        // The log is cleared so the checks after the restart only see the new launch. That launch
        // connects again but skips cross promotion, because no-ads was bought.
        Output.GetStringBuilder().Clear();
        Restart();
        Assert.Contains(connect, Output.ToString());
        Assert.DoesNotContain("[Promo] cross promotion requested", Output.ToString());
    }
}
