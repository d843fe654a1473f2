using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The play screen as a player plays it: a song row's play, the start tile, taps and holds, misses,
// the tutorial, the endless pass, the audio-synced mode and back.
public abstract class PlayTest : GameTest
{
    /// <summary>
    /// Null until a play screen has made a SongManager.
    /// </summary>
    protected static SongManager SM { get { return SongManager.instance; } }

    /// <summary>The tiles on the board waiting for a tap, lowest first.</summary>
    protected static List<NotePlay> Waiting()
    {
        // Gathers the in-use pooled objects under both tile prefab paths, skipping a path the pool
        // has never used. It keeps those still tappable whose note has a verse and sorts them by
        // world y, so the first is the lowest. A note with an empty verse, such as a "mute" entry,
        // never counts as waiting.
        var used = SingleTPool<GameObjPool>.Instance.UsingDic;
        return new[] { SongManager.NoteImagePath, SongManager.NoteLongImagePath }.Where(used.ContainsKey).SelectMany(k => used[k])
            .Select(g => g.GetComponent<NotePlay>())
            .Where(n => n.np == NotePlay.NotePhase.COULDCLICK && n.noteModel != null && !n.noteModel.isVerseNull)
            .OrderBy(n => n.transform.position.y).ToList();
    }

    /// <summary>
    /// Counters over every Tap in one test: long tiles held, holds whose drawn height grew while
    /// pressed, and holds during which a chorus sound line starting with c or g appeared.
    /// </summary>
    protected int holds, holdsGrown, chorusHeard;

    /// <summary>Taps a short tile at its drawn centre; holds a long one at its head's centre until it is played out.</summary>
    protected void Tap(NotePlay _np)
    {
        // The press point sits half a sprite height above the tile's position.
        Vector3 at = _np.transform.position + Vector3.up * SM.spriteHeight * 0.5f;
        if (_np.noteShort)
        {
            Click("Board/NoteImage/Touch", at.x, at.y);
            return;
        }
        holds++;
        // The hold lasts while the tile stays CLICKED, capped at 240 frames so a tile that never
        // plays out cannot hang the test; the screen is scanned every frame for chorus sounds.
        Assert.True(StandIn.Down("Board/NoteLongImage/Touch", at.x, at.y));
        float pressed = _np.prtran.sizeDelta.y;
        bool chorus = false;
        for (int i = 0; i < 240 && _np.np == NotePlay.NotePhase.CLICKED; i++)
        {
            StandIn.Frame();
            chorus |= StandIn.Show().Split('\n').Any(l => l.StartsWith("sound c ") || l.StartsWith("sound g "));
        }
        // Comparing the height before and after the hold shows whether the held tile grew.
        if (_np.prtran.sizeDelta.y > pressed) holdsGrown++;
        if (chorus) chorusHeard++;
        StandIn.Up("Board/NoteLongImage/Touch");
    }

    /// <summary>Plays as a player would for up to _seconds: the lowest waiting tile is tapped once it is low on the board.</summary>
    protected void Play(float _seconds, Func<bool> _until = null)
    {
        // The loop stops at the Time.time deadline or once _until holds. A tile is tapped only
        // when its y is under 700 and the round is not over; otherwise one frame runs. A held long
        // tile runs its own frames inside Tap.
        float end = Time.time + _seconds;
        while (Time.time < end && (_until == null || !_until()))
        {
            NotePlay next = Waiting().FirstOrDefault();
            if (next != null && next.transform.position.y < 700 && SM.SPE != SongPhase.OVER)
                Tap(next);
            else
                StandIn.Frame();
        }
        // With a condition, not meeting it by the deadline fails the test; without one, Play
        // simply runs out the time.
        Assert.True(_until == null || _until(), "the round did not get there in time");
    }

    protected void OpenRow(int _row)
    {
        // Half a second passes for the play screen to open before a test reads SM.
        Click("SongItem_" + _row + "/UnLock/Play");
        Wait(0.5f);
    }
}

public class PlayTests : PlayTest
{
    /// <summary>
    /// The whole round on row 0: the start tile stays put for a second with its tip and hand, and
    /// the tap starts play. The first note then sounds and scores, and later at least four holds
    /// all grow before the endless hint.
    /// </summary>
    [Fact]
    public void ASongWaitsOnItsStartTileThenTapsHoldsScoreAndStarsRunIntoTheEndlessPass()
    {
        StartHome();
        OpenRow(0);
        Assert.Equal("Morning Lantern", SM.sc.name);
        Assert.Equal(SongPhase.STARTING, SM.SPE);
        NotePlay start = Waiting().First();
        Vector3 at = start.transform.position;
        Wait(1);
        Assert.Equal(at, start.transform.position);
        string screen = StandIn.Show();
        Assert.Contains("[start_tip]", screen);
        Assert.Contains("Hand [guide_hand]", screen);

        // After the tap the play bar is hidden and the score is still 0; 0.1 s later the start
        // tile has moved down.
        Tap(start);
        Assert.Equal(SongPhase.PLAYING, SM.SPE);
        Assert.Equal(0f, Find("SongManagerView/PlayBar").GetComponent<CanvasGroup>().alpha);
        Assert.Equal(0, SM.totalCore);
        Wait(0.1f);
        Assert.True(start.transform.position.y < at.y);

        // The first tile of the chart: its note sounds and the score counts one; then the first star fills.
        Play(5, () => SM.totalCore > 0);
        screen = StandIn.Show();
        Assert.Contains("sound c1 ", screen);
        Assert.Contains("Top/Score/Digit1 [fraction_01]", screen);
        Play(5, () => SM.totalCore >= 5);
        Assert.True(Find("Top/Stars/Star1").GetComponent<Image>().fillAmount > 0);

        // By the endless hint, at least four holds have been made and every one grew. A chorus has
        // sounded, all three stars are won and the score is at least 60.
        Play(40, () => Find("EndlessHintDlg") != null);
        Assert.True(holds >= 4 && holdsGrown == holds, holdsGrown + " of " + holds + " holds grew");
        Assert.True(chorusHeard > 0);
        Assert.Equal(3, SM.starcnt);
        Assert.True(SM.totalCore >= 60, "score " + SM.totalCore);
        Wait(0.3f);
        Assert.Contains("[endless_hint]", StandIn.Show());

        // The chart starts again from the top, and the fall speeds up each second.
        Play(4, () => Waiting().Any(n => n.transform.position.y < 2000));
        float speed = SM.Speed;
        Play(3);
        Assert.True(SM.Speed > speed);
        Assert.Equal(SongPhase.PLAYING, SM.SPE);
    }

    [Fact]
    public void ATapBesideATileEndsTheRoundAndAFirstTimerPlaysTheTutorialThenTheSongAgain()
    {
        StartHome();
        OpenRow(0);
        Tap(Waiting().First());
        Play(1);
        NotePlay next = Waiting().First();
        Vector3 at = next.transform.position;
        // Columns run 0 to 3 across the 1080 width, so adding 270 and wrapping at 1080 lands a
        // quarter width over from the tile. The tap is also 100 above it, on the bare board.
        Click("Board/BackImage", (at.x + 270) % 1080, at.y + 100);
        Assert.Equal(SongPhase.OVER, SM.SPE);
        Assert.Equal(SongOverType.Red, SM.soType);
        Wait(0.1f);
        string screen = StandIn.Show();
        Assert.Contains("Red [note_red]", screen);
        // The miss shows the red mark and plays the error sound just once.
        Assert.Equal(1, Count(screen, "sound error_piano"));

        // Under 10 points and tutorial step 1 not done: Short, Long and Double, each with its hint.
        Wait(1.5f);
        Assert.True(SM.isInGuide);
        string[] hints = { "Tap the tile", "Press and hold the long tile", "Tap both tiles" };
        string[] songs = { "Short", "Long", "Double" };
        // Each guide song opens already playing, with its own hint and hand; the loop plays until
        // the song name changes.
        for (int i = 0; i < 3; i++)
        {
            Assert.Equal(songs[i], SM.sc.name);
            Assert.Equal(SongPhase.PLAYING, SM.SPE);
            Assert.Equal(hints[i], TextAt("PlayBar/Guide/Hint"));
            Assert.Contains("Guide [guide_hand]", StandIn.Show());
            string now = songs[i];
            Play(30, () => SM.sc.name != now);
        }
        // Then the song that sent the player there, at once and without the play bar; step 1 is saved.
        Assert.Equal("Morning Lantern", SM.sc.name);
        Assert.False(SM.isInGuide);
        Assert.Equal(SongPhase.PLAYING, SM.SPE);
        Assert.Equal(0f, Find("SongManagerView/PlayBar").GetComponent<CanvasGroup>().alpha);
        // guides[1] set to 1 records step 1 as done.
        Assert.Equal(1, Data.GD.guides[1]);
        Play(3);
        Assert.Equal(SongPhase.PLAYING, SM.SPE);
        Assert.True(SM.totalCore > 0);
    }

    [Fact]
    public void ATilePassingTheBottomEndsTheRoundOnceAndAGuidedPlayerGetsTheReviveOfferElseTheResults()
    {
        StartHome();
        // Marking step 1 done keeps a miss from sending the player to the tutorial.
        Data.SyncGuide(1, 1);
        OpenRow(1);
        Tap(Waiting().First());
        // No tile is tapped after the start tile, so within 300 frames a tile passes the bottom.
        for (int i = 0; i < 300 && SM.SPE != SongPhase.OVER; i++)
            StandIn.Frame();
        Assert.Equal(SongPhase.OVER, SM.SPE);
        Assert.Equal(SongOverType.OverStep, SM.soType);
        Assert.Equal(1, Count(StandIn.Show(), "sound error_piano"));
        Wait(1.5f);
        Assert.False(SM.isInGuide);
        Assert.NotNull(Find("SongManagerView/Revive/First/Free"));

        // With TGSDK_NO_ADS set and a new run, the same miss shows no free revive, and the results
        // screen appears instead.
        Environment.SetEnvironmentVariable("TGSDK_NO_ADS", "1");
        NewRun();
        Start();
        OpenRow(1);
        Tap(Waiting().First());
        Wait(4.5f);
        Assert.Null(Find("SongManagerView/Revive/First/Free"));
        Assert.NotNull(Find("UI_Settlement/Buttons/Again"));
    }

    [Fact]
    public void BackLeavesARoundThatHasNotStartedByButtonOrKeyAndNotOneThatHasWhereMutedTapsPlayNoNotes()
    {
        StartHome();
        OpenRow(0);
        Click("PlayBar/Normal/Back");
        Wait(0.1f);
        string screen = StandIn.Show();
        Assert.DoesNotContain("SongManagerView", screen);
        Assert.Contains("\"Morning Lantern\"", screen);

        OpenRow(1);
        Assert.Equal("Paper Boats", SM.sc.name);
        // Row 1 opens with its single zero digit at x 540.
        Assert.Contains("Score/Digit1 [fraction_0] (540,", StandIn.Show());
        // Points that lengthen the score with its first digit kept, 1 then 11, centre the digits anew,
        // as does a "+" pop-up reused for a longer value.
        SM.RealTimeRefreshCore(Vector3.zero, 1, false, true);
        Wait(1f);
        SM.RealTimeRefreshCore(Vector3.zero, 10, false, true);
        Wait(0.1f);
        // With two digits, the score's first digit moves to -21 and the pop-up's first digit to
        // -34.
        Assert.Equal(-21f, Find("Score/Digit1").transform.localPosition.x);
        Assert.Equal(-34f, Find("PopTexImg/D1").transform.localPosition.x);
        StandIn.Key(KeyCode.Escape);
        Wait(0.1f);
        Assert.DoesNotContain("SongManagerView", StandIn.Show());

        // With sound off the taps play no notes.
        OpenRow(2);
        Tap(Waiting().First());
        // Muting after the start tap lets the score reach 3 with no screen line starting with
        // "sound ".
        SimpleSingleton<GlobalManager>.Instance.isMute = true;
        Play(3, () => SM.totalCore >= 3);
        Assert.DoesNotContain("\nsound ", StandIn.Show());
        // Once playing, neither Escape nor the Back button removes the board.
        StandIn.Key(KeyCode.Escape);
        Assert.False(StandIn.Click("PlayBar/Normal/Back"));
        Assert.Equal(SongPhase.PLAYING, SM.SPE);
        Assert.Contains("SongManagerView/Board", StandIn.Show());
    }

    [Fact]
    public void TheAudioSyncedModePlaysTheMusicTimesTheTilesToItPulsesTheLineAndPopsPerfectOnIt()
    {
        StartHome();
        SimpleSingleton<GlobalManager>.Instance.sc_temp = SimpleSingleton<CsvConfigTables>.Instance.SongCsvDic[26];
        SceneControl.instance.TransiteScene(SceneControl.Fight, false);
        Wait(0.5f);
        Assert.True(SimpleSingleton<SongRuntimeManager>.Instance.Method_Mp3);
        Assert.Equal(SongPhase.STARTING, SM.SPE);
        CanvasGroup line = Find("SongManagerView/MusicLine").GetComponent<CanvasGroup>();
        float alpha = line.alpha;
        Wait(0.5f);
        Assert.NotEqual(alpha, line.alpha);

        // Waiting on the start tile the clip runs silently; the tap starts it from the top.
        AudioManager am = MonoSingleton<AudioManager>.Instance;
        // While the start tile waits, the active music track plays at volume 0; the tap turns it
        // up to 1 and restarts it from 0.
        Wait(1.5f);
        AudioSource bgm = am.m_TrackBgm[am.m_ActiveBgmTrack];
        Assert.True(bgm.isPlaying);
        Assert.Equal(0f, bgm.volume);
        Tap(Waiting().First());
        Assert.Equal(SongPhase.PLAYING, SM.SPE);
        Assert.Equal(1f, bgm.volume);
        Assert.True(bgm.time < 0.1f);
        Assert.Contains("sound Clockwork Meadow", StandIn.Show());

        // Each tile's bottom reaches the line when the music reaches the tile's time; a tap off the
        // line pops nothing, a tap with the tile on the line pops "perfect".
        for (int k = 0; k < 4; k++)
        {
            NotePlay n = Waiting().First();
            // The first tile is tapped as soon as it waits, off the line, and pops nothing.
            if (k == 0)
            {
                Tap(n);
                Assert.DoesNotContain("[yx_mp3_01]", StandIn.Show());
                continue;
            }
            // Frames run until the tile's bottom reaches startY, when the music time must be
            // within 0.05 s of the note's time. Further frames bring the tile's centre past the
            // line before the tap that pops "perfect".
            while (n.rtran.anchoredPosition.y > SM.startY)
                StandIn.Frame();
            Assert.InRange(am.GetBgmTime() - n.noteModel.time, -0.05f, 0.05f);
            while (n.rtran.anchoredPosition.y + SM.spriteHeight * 0.5f > SM.startY)
                StandIn.Frame();
            Tap(n);
            Assert.Contains("PopTextSpecialImMp3 [yx_mp3_01]", StandIn.Show());
        }

        // After the last chapter the music starts again, 10% higher.
        Play(60, () => Find("EndlessHintDlg") != null);
        Play(5, () => am.pitch > 1f);
        bgm = am.m_TrackBgm[am.m_ActiveBgmTrack];
        Assert.Equal(1.1f, bgm.pitch, 3);
        Assert.True(bgm.isPlaying && bgm.time < 1f);
        Assert.Equal(SongPhase.PLAYING, SM.SPE);
    }
}

public class PlayRuleTests : PlayTest
{
    [Fact]
    public void AChartPeriodParsesItsMainLineAndLaysTheSecondOverItCarryingOverflowAsEmpty()
    {
        SongModel.SongPeriod p = new SongModel.SongPeriod();
        // The main line drops its empty entry and the bracketless "x" and trims the leading space.
        // It takes N as 2 units and M as 4, and a "&" splits the note names.
        p.main = "c1[N], (e1&g1)[N],g1[M],,x,mute[N]";
        p.second = "empty[M],c[N],(g&c)[LN]";
        List<SongModel.NoteModel> notes = p.NoteModelList;
        Assert.Equal(new[] { "c1", "(e1&g1)", "g1", "mute" }, notes.Select(n => n.VerseNameStr));
        Assert.Equal(new[] { 2, 2, 4, 2 }, notes.Select(n => n.VerseDur));
        Assert.Equal(new[] { "e1", "g1" }, notes[1].VerseNames);
        // empty[M] covers the first note and carries 2 into the second; (g&c)[LN] starts half way
        // into g1 and its overflow fills the last note with an empty span.
        Assert.Equal(new[] { "empty" }, notes[0].ChorusNames);
        Assert.Equal(new[] { 2 }, notes[0].ChorusLens);
        Assert.Equal(new[] { "empty" }, notes[1].ChorusNames);
        Assert.Equal(new[] { 0 }, notes[1].ChorusPoss);
        Assert.Equal(new[] { "c", "g&c" }, notes[2].ChorusNames);
        Assert.Equal(new[] { 0, 2 }, notes[2].ChorusPoss);
        Assert.Equal(new[] { 2, 2 }, notes[2].ChorusLens);
        Assert.Equal(new[] { "empty" }, notes[3].ChorusNames);
        Assert.True(notes[0].isChorusNull);
        Assert.False(notes[2].isChorusNull);
        Assert.False(notes[2].isVerseNull);
        Assert.True(notes[3].isVerseNull);

        // With an empty second line, the length is 2 + 4 = 6 and the notes get no chorus at all,
        // not even an "empty" span.
        SongModel.SongPeriod q = new SongModel.SongPeriod();
        q.main = "c1[N],e1[M]";
        q.second = "";
        q.Init();
        Assert.Equal(6, q.length);
        Assert.Empty(q.NoteModelList[1].ChorusNames);
    }

    [Fact]
    public void DurationLettersAddUpAndGetDurationStrIsTheirInverse()
    {
        // For every duration from 1 to 600, the letters' values sum back to it. 13 becomes three
        // letters and 600 becomes five, with G (256) twice for 512. Zero gives null, and an
        // unknown letter counts 0.
        for (int d = 1; d <= 600; d++)
            Assert.Equal(d, SongModel.GetDurationStr(d).Sum(ch => SongModel.ConvertDurationType(ch)));
        Assert.Equal("LMO", SongModel.GetDurationStr(13));
        Assert.Equal("GGIKL", SongModel.GetDurationStr(600));
        Assert.Null(SongModel.GetDurationStr(0));
        Assert.Equal(0, SongModel.ConvertDurationType('X'));
        Assert.Equal(256, SongModel.ConvertDurationType('G'));
    }

    [Fact]
    public void NoteTimesFollowTheDurationsBeforeThemAndAreSetOnce()
    {
        SongModel sm = new SongModel();
        // Two chapters of c1[N], e1[M], g1[O], with base beats 4 and 2: six notes in all.
        for (int c = 0; c < 2; c++)
        {
            SongModel.SongDetail d = new SongModel.SongDetail();
            d.baseBeats = c == 0 ? 4 : 2;
            SongModel.SongPeriod p = new SongModel.SongPeriod();
            p.main = "c1[N],e1[M],g1[O]";
            p.second = "";
            d.periods.Add(p);
            sm.chapters.Add(d);
        }
        Assert.Equal(6, sm.noteCnt);
        // Speed 8 per frame at 60 frames and a 480 row: a beat is one second; one unit is half a beat
        // in the first chapter and a whole beat in the second, which goes on from the first's 3.5.
        sm.RefreshNoteTime(8, 480);
        List<float> times = sm.chapters.SelectMany(c => c.periods[0].NoteModelList).Select(n => n.time).ToList();
        // The first chapter is in half-second units: c1 at 0, e1 after 2 units at 1 s, g1 after 4
        // more at 3 s, and g1's single unit ends it at 3.5. The second chapter, in one-second
        // units, places its notes at 3.5, 5.5 and 9.5.
        Assert.Equal(new[] { 0f, 1f, 3f, 3.5f, 5.5f, 9.5f }, times);
        // A second call with another speed leaves the times as they were.
        sm.RefreshNoteTime(16, 480);
        Assert.Equal(1f, sm.chapters[0].periods[0].NoteModelList[1].time);
    }

    [Fact]
    public void SpawnColumnsNeverRepeatAndKeepTheJumpTheirKindAsks()
    {
        SongManager sm = new GameObject("SM").AddComponent<SongManager>();
        int last = sm.RandomBornPos(0);
        int[] kinds = { 0, 1, 2, 3, 1, 0, 3, 2 };
        // Over 400 draws cycling kinds 0 to 3, each column is 0 to 3 and differs from the last.
        // For kind k above 0, the jump is k or k/3 in integer division. Kind 1 can therefore only
        // jump 1, kind 2 only 2 (0 is ruled out), and kind 3 jumps 3 or 1.
        for (int i = 0; i < 400; i++)
        {
            int kind = kinds[i % kinds.Length];
            int pos = sm.RandomBornPos(kind);
            Assert.InRange(pos, 0, 3);
            Assert.NotEqual(last, pos);
            int jump = Math.Abs(pos - last);
            if (kind != 0)
                Assert.True(jump == kind || jump == kind / 3, "kind " + kind + " jumped " + jump);
            last = pos;
        }
    }

    [Fact]
    public void StarsFillByTheShareOfNotesAndAreThreeAtTheEnd()
    {
        StartHome();
        OpenRow(0);
        Image[] stars = SM.starCtl.imageArray;
        // Row 0 has 56 notes. Half of them, 28, give one star with the second star just over half
        // filled. All 56 fill the three images yet count two stars. Setting the third argument
        // gives three stars, and setting the second clears them all.
        Assert.Equal(56, SM.sm.noteCnt);
        Assert.True(stars.All(s => s.fillAmount == 0));
        SM.SetStarState(28, false, false);
        Assert.Equal(1, SM.starcnt);
        Assert.Equal(1f, stars[0].fillAmount);
        Assert.Equal(0.51f, stars[1].fillAmount, 2);
        Assert.Equal(0f, stars[2].fillAmount);
        SM.SetStarState(56, false, false);
        Assert.Equal(2, SM.starcnt);
        Assert.Equal(new[] { 1f, 1f, 1f }, stars.Select(s => s.fillAmount));
        SM.SetStarState(10, false, true);
        Assert.Equal(3, SM.starcnt);
        SM.SetStarState(0, true, false);
        Assert.Equal(0, SM.starcnt);
        Assert.True(stars.All(s => s.fillAmount == 0));
    }

    [Fact]
    public void ThePoolHandsBackWhatWasStoredAndReInitFreesAndParksWhatIsInUse()
    {
        // The canvas width is set first so that parked objects go to x 1080.
        SimpleSingleton<GlobalManager>.Instance.canvasValue = new Vector2(1080, 1920);
        GameObjPool pool = SingleTPool<GameObjPool>.Instance;
        pool.PreLoad();
        GameObject a = pool.New("Chorus");
        GameObject b = pool.New("Chorus");
        Assert.NotSame(a, b);
        Assert.Equal("Chorus", a.name);
        // A stored object comes back from New, while the generic New still makes a fresh one.
        // ReInitPool moves all three objects in use back into the pool, parked and left active,
        // and the next New returns b.
        pool.Store("Chorus", a);
        Assert.Same(a, pool.New("Chorus"));
        ChorusPlay cp = pool.New<ChorusPlay>("Chorus");
        Assert.NotNull(cp);
        Assert.NotSame(a, cp.gameObject);
        pool.PreLoad();
        Assert.Equal(3, pool.UsingDic["Chorus"].Count);
        pool.ReInitPool();
        Assert.Empty(pool.UsingDic["Chorus"]);
        Assert.Equal(3, pool.poolDic["Chorus"].Count);
        Assert.Equal(new Vector3(1080, 0, 0), b.transform.localPosition);
        Assert.True(b.activeSelf);
        Assert.Same(b, pool.New("Chorus"));
    }

    [Fact]
    public void SoundsTakeFreeSourcesThatComeBackWhenDoneAndMusicUsesTwoTracks()
    {
        // Piano notes are used, not a synced clip. Before Initialize the frames log no error;
        // after it there are 35 free sound sources and two music tracks, read from private lists
        // by reflection.
        SimpleSingleton<SongRuntimeManager>.Instance.Method_Mp3 = false;
        SingleTPool<MusicPool>.Instance.PreLoad("piano");
        AudioManager am = MonoSingleton<AudioManager>.Instance;
        // Frames before the first sound find no pool and pass quietly.
        Assert.DoesNotContain("[Error]", Logged(() => Wait(0.1f)));
        am.Initialize();
        Func<string, int> listed = f => ((System.Collections.IList)typeof(AudioManager).GetField(f, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(am)).Count;
        Assert.Equal(35, listed("sfxPlayers"));
        Assert.Equal(2, am.m_TrackBgm.Count);
        // The 36th sound finds no free source and adds one, so 36 are in use and none are free.
        for (int i = 0; i < 36; i++)
            am.PlaySound("c1");
        Assert.Equal(0, listed("sfxPlayers"));
        Assert.Equal(36, listed("usedPlayers"));
        Assert.Equal(36, Count(StandIn.Show(), "sound c1 "));
        // One finished source is freed a frame; then sounds reuse them and the pool does not grow.
        Wait(0.3f);
        Assert.Equal(36, listed("usedPlayers"));
        Wait(0.6f);
        Assert.Equal(36, listed("sfxPlayers"));
        for (int i = 0; i < 30; i++)
            am.PlaySound("e1");
        // Thirty more sounds reuse sources, so free plus in use stays at 36.
        Assert.Equal(36, listed("sfxPlayers") + listed("usedPlayers"));
        // Unloading destroys the sources; the next sound builds the pool again.
        am.UnLoadSoundForAudioClip();
        // After unloading, one sound rebuilds the 35 sources and takes one of them.
        am.PlaySound("c1");
        Assert.Equal(35, listed("sfxPlayers") + listed("usedPlayers"));

        AudioClip c = SingleTPool<MusicPool>.Instance.InstanClip("c1"), g = SingleTPool<MusicPool>.Instance.InstanClip("g1");
        am.pitch = 1.5f;
        // The pitch set on the manager is applied to the track that plays.
        am.PlayBgm(c, false);
        AudioSource first = am.m_TrackBgm[am.m_ActiveBgmTrack];
        Assert.True(first.isPlaying && first.clip == c && first.pitch == 1.5f);
        am.PauseBgm();
        Assert.False(first.isPlaying);
        // While paused, playing g with true resumes the same track with the new clip. Playing c
        // with true while music runs moves to the other track; after 1.1 s the first is stopped
        // and the second plays c at full volume.
        am.PlayBgm(g, true);
        Assert.True(first.isPlaying && first.clip == g);
        am.PlayBgm(c, true);
        Wait(1.1f);
        AudioSource second = am.m_TrackBgm[am.m_ActiveBgmTrack];
        Assert.NotSame(first, second);
        Assert.False(first.isPlaying);
        Assert.True(second.clip == c && second.volume == 1f);
        // Stopping the music gives a music time of 0.
        am.StopBgm();
        Assert.Equal(0f, am.GetBgmTime());
    }
}
