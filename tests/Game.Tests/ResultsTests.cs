/*
 * Plays rounds through the game's own screens and checks what a player meets after a miss: the
 * revive offer, the results screen, the Next button and the rating prompt. Below these sit
 * data-level tests that call Data's sync methods and the ad manager directly. The UI tests share
 * one order of helpers: Begin, then a song's Play click, then Round, then ToResults. NewRun
 * reloads what was saved, so each test can check what survives a restart. The TGSDK_NO_ADS
 * environment variable makes ads fail. Once set, it stays set until the test clears it.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// Revive, results and the rating prompt as a player meets them after a round, and the record,
// rating and ad rules they rest on.
public class ResultsTests : PlayTest
{
    /// <summary>
    /// True when Find resolves the path to an object, so a missing dialog reads as not shown.
    /// </summary>
    static bool Shown(string _path) { return Find(_path) != null; }

    /// <summary>A player past the tutorial, with today's 50 coins claimed, on the song list.</summary>
    void Begin()
    {
        // The claim step runs only when the sign-in dialog offers "Claim", so a second Begin on a
        // day already claimed goes straight to the list.
        Data.GD.guides[1] = 1;
        Start();
        if (Shown("Claim"))
        {
            Click("Claim");
            Wait(1f);
        }
    }

    static void TapStart()
    {
        // The start tip sits over the first tile. Tapping at its position must switch the song to
        // PLAYING at once, which guards every later Round.
        Vector3 tip = Find("OverCanvas/AttachNoteTex").transform.position;
        Click("Touch", tip.x, tip.y);
        Assert.Equal(SongPhase.PLAYING, SM.SPE);
    }

    /// <summary>Taps the tile under the start tip (unless started already), then _taps tiles as they come low, then lets one pass the bottom.</summary>
    static void Round(int _taps, bool _started = false)
    {
        if (!_started)
            TapStart();
        // The 3000-frame cap ends the loop if tiles stop coming. Each pass either taps one tile or
        // advances one frame.
        for (int i = 0; i < 3000 && _taps > 0; i++)
        {
            NotePlay n = Waiting().FirstOrDefault();
            // No waiting tile, or one still above y = 700, is too high to hit, so the loop only
            // steps a frame.
            if (n == null || n.transform.position.y > 700) { StandIn.Frame(); continue; }
            // Aims half a sprite above the tile's position. For a tile at y = 500 with
            // spriteHeight 200, the touch lands at y = 600.
            Vector3 at = n.transform.position + Vector3.up * SM.spriteHeight * 0.5f;
            Assert.True(StandIn.Down("Touch", at.x, at.y));
            // A long tile stays CLICKED while held, so frames advance, at most 240, until it
            // leaves that phase. A short tile is released at once.
            for (int f = 0; f < 240 && !n.noteShort && n.np == NotePlay.NotePhase.CLICKED; f++)
                StandIn.Frame();
            StandIn.Up("Touch");
            _taps--;
        }
        // With no taps left, the next tile passes the bottom. Up to 900 frames are allowed for
        // either the revive offer or the results buttons to appear.
        for (int i = 0; i < 900 && !Shown("Revive/First") && !Shown("UI_Settlement/Buttons"); i++)
            StandIn.Frame();
        Wait(0.1f);
    }

    /// <summary>From the revive offer (if any) to the results, their buttons shown.</summary>
    static void ToResults()
    {
        // Declines the offer when there is one. Without one, as in a no-ads run, the wait alone
        // must bring the results.
        if (Shown("Revive/First"))
            Click("Revive/First/Back");
        Wait(3);
        Assert.True(Shown("UI_Settlement/Buttons/Back"));
    }

    static string Log(Action _act)
    {
        // Fails the test on any logged "[Error]" line and hands the log back for ad or intent
        // checks.
        string log = Logged(_act);
        Assert.DoesNotContain("[Error]", log);
        return log;
    }

    [Fact]
    public void ReviveByVideoGoesOnFromTheStoppedTileAndWithoutOneTheRoundEndsInResults()
    {
        Begin();
        string log = Log(() =>
        {
            Click("SongItem_0/UnLock/Play");
            // Two taps after the start tile, then a miss brings the revive offer.
            Round(2);
            Assert.Equal("5", TextAt("Revive/First/Circle/Time"));
            // The countdown starts at 5 and reads 3 after 2.5 seconds. The first gold revive costs
            // 10.
            Assert.Equal("10", TextAt("Revive/First/Gold/Price"));
            Wait(2.5f);
            Assert.Equal("3", TextAt("Revive/First/Circle/Time"));
            Click("Revive/First/Free");
            Wait(0.2f);
            Assert.False(Shown("Revive/First"));
            Assert.False(Shown("UI_Settlement"));
            // A video revive hides the offer without showing results. The phase stays OVER until
            // the restart tile is tapped.
            Assert.Equal(SongPhase.OVER, SM.SPE);
            Wait(6);
            Assert.False(Shown("UI_Settlement"));
            // The restart tile is the tile that was missed: it scores as the next one does.
            Round(1);
            // Score trace: the start tile scores nothing, as the zero-tap rounds elsewhere show.
            // So 2 taps, plus the restart tile, plus 1 more tap makes 4.
            Assert.Equal(4, SM.totalCore);
            // Nothing is clicked after the second miss, yet the results must appear within 6.5
            // seconds.
            Wait(6.5f);
            Assert.True(Shown("UI_Settlement/Buttons/Back"));
            Assert.Equal("4", TextAt("UI_Settlement/Score/Value"));
        });
        Assert.Contains("[ad] closed YOUR_REWARD_VIDEO_SCENE_ID", log);
        Assert.Contains("[ad] closed YOUR_INTERSTITIAL_SCENE_ID", log);

        Click("UI_Settlement/Buttons/Again");
        // With ads off, a miss goes straight to results with no revive offer and no "[ad]" line.
        Environment.SetEnvironmentVariable("TGSDK_NO_ADS", "1");
        log = Log(() => Round(0));
        Assert.False(Shown("Revive/First"));
        Assert.True(Shown("UI_Settlement"));
        Assert.DoesNotContain("[ad]", log);
    }

    [Fact]
    public void ReviveByGoldDoublesThePriceAndIsRefusedWhenShort()
    {
        Begin();
        Log(() =>
        {
            Click("SongItem_0/UnLock/Play");
            Round(1);
            // Each paid revive doubles the price, 10 then 20, and each deducts its price at once.
            foreach (int price in new[] { 10, 20 })
            {
                Assert.Equal(price.ToString(), TextAt("Revive/First/Gold/Price"));
                int gold = Data.GoldCnt;
                Click("Revive/First/Gold");
                Assert.Equal(gold - price, Data.GoldCnt);
                Assert.False(Shown("Revive/First"));
                Round(1);
            }
            // Score trace: 1 tap, then two revived rounds each worth the restart tile plus 1 tap,
            // so 1 + 2 + 2 = 5.
            Assert.Equal(5, SM.totalCore);
            Assert.Equal("40", TextAt("Revive/First/Gold/Price"));
            Click("Revive/First/Gold");
            // The 50 claimed coins less 10 and 20 leave 20, short of 40. The coins stay put, the
            // offer stays, and a hint names the shortfall.
            Assert.Equal(20, Data.GoldCnt);
            Assert.True(Shown("Revive/First"));
            Assert.Equal("Not enough coins.", TextAt("CommonHintDlg/Box/Text"));
            ToResults();
        });

        NewRun();
        Start();
        // The 20 coins left are what was saved, shown again after a reload.
        Assert.Equal("20", TextAt("HomePageTopView/Bar/Gold"));
    }

    [Fact]
    public void ResultsSaveABetterRecordKeepAWorseOneAndTheTopBarFollows()
    {
        // Seeds song 27 with 0 stars and a score of 5, so the 24-tap round makes a better record.
        Data.SD.AddSingleSongData(27, 0, 5);
        Begin();
        Log(() =>
        {
            Click("SongItem_2/UnLock/Play");
            Round(24);
            Assert.Equal(1, SM.starcnt);
            int score = SM.totalCore;
            ToResults();
            Assert.Equal(score.ToString(), TextAt("UI_Settlement/Score/Value"));
            Assert.Equal("Best : " + score, TextAt("UI_Settlement/Best"));
            Assert.True(Shown("UI_Settlement/Stars/Star1"));
            Assert.False(Shown("UI_Settlement/Stars/Star2"));
            Assert.Equal(1, Data.FindSingleSongData(27).starCnt);
            Assert.Equal(score, Data.FindSingleSongData(27).maxCore);

            Click("UI_Settlement/Buttons/Again");
            Assert.Equal(27, SM.sc.id);
            // A zero-tap replay scores 0. The best shown must stay the earlier score.
            Round(0);
            ToResults();
            Assert.Equal("0", TextAt("UI_Settlement/Score/Value"));
            Assert.Equal("Best : " + score, TextAt("UI_Settlement/Best"));
            Click("UI_Settlement/Buttons/Back");
            Wait(1);
            Assert.Equal("1", TextAt("HomePageTopView/Bar/Stars"));
            // The list has found that song's row and centred it.
            Assert.Equal(-1, SimpleSingleton<SongListManager>.Instance.lastKey);
            Assert.True(Shown("SongItem_2/UnLock/Play"));

            NewRun();
            Assert.Equal(score, Data.FindSingleSongData(27).maxCore);
            Assert.Equal(1, Data.StarCnt);
            // The two finished plays leave the rating counter at 2 after the reload.
            Assert.Equal(2, Data.GED.cnt);
        });
    }

    [Fact]
    public void NextPlaysTheSongAfterThroughAVideoWhenNotOwnedAndRevivesAnAudioSyncedSongFromTheRestartTile()
    {
        Data.SyncGoldStar(500);
        Begin();
        Log(() =>
        {
            Click("SongItem_0/UnLock/Play");
            Round(0);
            ToResults();
            // From song 0 the next song, 22, is owned, so Next carries no ad mark and plays it
            // directly.
            Assert.False(Shown("UI_Settlement/Buttons/Next/Ad"));
            Click("UI_Settlement/Buttons/Next");
            Assert.Equal(22, SM.sc.id);

            Round(0);
            ToResults();
            Assert.True(Shown("UI_Settlement/Buttons/Next/Ad"));
            Environment.SetEnvironmentVariable("TGSDK_NO_ADS", "1");
            Click("UI_Settlement/Buttons/Next");
            // With ads off, the video Next needs cannot load. A hint shows and the current song
            // stays 22.
            Assert.Equal("Video can not be loaded", TextAt("CommonHintDlg/Box/Text"));
            Assert.Equal(22, SM.sc.id);
            // Cleared so the locked song below can be opened through a video.
            Environment.SetEnvironmentVariable("TGSDK_NO_ADS", null);
            Click("UI_Settlement/Buttons/Back");
            Wait(1);

            Click("SongItem_5/Lock/Ad");
            Round(0);
            ToResults();
            Click("UI_Settlement/Buttons/Next");
            Assert.Equal(26, SM.sc.id);
            // Song 26 is played by Method_Mp3, so its audio must stay silent after a revive until
            // the restart tile is tapped.
            Assert.True(SimpleSingleton<SongRuntimeManager>.Instance.Method_Mp3);
            Round(0);
            Click("Revive/First/Free");
            Wait(0.2f);
            Assert.False(Shown("Revive/First"));
            Assert.DoesNotContain("sound Clockwork Meadow", StandIn.Show());
            TapStart();
            Assert.Contains("sound Clockwork Meadow", StandIn.Show());
            Round(0, true);
            ToResults();
            Click("UI_Settlement/Buttons/Back");
            Wait(1);

            // The last song has no next one.
            Assert.True(StandIn.Drag("SongItem_3", 0, 1000));
            Click("SongItem_1/Lock/Ad");
            Assert.Equal(32, SM.sc.id);
            Round(0);
            ToResults();
            Click("UI_Settlement/Buttons/Next");
            // Next on the last song keeps song 32 and leaves the results in place.
            Assert.Equal(32, SM.sc.id);
            Assert.True(Shown("UI_Settlement/Buttons/Next"));
        });
    }

    [Fact]
    public void RatingPromptAfterThreePlaysOpensTheStorePageOnFiveStarsAndStopsForGood()
    {
        Begin();
        string log = Log(() =>
        {
            Click("SongItem_0/UnLock/Play");
            for (int i = 0; i < 2; i++)
            {
                Round(0);
                ToResults();
                Click("UI_Settlement/Buttons/Again");
            }
            // The third play must earn 2 stars; the prompt is expected only after that play.
            Round(40);
            Assert.Equal(2, SM.starcnt);
            ToResults();
            Click("UI_Settlement/Buttons/Back");
            Assert.True(Shown("GradeView/Panel/Five"));
            Click("GradeView/Panel/Five");
        });
        // The five-star choice is seen only as an Android VIEW intent to a market details page in
        // the log.
        Assert.Contains("setAction(\"android.intent.action.VIEW\")", log);
        Assert.Contains("market://details?id=", log);
        Assert.Contains("startActivity", log);
        Assert.False(Shown("GradeView"));
        // pop = 1 marks the prompt as answered. It is saved, so the three further 2-star plays
        // after the reload never show it.
        Assert.Equal(1, Data.GED.pop);

        NewRun();
        Begin();
        for (int i = 0; i < 3; i++)
        {
            Click("SongItem_0/UnLock/Play");
            Round(40);
            ToResults();
            Click("UI_Settlement/Buttons/Back");
            Assert.False(Shown("GradeView"));
        }
    }

    /// <summary>
    /// Holds nativeGuade, the switch the rating rules below are tested with and without.
    /// </summary>
    static GlobalManager Global { get { return SimpleSingleton<GlobalManager>.Instance; } }

    /// <summary>
    /// Builds year/month/day without zero padding, the form the grade record's dates are compared
    /// in.
    /// </summary>
    static string Day(int _ago)
    {
        DateTime d = DateTime.Now.AddDays(-_ago);
        return d.Year + "/" + d.Month + "/" + d.Day;
    }

    [Fact]
    public void SongRecordsKeepTheBestStarsAndScoreAndSaveOnlyAnImprovement()
    {
        // Song 23 starts with 2 stars and a best of 30, and the star total with 10.
        Data.SD.AddSingleSongData(23, 2, 30);
        Data.SD.TotalStarCnt = 10;
        MsgCls.Write(Data.SD);
        string events = "";
        Data.RegisterPGSCallBack((t, v) => events += " total" + t + "=" + v);
        Data.RegisterIndividualEventCallBack((id, n) => events += " song" + id + "=" + n);

        Data.SyncSongData(new SongConfig { id = 23 }, 3, 20);
        // Stars rise from 2 to 3, so the song event reports 3 and the total, type 2, rises by the
        // difference to 11. The lower score of 20 leaves the best at 30.
        Assert.Equal(" song23=3 total2=11", events);
        Assert.Equal(3, Data.FindSingleSongData(23).starCnt);
        Assert.Equal(30, Data.FindSingleSongData(23).maxCore);

        events = "";
        Data.SD.Gold = 99;
        Data.SyncSongData(new SongConfig { id = 23 }, 1, 25);
        // A result worse in both stars and score raises no events and leaves the total at 11.
        Assert.Equal("", events);
        Assert.Equal(11, Data.StarCnt);

        Data.SyncSongData(new SongConfig { id = 24 }, 1, 5);
        // The false flag still creates song 25's record, which survives the reload, but does not
        // mark the song new. Song 24, synced without it, is new.
        Data.SyncSongData(new SongConfig { id = 25 }, 0, 0, false);
        Assert.Equal(12, Data.StarCnt);
        Assert.True(Data.isNewSong(24));
        Assert.False(Data.isNewSong(25));

        NewRun();
        Assert.Equal(3, Data.FindSingleSongData(23).starCnt);
        Assert.Equal(30, Data.FindSingleSongData(23).maxCore);
        Assert.Equal(12, Data.StarCnt);
        // The 99 set straight on the record reaches the save through a later sync that writes the
        // whole record.
        Assert.Equal(99, Data.GoldCnt);
        Assert.NotNull(Data.FindSingleSongData(25));
    }

    [Fact]
    public void GoldAndStarsChangeByTypeAndEachChangeIsSavedAndTold()
    {
        string events = "";
        Data.RegisterPGSCallBack((t, v) => events += " " + t + "=" + v);
        Data.SyncGoldStar(30);
        Data.SyncGoldStar(-10);
        Data.SyncGoldStar(4, 2);
        Data.SyncGoldStar(7, 3);
        // Type 1 is the default and moves gold: +30, then -10, leaving 20. Type 2 adds stars. Type
        // 3 is reported as 0 and changes neither, as the reload shows.
        Assert.Equal(" 1=30 1=20 2=4 3=0", events);
        NewRun();
        Assert.Equal(20, Data.GoldCnt);
        Assert.Equal(4, Data.StarCnt);
    }

    [Fact]
    public void RatingAsksInTheNativeModeAfterThreePlaysTheThirdOfTwoStarsAndOnlyOnce()
    {
        Data.GED.cnt = 7;
        // In the native mode Reset clears the counter, here from 7.
        Data.Reset();
        Assert.Equal(0, Data.GED.cnt);
        Data.SyncGradeData(0);
        Data.SyncGradeData(3);
        Data.SyncGradeData(1);
        Assert.Equal(2, Data.GED.cnt);
        // The plays of 0, 3 and 1 stars leave the counter at 2 without a prompt. A following
        // 2-star play brings one.
        Assert.False(Data.isPopGrade());
        Data.SyncGradeData(2);
        Assert.True(Data.isPopGrade());
        // Answering with 1 closes the prompt. Answering with 2 sets pop, and after the reload
        // three 3-star plays still bring none.
        Data.SyncGradeData(0, 1);
        Assert.False(Data.isPopGrade());
        Data.SyncGradeData(3);
        Data.SyncGradeData(0, 2);
        Assert.Equal(1, Data.GED.pop);

        NewRun();
        Data.Reset();
        Data.SyncGradeData(3);
        Data.SyncGradeData(3);
        Data.SyncGradeData(3);
        Assert.False(Data.isPopGrade());
    }

    [Fact]
    public void RatingOutsideTheNativeModeCountsByDayAndAsksOncePerRunAndTwiceOnTheFirstDay()
    {
        Global.nativeGuade = false;
        Data.Reset();
        // Outside the native mode Reset stamps today as the first day. A single 2-star play
        // already reaches 2 and prompts.
        Assert.Equal(Day(0), Data.GED.firstdate);
        Data.SyncGradeData(2);
        Assert.Equal(2, Data.GED.cnt);
        Assert.True(Data.isPopGrade());
        Data.SyncGradeData(0, 1);
        Assert.False(Data.isPopGrade());

        NewRun();
        Global.nativeGuade = false;
        Data.Reset();
        // A new run on the first day prompts again. After that second answer a third run does not.
        Assert.True(Data.isPopGrade());
        Data.SyncGradeData(0, 1);
        NewRun();
        Global.nativeGuade = false;
        Data.Reset();
        Assert.False(Data.isPopGrade());

        // A later day starts from nothing; one prompt a day after the first.
        Data.GED.firstdate = Day(2);
        Data.GED.date = Day(1);
        MsgCls.Write(Data.GED);
        NewRun();
        Global.nativeGuade = false;
        Data.Reset();
        Assert.Equal(0, Data.GED.cnt);
        Assert.Equal(0, Data.GED.daypopcnt);
        Data.SyncGradeData(3);
        // On a later day the counter restarts at 0. One 3-star play is not enough, and one more
        // play makes the day's single prompt.
        Assert.False(Data.isPopGrade());
        Data.SyncGradeData(0);
        Assert.True(Data.isPopGrade());
        Data.SyncGradeData(0, 1);
        NewRun();
        Global.nativeGuade = false;
        Data.Reset();
        // After that day's prompt is answered, the count of 2 stays but no second prompt comes.
        Assert.Equal(2, Data.GED.cnt);
        Assert.False(Data.isPopGrade());

        // A first day without plays is seeded one point by the next run that day.
        Data.GED.firstdate = Day(0);
        Data.GED.date = Day(0);
        Data.GED.cnt = 0;
        MsgCls.Write(Data.GED);
        NewRun();
        Global.nativeGuade = false;
        Data.Reset();
        Assert.Equal(1, Data.GED.cnt);

        // Answer 2 ends counting: a later day's Reset and plays leave the date at yesterday and
        // the count at 1, with no prompt.
        Data.SyncGradeData(0, 2);
        Data.GED.date = Day(1);
        MsgCls.Write(Data.GED);
        NewRun();
        Global.nativeGuade = false;
        Data.Reset();
        Data.SyncGradeData(3);
        Data.SyncGradeData(3);
        Assert.Equal(Day(1), Data.GED.date);
        Assert.Equal(1, Data.GED.cnt);
        Assert.False(Data.isPopGrade());
    }

    [Fact]
    public void AdsRouteCloseAndFailureToTheRegisteredActions()
    {
        const string Video = "YOUR_REWARD_VIDEO_SCENE_ID", Full = "YOUR_INTERSTITIAL_SCENE_ID";
        AdsManager ads = MonoSingleton<AdsManager>.Instance;
        string calls = "";
        ads.RegisterEvent(() => calls += " video", () => calls += " no video");
        ads.RegisterEventFullScreen(() => calls += " full");

        ads.ShowRewardBasedVideo();
        ads.ShowInterstitial();
        // Show requests act only on the next frame. After one frame only the interstitial's action
        // has run, and a fresh video request needs another frame.
        Assert.Equal("", calls);
        StandIn.Frame();
        Assert.Equal(" full", calls);
        ads.ShowRewardBasedVideo();
        StandIn.Frame();
        Assert.Equal(" full video", calls);

        calls = "";
        ads.ShowRewardBasedVideo();
        Environment.SetEnvironmentVariable("TGSDK_NO_ADS", "1");
        StandIn.Frame();
        ads.ShowInterstitial();
        // With ads off, the pending video fails on the next frame, while the interstitial's action
        // runs without a frame.
        Assert.Equal(" no video full", calls);

        calls = "";
        ads.AdCloseCallback(Video, "", false);
        ads.AdShowFailedCallback(Full, "", "");
        ads.AdCloseCallback(Full, "", false);
        // Close on the video scene without reward counts as failure. Failure or close on the
        // full-screen scene runs its action. Other scene ids are ignored.
        ads.AdCloseCallback("elsewhere", "", true);
        ads.AdShowFailedCallback("elsewhere", "", "");
        Assert.Equal(" no video full full", calls);
        // A null failure action makes later video closes and failures do nothing.
        ads.RegisterEvent(() => calls += " video", null);
        ads.AdCloseCallback(Video, "", false);
        ads.AdShowFailedCallback(Video, "", "");
        Assert.Equal(" no video full full", calls);
    }
}
