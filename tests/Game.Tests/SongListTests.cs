/*
 * Drives the home-screen song list through GameTest helpers: StartHome or Start builds the scene,
 * Click and Drag act on it, Wait advances time, and StandIn.Show returns a text dump of the screen
 * that tests search for sounds and labels. Row state is read by path under SongItem_N. Saved state
 * in Data outlasts NewRun, so a second Start sees the earlier run's purchases, favourites and new
 * marks. The later tests check SongListManager grouping, Data's new-id bookkeeping and SongConfig
 * condition parsing directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SongListTests : GameTest
{
    /// <summary>
    /// Reads names from SongItem_0 to SongItem_8 and stops at the first row with no Name child, so
    /// a short list gives a shorter array and an empty tab gives an empty one.
    /// </summary>
    static string[] Rows()
    {
        var names = new List<string>();
        for (int i = 0; i < 9 && Find("SongItem_" + i + "/Name") != null; i++)
            names.Add(TextAt("SongItem_" + i + "/Name"));
        return names.ToArray();
    }

    static float Alpha(string _path) { return Find(_path).GetComponent<CanvasGroup>().alpha; }

    static SongConfig Song(int _id) { return SimpleSingleton<CsvConfigTables>.Instance.SongCsvDic[_id]; }

    /// <summary>
    /// Keeps SongListManager's own order, so tests can assert how songs are sorted within a tab
    /// key.
    /// </summary>
    static List<int> Ids(int _tab) { return SimpleSingleton<SongListManager>.Instance.customDic[_tab].list.Select(s => s.id).ToList(); }

    [Fact]
    public void TabsSwitchTheListOwnedSongsFirstAndTheSelectedTabOnlySounds()
    {
        StartHome();
        Assert.Equal(new[] { "Morning Lantern", "Paper Boats", "Lemon Tree Lane", "Copper Kettle Waltz", "Starlit Ferry", "Rainy Attic", "Velvet Comet", "Harbor Lights", "Maple Staircase" }, Rows());
        // The first row sits at the horizontal centre of the scene.
        Assert.Equal(GameScene.Width / 2, Find("SongItem_0").transform.position.x);
        Assert.Equal(1, Alpha("SongItem_0/UnLock"));
        // Coin and star prices are told apart by colour and icon: row 3 costs 50 coins and row 4
        // costs 3 stars.
        Assert.Equal("50", TextAt("SongItem_3/Lock/Pay/Price"));
        Assert.Equal(SimpleSingleton<ColorManager>.Instance.GoldColor, Find("SongItem_3/Lock/Pay/Price").GetComponent<Text>().color);
        Assert.Equal("gqk_ic_2", Find("SongItem_3/Lock/Pay/PriceIcon").GetComponent<Image>().sprite.name);
        Assert.Equal("3", TextAt("SongItem_4/Lock/Pay/Price"));
        Assert.Equal(SimpleSingleton<ColorManager>.Instance.StarColor, Find("SongItem_4/Lock/Pay/Price").GetComponent<Text>().color);
        Assert.NotNull(Find("SongItem_5/Lock/Ad"));
        // Row 5 can only be unlocked by an ad, so it has no Pay node.
        Assert.Null(Find("SongItem_5/Lock/Pay"));

        // Hard: the rows are reused for the tab's songs and show each one's own state.
        Click("Tab3");
        // The Hard tab has eight songs, and they match Ids(2). The first argument of isPlaying
        // therefore reads as the tab key.
        Assert.Equal(new[] { "Lemon Tree Lane", "Starlit Ferry", "Rainy Attic", "Velvet Comet", "Harbor Lights", "Maple Staircase", "Quiet Orchard", "Tin Soldier March" }, Rows());
        Assert.Equal("3", TextAt("SongItem_1/Lock/Pay/Price"));
        Assert.Equal(0, Alpha("SongItem_1/UnLock"));
        // With eight songs, the ninth row has no Name, which also ends Rows early.
        Assert.Null(Find("SongItem_8/Name"));

        // A click on the selected tab sounds and leaves the list, and its preview, as they are.
        Click("SongItem_0/Listen");
        Wait(0.5f);
        // The preview alone must not produce the tab sound, so the later Contains check is caused
        // by the tab click.
        Assert.DoesNotContain("sound bonus_gold", StandIn.Show());
        Click("Tab3");
        Assert.Contains("sound bonus_gold", StandIn.Show());
        Assert.True(AutoPlaySongControl.isPlaying(2, 27));
        Assert.Equal("Lemon Tree Lane", TextAt("SongItem_0/Name"));
        Click("Tab2");
        // Moving to another tab stops the preview that was started on Hard.
        Assert.False(AutoPlaySongControl.isPlaying(2, 27));
        Assert.Equal(new[] { "Morning Lantern", "Paper Boats", "Copper Kettle Waltz" }, Rows());

        // A drag up scrolls the list to its end: the rows that left the top show the last songs, and
        // a reused row plays the song it shows.
        Click("Tab1");
        // The All tab holds 11 songs in nine rows. At the end of the scroll, rows 0 and 1 are
        // reused for the 10th and 11th songs, as the next two asserts show.
        Assert.True(StandIn.Drag("SongItem_3", 0, 1000));
        Assert.Equal("Quiet Orchard", TextAt("SongItem_0/Name"));
        Assert.Equal("Tin Soldier March", TextAt("SongItem_1/Name"));
        // The ad on a reused row must open the song that row shows now, not the one it was first
        // bound to.
        Click("SongItem_1/Lock/Ad");
        Wait(0.5f);
        Assert.Equal("Tin Soldier March", TextAt("SongManagerView/PlayBar/Normal/Name"));

        // Back home the list looks for that song on its own tab; a tab tapped at once stops the search.
        Click("PlayBar/Normal/Back");
        Click("Tab2");
        Wait(1f);
        Assert.Equal(new[] { "Morning Lantern", "Paper Boats", "Copper Kettle Waltz" }, Rows());
        Click("Tab1");
        Wait(1f);
        // Once the search has time to finish on All, row 1 holds the played song again, as it did
        // after the drag.
        Assert.Equal("Tin Soldier March", TextAt("SongItem_1/Name"));
    }

    [Fact]
    public void PreviewPlaysTheChartOnTheRowAndStopsOnASecondClickOrAnotherSong()
    {
        StartHome();
        Click("SongItem_0/Listen");
        Wait(0.1f);
        Assert.Contains("sound c1", StandIn.Show());
        // While the preview runs, the listening view replaces the icon.
        Assert.Equal(1, Alpha("SongItem_0/Listen/Listerning/" + ListenningView.ViewPath));
        Assert.Null(Find("SongItem_0/Listen/ListenIcon"));
        // Morning Lantern: bpm 70, four base beats, so each plain note lasts 60 / 35 / 8 * 2 s.
        Wait(0.35f);
        string screen = StandIn.Show();
        Assert.Contains("sound e1", screen);
        Assert.DoesNotContain("sound c1", screen);

        // Another song's preview takes over the view; the first row gets its icon back.
        Click("SongItem_3/Listen");
        Assert.NotNull(Find("SongItem_0/Listen/ListenIcon"));
        Assert.Equal(1, Alpha("SongItem_3/Listen/Listerning/" + ListenningView.ViewPath));
        // Song 23 is not owned, so the listening view shows its Lock child.
        Assert.True(Find("SongItem_3/Listen/Listerning/" + ListenningView.ViewPath + "/Lock").activeSelf);
        Assert.True(AutoPlaySongControl.isPlaying(1000, 23));

        Click("SongItem_3/Listen");
        Assert.False(AutoPlaySongControl.isPlaying(1000, 23));
        Assert.NotNull(Find("SongItem_3/Listen/ListenIcon"));
        Wait(1f);
        // After a stop, no note of the stopped chart sounds later.
        Assert.DoesNotContain("sound ", StandIn.Show());
    }

    [Fact]
    public void AudioSyncedPreviewPlaysItsClipToTheEnd()
    {
        StartHome();
        bool stopped = false;
        AutoPlaySongControl.Prepare();
        // Song 26 is played directly, with the flag that ties the preview to its audio clip.
        // AutoPLay returns true once playback has started.
        Assert.True(AutoPlaySongControl.instance.AutoPLay(Song(26), delegate () { stopped = true; }, 1000, true));
        Wait(0.1f);
        Assert.Contains("sound Clockwork Meadow", StandIn.Show());
        // Waiting the clip's full length lets it run out, which calls the finish callback and
        // clears the playing state.
        Wait(SingleTPool<MusicPool>.Instance.audioclip.length);
        Assert.True(stopped);
        Assert.False(AutoPlaySongControl.isPlaying(1000, 26));
        // The next note preview goes back to the chosen instrument.
        Click("SongItem_0/Listen");
        Wait(0.1f);
        Assert.Contains("sound c1", StandIn.Show());
    }

    [Fact]
    public void PaidSongIsRefusedWithTooLittleThenChargedOnceThePlayScreenOpens()
    {
        StartHome();
        // Row 6 needs more coins than the save has, and row 4 needs more stars. Neither opens the
        // play screen or removes the lock.
        Click("SongItem_6/Lock/Pay");
        Assert.Equal("Not enough coins.", TextAt("CommonHintDlg/Box/Text"));
        Click("SongItem_4/Lock/Pay");
        Assert.Equal("Not enough stars.", TextAt("CommonHintDlg/Box/Text"));
        Assert.Null(SongManager.instance);
        Assert.NotNull(Find("SongItem_6/Lock/Pay"));

        bool openWhenCharged = false;
        // The handler records whether the play screen already exists when the currency change
        // fires, which checks that the charge comes after the screen opens.
        Data.RealTimeRefreshPGS += delegate (int _type, int _val) { openWhenCharged = SongManager.instance != null; };
        Click("SongItem_3/Lock/Pay");
        Assert.True(openWhenCharged);
        Assert.Equal("Copper Kettle Waltz", TextAt("SongManagerView/PlayBar/Normal/Name"));
        // The 50-coin price leaves a balance of 0.
        Assert.Equal(0, Data.GoldCnt);
        Assert.True(Data.isSongHaved(23));

        // Next run: the bought song is owned, listed with the owned ones and pulses as new until
        // its row is clicked.
        NewRun();
        Start();
        // Owned songs are listed first, so the bought song moves up to row 2, after the two free
        // songs.
        Assert.Equal("Copper Kettle Waltz", TextAt("SongItem_2/Name"));
        Assert.Equal(1, Alpha("SongItem_2/UnLock"));
        Assert.Equal(1, Alpha("SongItem_2/NewDot"));
        Wait(0.6f);
        // The outline's alpha changes over time while the song is new. Sampling after 0.6 s
        // catches it between its extremes.
        Assert.InRange(Alpha("SongItem_2/Outline"), 0.2f, 0.99f);
        Click("SongItem_2");
        Assert.Equal(0, Alpha("SongItem_2/Outline"));
        Assert.Equal(0, Alpha("SongItem_2/NewDot"));
        NewRun();
        Start();
        Assert.Equal(0, Alpha("SongItem_2/NewDot"));
        // A later run neither shows the new mark again nor charges for the song a second time.
        Assert.Equal(0, Data.GoldCnt);
    }

    [Fact]
    public void AdLockedSongPlaysAfterTheVideoOrSaysNoVideo()
    {
        StartHome();
        Click("SongItem_5/Lock/Ad");
        Wait(0.5f);
        Assert.Equal("Rainy Attic", TextAt("SongManagerView/PlayBar/Normal/Name"));
        // An ad opens the song for this play but does not make it owned.
        Assert.False(Data.isSongHaved(25));

        // This variable makes the ad layer report that no video is available.
        Environment.SetEnvironmentVariable("TGSDK_NO_ADS", "1");
        NewRun();
        Start();
        Click("SongItem_5/Lock/Ad");
        Wait(0.5f);
        Assert.Equal("Video can not be loaded", TextAt("CommonHintDlg/Box/Text"));
        Assert.Null(SongManager.instance);
    }

    [Fact]
    public void CollectTouchFavouritesAnOwnedSongAndTheTabFollowsAcrossRuns()
    {
        StartHome();
        Click("SongItem_0/Collect");
        // Song 23 is not owned, so its Collect click is ignored and only song 21 becomes a
        // favourite.
        Click("SongItem_3/Collect");
        Assert.True(Data.IsInCollect(21));
        Assert.False(Data.IsInCollect(23));
        Click("Tab4");
        Assert.Equal(new[] { "Morning Lantern" }, Rows());

        NewRun();
        Start();
        Click("Tab4");
        Assert.Equal(new[] { "Morning Lantern" }, Rows());
        Click("SongItem_0/Collect");
        // Removing the last favourite leaves the tab with no rows.
        Assert.Empty(Rows());
        Assert.False(Data.IsInCollect(21));
    }

    [Fact]
    public void InitGroupsSongsOnceAndOwnsTheFreeOnes()
    {
        Start();
        // GetKeyArr(4) gives the four tab keys in tab order: All, Easy, Hard, Favorites.
        Assert.Equal(new List<int> { 1000, 1, 2, 100 }, SimpleSingleton<SongListManager>.Instance.GetKeyArr(4));
        // Within each tab, owned songs come before the rest, and each group is in id order. Song
        // 26 is absent from every list.
        Assert.Equal(new List<int> { 21, 22, 27, 23, 24, 25, 28, 29, 30, 31, 32 }, Ids(1000));
        Assert.Equal(new List<int> { 21, 22, 23 }, Ids(1));
        Assert.Equal(new List<int> { 27, 24, 25, 28, 29, 30, 31, 32 }, Ids(2));
        Assert.Empty(Ids(100));
        // Free and 0-priced songs are owned, without the new mark; the audio-synced song is left out.
        Assert.True(Data.isSongHaved(21) && Data.isSongHaved(22) && Data.isSongHaved(27));
        Assert.False(Data.isSongHaved(23) || Data.isSongHaved(26));
        Assert.Empty(Data.ND.ids);

        // Owning song 24 through SyncSongData marks it new. Favouriting song 27 fills key 100 on
        // the next run.
        Data.SyncSongData(Song(24), 0, 0, true);
        Data.SyncCollect(Song(27));
        NewRun();
        Start();
        // Song 24 joins the owned group at its id position, between 22 and 27.
        Assert.Equal(new List<int> { 21, 22, 24, 27, 23, 25, 28, 29, 30, 31, 32 }, Ids(1000));
        Assert.Equal(new List<int> { 24, 27, 25, 28, 29, 30, 31, 32 }, Ids(2));
        Assert.Equal(new List<int> { 27 }, Ids(100));
        // New ids are tracked per tab, so song 24 shows as new both on its Hard tab and on All.
        Assert.Equal(new List<int> { 24 }, SimpleSingleton<SongListManager>.Instance.customDic[2].newIDs);
        Assert.Equal(new List<int> { 24 }, SimpleSingleton<SongListManager>.Instance.customDic[1000].newIDs);
    }

    [Fact]
    public void NewIdsAreMarkedOnceAndClearedOnlyByAClick()
    {
        var events = new List<int>();
        Data.RealTimeRefreshIndividualEvent += delegate (int _id, int _cnt) { events.Add(_id); };
        // Clicking an id that is not yet pending raises no event.
        Data.SyncClickedID(5);
        Data.SyncNewID(5);
        // Marking with true adds only ids not already present, so 5 is not duplicated.
        Data.SyncNewID(new List<int> { 5, 6 }, true);
        Assert.Equal(new List<int> { 5, 6 }, Data.ND.ids);
        Assert.Equal(new List<int> { 5, 6 }, Data.ND.needClickeIDS);
        Data.SyncNewID(new List<int> { 5 }, false);
        // Unmarking with false removes 5 from ids only. It stays in needClickeIDS, so isNewSong
        // still holds.
        Assert.Equal(new List<int> { 6 }, Data.ND.ids);
        Assert.True(Data.isNewSong(5));
        Data.SyncClickedID(7);
        Assert.Empty(events);
        // Only a click on a pending id fires RealTimeRefreshIndividualEvent, and that click takes
        // the id out of needClickeIDS.
        Data.SyncClickedID(5);
        Assert.Equal(new List<int> { 5 }, events);
        NewRun();
        Assert.Equal(new List<int> { 6 }, Data.ND.needClickeIDS);
        Assert.False(Data.isNewSong(5));
    }

    [Fact]
    public void SongConditionsParseEachEntryOnceAndRejectText()
    {
        var sc = new SongConfig { lock_condition = new List<string> { "1&20", "2" }, unlock_val = new List<string>() };
        // Each entry is split on '&' into ints, so "1&20" becomes {1, 20}.
        Assert.Equal(new[] { 1, 20 }, sc.ConditionResources[0]);
        Assert.Equal(new[] { 2 }, sc.ConditionResources[1]);
        sc.lock_condition.Add("3");
        // The first parse is kept, so an entry added afterwards is not seen.
        Assert.Equal(2, sc.ConditionResources.Count);
        Assert.Empty(sc.UnLockValResources);
        sc.unlock_val.Add("x&1");
        // The empty first result is not kept. The added entry is parsed on this read, and its
        // non-numeric part throws FormatException.
        Assert.Throws<FormatException>(() => sc.UnLockValResources);
    }
}
