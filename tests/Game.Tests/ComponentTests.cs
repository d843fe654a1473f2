// The components no screen reaches and their public calls, driven on the real classes as the game
// would: reward cards, coin displays, the clip canvas, hints, tasks, spectrum peaks, the table
// mapper, asset paths and the asset collections.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ComponentTests : GameTest
{
    /// <summary>
    /// Kind.None is listed first so that it is the enum's default, which the mapper test expects an
    /// empty kind cell to leave in place.
    /// </summary>
    public enum Kind { None, Easy, Hard }
    /// <summary>
    /// Row has one public field of each type the mapper reads: an int key, text, a float, int and
    /// float lists, a Vector3, an enum and a bool.
    /// </summary>
    public class Row { public int id; public string name; public float speed; public List<int> ids; public List<float> fs; public Vector3 pos; public Kind kind; public bool on; }

    /// <summary>
    /// Writes each (name, text) pair into one bundle folder under the test's save folder and
    /// returns that folder, which AssetBundle.LoadFromFile is later given. With no pairs it only
    /// makes the folder, for a test that then adds WAV files itself.
    /// </summary>
    string Bundle(params (string name, string text)[] _files)
    {
        string dir = Path.Combine(SaveDir, "bundle");
        Directory.CreateDirectory(dir);
        foreach (var f in _files)
            File.WriteAllText(Path.Combine(dir, f.name), f.text);
        return dir;
    }

    /// <summary>
    /// Writes 16-bit PCM WAV: a RIFF header whose size is 36 plus the data bytes, then a 16-byte
    /// fmt chunk of format 1 with the channel count, the rate, a byte rate of rate*2*channels and a
    /// block align of 2*channels, then the samples. _s holds every sample of every channel, so four
    /// samples in stereo make two frames; four samples give 8 data bytes and a RIFF size of 44.
    /// </summary>
    void WriteWav(string _path, short[] _s, int _rate, short _ch = 1)
    {
        using (BinaryWriter w = new BinaryWriter(File.Create(_path)))
        {
            // The tags are written as char arrays, one byte per ASCII char; writing them as
            // strings would add a length prefix and shift every field after it.
            w.Write("RIFF".ToCharArray()); w.Write(36 + _s.Length * 2); w.Write("WAVEfmt ".ToCharArray());
            w.Write(16); w.Write((short)1); w.Write(_ch); w.Write(_rate); w.Write(_rate * 2 * _ch); w.Write((short)(2 * _ch)); w.Write((short)16);
            w.Write("data".ToCharArray()); w.Write(_s.Length * 2);
            foreach (short x in _s) w.Write(x);
        }
    }

    /// <summary>
    /// Four cards get gold 50, star 2, song 23 and a Null card. All are clicked while they flip,
    /// then clicked again face up, and a second round sets two of them up anew. The gold counts
    /// include the 50 coins that StartHome's sign-in already gave.
    /// </summary>
    [Fact]
    public void RewardCardsFlipOnClickAndCreditTheirRewardOnce()
    {
        StartHome();
        Click("SongItem_0/UnLock/Play");
        Assert.True(SongManager.instance != null);
        Transform pop = ParentRoot.FindParent(ParentRoot.RootType.PopParentRoot);
        var types = new[] { RewardCardInfo.CardEffectType.Gold, RewardCardInfo.CardEffectType.StarLignt, RewardCardInfo.CardEffectType.Song, RewardCardInfo.CardEffectType.Null };
        var vals = new[] { 50, 2, 23, 0 };
        var touched = new List<string>();
        var top = new List<int>();
        var cards = new List<RewardCardInfo>();
        for (int i = 0; i < 4; i++)
        {
            GameObject go = SimpleSingleton<LoadManager>.Instance.LoadObj("Prefabs/RewardCard");
            go.name = "Card" + i;
            // The offsets i*260-390 give x = -390, -130, 130 and 390: four cards 260 apart,
            // centred on the root.
            MyTools.BindChild(pop, go, new int[] { i * 260 - 390, 0, 0 }, false);
            cards.Add(go.GetComponent<RewardCardInfo>());
        }
        StandIn.Frame();
        for (int i = 0; i < 4; i++)
            cards[i].FirstDisplay(i % 3, types[i], vals[i], (t, l) => top.Add(l.Count), (t, v) => touched.Add(t + " " + v));
        Wait(0.6f);
        Assert.NotNull(Find("Card0/Card/What"));
        // Before any flip, the fourth card shows its lock with "0/1" and song 23 is not yet owned.
        Assert.Equal("0/1", TextAt("Card3/Card/Lock/Stars"));
        Assert.False(Data.isSongHaved(23));

        for (int i = 0; i < 4; i++)
            Click("Card" + i + "/Card");
        // A flipping card turns under the 3D root; clicks on it, or on it face up, are ignored.
        Wait(0.3f);
        Assert.False(StandIn.Click("ParentRoot3D/Card"));
        Wait(2f);
        // StandIn.Click does not assert a hit here: these second clicks must change nothing,
        // whether or not they land on anything.
        for (int i = 0; i < 4; i++)
            StandIn.Click("Card" + i + "/Card");
        Wait(1f);
        // 100 is the sign-in's 50 plus the gold card's 50, so no card was credited twice.
        Assert.Equal(100, Data.GoldCnt);
        Assert.Equal(2, Data.StarCnt);
        Assert.True(Data.isSongHaved(23));
        Assert.Equal(new[] { "Song 23", "StarLignt 2", "Gold 50" }, touched.ToArray());
        // There are two reports of five items each, matching the five coins and five stars counted
        // on the clip canvas below.
        Assert.Equal(new[] { 5, 5 }, top.ToArray());
        Assert.Equal("+50", TextAt("Card0/Card/Display/Value"));
        Assert.Equal("Copper Kettle Waltz", TextAt("Card2/Card/Display/Song/Name"));
        Assert.NotNull(Find("Card2/Card/Display/Prefabs/Effect/kapai_1"));
        // The locked card keeps its lock; the coins and stars fly on the clip canvas until it drops them.
        Assert.NotNull(Find("Card3/Card/Lock"));
        Assert.Null(Find("Card3/Card/Display"));
        string screen = StandIn.Show();
        Assert.Equal(5, Count(screen, "CanvasClipBoard/Gold/jingbi_1"));
        Assert.Equal(5, Count(screen, "CanvasClipBoard/Star/star_1"));
        // Set up again for a later round, a card flips and credits its new reward.
        cards[0].FirstDisplay(0, types[0], 30, null, null);
        cards[2].FirstDisplay(2, types[2], 24, null, null);
        Wait(0.6f);
        Click("Card0/Card");
        Click("Card2/Card");
        Wait(3f);
        Assert.Equal(130, Data.GoldCnt);
        Assert.True(Data.isSongHaved(24));
        // Ten more seconds let the flying coins and stars finish; their leaving adds no further
        // gold, which stays at 130.
        Wait(10f);
        Assert.Null(Find("CanvasClipBoard/Gold"));
        Assert.Null(Find("CanvasClipBoard/Star"));
        Assert.Equal(130, Data.GoldCnt);
    }

    /// <summary>
    /// The same five-coin spread is checked twice: once on a GoldSpecialDisplay opened under the
    /// pop-up root, and once from a settings row whose coins fly on the clip canvas. Count counts
    /// the screen lines that name a coin, so zero means every coin is gone.
    /// </summary>
    [Fact]
    public void CoinDisplaysSpreadFiveCoinsThatFlyToTheGoalAndGo()
    {
        StartHome();
        GoldSpecialDisplay gsd = SimpleSingleton<UIManager>.Instance.Open<GoldSpecialDisplay>("Prefabs/UI/GoldSpecialDisplay", EUILayer.FlyWord, ParentRoot.FindParent(ParentRoot.RootType.PopParentRoot));
        gsd.DisplayGold();
        Wait(0.4f);
        Assert.Equal(5, Count(StandIn.Show(), "GoldSpecialDisplay/Gold/jingbi_1"));
        Wait(3f);
        Assert.Equal(0, Count(StandIn.Show(), "jingbi_1"));

        // The settings toggle opens the list that holds EtcItem1_0; half a second passes before
        // the row is looked up.
        Click("SettingToggle");
        Wait(0.5f);
        Find("EtcItem1_0").GetComponent<EtcItem1>().DisplayGold();
        Wait(0.4f);
        Assert.Equal(5, Count(StandIn.Show(), "CanvasClipBoard/Gold/jingbi_1"));
        Wait(3.5f);
        Assert.Equal(0, Count(StandIn.Show(), "jingbi_1"));
    }

    /// <summary>
    /// Paying for locked row 6 with only the sign-in's coins opens the hint. The alpha checks trace
    /// its life: part way in at once, full by 0.5 s, fading again by 1.25 s and gone by 1.55 s.
    /// </summary>
    [Fact]
    public void HintFadesInStaysFadesOutAndGoes()
    {
        StartHome();
        Click("SongItem_6/Lock/Pay");
        CanvasGroup cg = Find("CommonHintDlg").GetComponent<CanvasGroup>();
        Assert.Equal("Not enough coins.", TextAt("CommonHintDlg/Box/Text"));
        Assert.InRange(cg.alpha, 0.01f, 0.99f);
        Wait(0.5f);
        Assert.Equal(1f, cg.alpha);
        Wait(0.75f);
        Assert.InRange(cg.alpha, 0.01f, 0.99f);
        Wait(0.3f);
        Assert.Null(Find("CommonHintDlg"));
        // The static instance still opens a fresh box after the first one has gone.
        CommonHintDlg.instance.OpenHintBox("again");
        Wait(0.3f);
        Assert.Equal("again", TextAt("CommonHintDlg/Box/Text"));
    }

    /// <summary>
    /// A local iterator bumps steps once per yielded frame, so steps counts the frames run.
    /// Finished reports true for the task stopped by hand and false for the one that ran all ten
    /// steps, as ends shows.
    /// </summary>
    [Fact]
    public void TasksRunPauseStopAndReportHowTheyEnded()
    {
        int steps = 0;
        IEnumerator Count10() { for (int i = 0; i < 10; i++) { steps++; yield return null; } }
        var ends = new List<bool>();

        Task t = new Task(Count10());
        t.Finished += m => ends.Add(m);
        StandIn.Frame();
        Assert.True(t.Running);
        // Pausing holds steps still over 0.2 s of frames; Unpause resumes with exactly one step on
        // the next frame.
        t.Pause();
        int held = steps;
        Wait(0.2f);
        Assert.True(t.Paused);
        Assert.Equal(held, steps);
        t.Unpause();
        StandIn.Frame();
        Assert.Equal(held + 1, steps);
        // After Stop, a further frame adds no step and Finished has fired once.
        t.Stop();
        StandIn.Frame();
        Assert.False(t.Running);
        Assert.Equal(held + 1, steps);
        Assert.Equal(new[] { true }, ends.ToArray());

        steps = 0;
        // Passing false creates the task without starting it, so nothing runs until Start.
        Task idle = new Task(Count10(), false);
        idle.Finished += m => ends.Add(m);
        Wait(0.2f);
        Assert.Equal(0, steps);
        idle.Start();
        Wait(0.5f);
        Assert.Equal(10, steps);
        Assert.False(idle.Running);
        Assert.Equal(new[] { true, false }, ends.ToArray());
    }

    /// <summary>
    /// Three seconds of 44.1 kHz silence carry six 400-sample 1 kHz bursts at amplitude 20000. The
    /// bursts start at 0.25 s and repeat every 0.5 s after that (0.25, 0.75, … 2.75 s).
    /// </summary>
    [Fact]
    public void SpectrumOfAPlayingClipMarksEachBeat()
    {
        const int rate = 44100;
        short[] s = new short[rate * 3];
        for (int b = 0; b < 6; b++)
            for (int i = 0; i < 400; i++)
                s[rate / 4 + b * rate / 2 + i] = (short)(20000 * Math.Sin(2 * Math.PI * 1000 * i / rate));
        string dir = Bundle();
        WriteWav(Path.Combine(dir, "beats.wav"), s, rate);
        GameObject go = new GameObject("Spectrum");
        AudioSource src = go.AddComponent<AudioSource>();
        src.clip = AssetBundle.LoadFromFile(dir).LoadAsset<AudioClip>("beats");
        go.AddComponent<SpectrumManager>().audioS = src;
        src.Play();
        // A peak is marked a window (about 55 frames) after its beat: the first four beats by 3 s.
        int[] frames = Logged(() => Wait(3f)).Split('\n').Where(l => l.EndsWith("111111")).Select(l => int.Parse(l.Split(' ')[0])).ToArray();
        Assert.Equal(4, frames.Length);
        Assert.All(frames.Skip(1).Zip(frames, (a, b) => a - b), d => Assert.Equal(30, d));
    }

    /// <summary>
    /// The component runs one frame, then is disabled so its frame updates stop and only the
    /// hand-made spectra below feed it.
    /// </summary>
    [Fact]
    public void SpectrumPeaksStandTenTimesAboveTheLocalAverage()
    {
        GameObject go = new GameObject("Spectrum");
        SpectrumManager sm = go.AddComponent<SpectrumManager>();
        sm.audioS = go.AddComponent<AudioSource>();
        StandIn.Frame();
        sm.enabled = false;
        // Sparse beats at 20, 40 and 60, a bump too small at 30, then beats every 4 samples from 90
        // on, whose average lifts the threshold over each of them.
        Func<int, float> level = k => k == 20 || k == 40 || k == 60 ? 1f : k == 30 ? 0.02f : k >= 90 && k <= 150 && k % 4 == 2 ? 1f : 0f;
        string[] log = Logged(() =>
        {
            for (int k = 0; k < 220; k++)
            {
                // Each call gets a spectrum of numSamples zeros with only bin 0 set to level(k),
                // stamped at k/60 seconds, as one call per frame at 60 frames a second would be.
                float[] spec = new float[sm.numSamples];
                spec[0] = level(k);
                sm.AnalyzeSpectrum(spec, k / 60f);
            }
        }).Split('\n');
        // Only the three sparse beats are marked; neither the 0.02 bump nor any tile of the dense
        // run from 90 to 150 passes the threshold.
        Assert.Equal(3, log.Count(l => l.EndsWith("111111")));
    }

    /// <summary>
    /// The text has one header, rows separated by \r, and an extra column that no Row field takes.
    /// Row 1 shows list cells dropping items that do not parse (1;x;3 gives 1 and 3) and a Vector3
    /// taking the first three of four numbers. Row 2 shows bad or empty cells left at 0, an empty
    /// list, (5,0,0), Kind.None and false.
    /// </summary>
    [Fact]
    public void CsvMapperReadsEachFieldTypeAndForgivesBadCells()
    {
        CSVObjMapper m = new CSVObjMapper();
        Dictionary<int, Row> rows = m.GetIntDictFromCSVString<Row>("id,name,speed,ids,fs,pos,kind,on,extra\r1,a,1.5,1;x;3,0.5;y,1;2;3;4,Hard,true,z\r2,b,zz,,,5,,maybe,z");
        Row a = rows[1], b = rows[2];
        Assert.Equal("a", a.name);
        Assert.Equal(1.5f, a.speed);
        Assert.Equal(new[] { 1, 3 }, a.ids);
        Assert.Equal(new[] { 0.5f }, a.fs);
        Assert.Equal(new Vector3(1, 2, 3), a.pos);
        Assert.Equal(Kind.Hard, a.kind);
        Assert.True(a.on);
        Assert.Equal(0f, b.speed);
        Assert.Empty(b.ids);
        Assert.Equal(new Vector3(5, 0, 0), b.pos);
        Assert.Equal(Kind.None, b.kind);
        Assert.False(b.on);
        // An enum name that does not exist is the one bad cell that throws, an ArgumentException,
        // instead of being forgiven.
        Assert.Throws<ArgumentException>(() => m.GetIntDictFromCSVString<Row>("id,kind\r1,Crazy"));

        // The file calls read the text asset under Resources, keyed by the first cell.
        Dictionary<int, RewardConfig> file = m.GetIntDictFromCSV<RewardConfig>("Csv/reward_unity");
        Assert.Equal(new[] { 0, 1, 2 }, file.Keys.ToArray());
        Assert.Equal(50, file[0].reward_val);
        Assert.Equal("star", m.GetStrDictFromCSV<RewardConfig>("Csv/reward_unity")["1"].name);
        Assert.Equal(3, m.GetFloatDictFromCSV<RewardConfig>("Csv/reward_unity").Count);
        // A missing resource gives an empty dictionary from each of the three calls, not null and
        // not an exception.
        Assert.Empty(m.GetIntDictFromCSV<RewardConfig>("Csv/none"));
        Assert.Empty(m.GetStrDictFromCSV<RewardConfig>("Csv/none"));
        Assert.Empty(m.GetFloatDictFromCSV<RewardConfig>("Csv/none"));
        // Lines end in "\r", "\n" or "\r\n"; a short line and a closing break read too.
        Assert.Equal(new[] { "1", "2" }, new CSVReader().ReadCSVByString("id,name\n1,a\r\n2\n").m_Column.Keys.ToArray());
        // CSVReaderExt keys its columns by the second cell, so the same kind of text gives 5 and 6
        // rather than x and y.
        Assert.Equal(new[] { "5", "6" }, new CSVReaderExt().ReadCSVByString("note,id,name\nx,5,five\r\ny,6\n").m_Column.Keys.ToArray());

        // A saved record reads back, its null text and lists as empty cells.
        string path = Path.Combine(Directory.CreateDirectory(SaveDir).FullName, "rows.csv");
        // The record leaves name and both lists null, which exercises the empty-cell case.
        m.SaveToCSV(new Dictionary<int, Row> { [1] = new Row { id = 1, pos = new Vector3(1, 2, 3), on = true } }, path);
        Row back = m.GetIntDictFromCSVString<Row>(File.ReadAllText(path))[1];
        Assert.Equal(new Vector3(1, 2, 3), back.pos);
        Assert.True(back.on);

        // The extended reader keys by the second cell, skips blank lines and non-numeric keys, and
        // leaves "_" rows out of lists.
        CSVObjMapperExt ext = new CSVObjMapperExt();
        string text = "note,id,name\r_t,_int,_string\r\rx,5,five\ry,6,six\rz,six,bad";
        Assert.Equal(new[] { 5, 6 }, ext.GetIntDictFromCSVString<Row>(text).Keys.ToArray());
        // "six" is not numeric, so it is left out of the dictionary but still appears in the list,
        // which drops only the "_t" type row and the blank line.
        Assert.Equal(new[] { "five", "six", "bad" }, ext.GetListFromCSVstring<Row>(text).Select(r => r.name).ToArray());
        // Resaving goes past the "note" column, which no field takes, for a kept row and a new one.
        ext.ReSaveToCSV(new Dictionary<int, Row> { [5] = new Row(), [7] = new Row() }, "rows.csv");
    }

    /// <summary>
    /// The config bundle's RewardConfigDB is refreshed, then exported with the resource's text plus
    /// one appended row. Export replaces the array at once but leaves the dictionary object
    /// untouched (Assert.Same) until Refresh rebuilds it. The appended row lands under id 1 with
    /// name "gold again" and value 70 while the array stays at three entries, so it takes the place
    /// of the earlier row with that id.
    /// </summary>
    [Fact]
    public void ExportThenRefreshFillsTheTableById()
    {
        RewardConfigDB db = AssetBundle.LoadFromFile(Application.streamingAssetsPath + "/config").LoadAsset<RewardConfigDB>("reward_unity");
        db.Refresh();
        var before = db.dic;
        db.Export("reward_csv", Resources.Load<TextAsset>("Csv/reward_unity").text + "\r3,1,gold again,0,1,70");
        Assert.Equal("reward_csv", db.GetCsvName());
        Assert.Equal(3, db.array.Length);
        Assert.Same(before, db.dic);
        db.Refresh();
        Assert.Equal(new[] { 1, 2, 3 }, db.dic.Keys.OrderBy(k => k).ToArray());
        Assert.Equal("gold again", db.dic[1].name);
        Assert.Equal(70, db.dic[1].reward_val);
        Assert.Equal("song", db.dic[3].name);
    }

    [Fact]
    public void AssetPathsChainFromTheSaveFolderAndGameInfoPrefersTheOuterFile()
    {
        AssetPathManager apm = SimpleSingleton<AssetPathManager>.Instance;
        string deposit = Application.persistentDataPath + "/";
        string update = deposit + apm.assetPackage + "/";
        Assert.Equal(deposit, apm.getNeedDirectory(LoadDirectoryStyle.PathNormal));
        Assert.Equal(deposit + "AssetImportRecord/", apm.getNeedDirectory(LoadDirectoryStyle.PathRecord));
        Assert.Equal(update, apm.getNeedDirectory(LoadDirectoryStyle.PathUpdate));
        Assert.Equal(update + "Version.txt", apm.versionPathOuter);
        Assert.Equal(deposit + "Patchlist.txt", apm.patchPathOuter);
        Assert.Equal(update + apm.assetPackage, apm.assetbundleManifestPath);
        Assert.Equal("file:///" + update + "a.bin", apm.getLoadPathDirectly("a.bin", true));
        Assert.Equal(update + "a.bin", apm.getLoadPathDirectly("a.bin"));
        // A null name gives an empty string rather than a path.
        Assert.Equal("", apm.getLoadPathDirectly(null));
        Assert.Equal("Assets/Scene/Menu.astscene", apm.getSceneLoadPath("Menu", true));
        // The default load style gives an empty URL; only the out-of-resource style builds a file
        // URL.
        Assert.Equal("", apm.getAssetLoadURL("a", ".x"));
        Assert.Equal("file:///" + update + "a.x", apm.getAssetLoadURL("a", ".x", AssetLoadPathStyle.AssetLoadOutResource));

        // Before Init, the version and the patch list come from the game's own files, and the
        // asset kind has no file and gives null.
        Assert.Equal(new[] { "1.0.0", "1" }, apm.getGameInfo(SpecialFile.FileVersion));
        Assert.Equal(new[] { "config", "songmodelbundle", "spriteatlas" }, apm.getGameInfo(SpecialFile.FilePatchList));
        Assert.Null(apm.getGameInfo(SpecialFile.FileAsset));
        // Init creates the update folder; a Version.txt written there is then read in place of the
        // built-in one.
        apm.Init();
        Assert.True(Directory.Exists(update));
        File.WriteAllText(apm.versionPathOuter, "1.0.1\n2");
        Assert.Equal(new[] { "1.0.1", "2" }, apm.getGameInfo(SpecialFile.FileVersion));
    }

    [Fact]
    public void CollectionsLookUpByNameAndFallBackToTheFirst()
    {
        // The collections load from a folder of JSON assets and WAV files written by the test,
        // plus the piano bundle in streaming assets.
        string dir = Bundle(("images.asset", "{\"type\":\"ImageCollect\",\"sprites\":[\"a\",\"b\"]}"),
            ("flags.asset", "{\"type\":\"LanguageScript\",\"lauguages\":[\"English\",\"Chinese\"],\"sprites\":[\"flag_en\",\"flag_cn\"]}"),
            ("clip.asset", "{\"type\":\"Mp3Script\",\"Name\":\"clip\"}"));
        WriteWav(Path.Combine(dir, "pcm.wav"), new short[] { 16384, -16384, 32767, 0 }, 8000);
        WriteWav(Path.Combine(dir, "stereo.wav"), new short[] { 16384, -16384, 32767, 0 }, 8000, 2);
        AssetBundle ab = AssetBundle.LoadFromFile(dir);

        ImageCollect ic = ab.LoadAsset<ImageCollect>("images");
        ic.RealTimeInit();
        Assert.Equal("b", ic["b"].name);
        // An unknown name falls back to the first sprite.
        Assert.Equal("a", ic["none"].name);
        LanguageScript ls = ab.LoadAsset<LanguageScript>("flags");
        // Before RealTimeInit, the language lookup gives the first sprite for any name; after it,
        // Chinese maps to flag_cn.
        Assert.Equal("flag_en", ls["Chinese"].name);
        ls.RealTimeInit();
        Assert.Equal("flag_cn", ls["Chinese"].name);
        NoteScript ns = AssetBundle.LoadFromFile(Application.streamingAssetsPath + "/piano").LoadAsset<NoteScript>("piano");
        ns.RealTimeInit();
        Assert.Equal("e1", ns["e1"].name);
        // An unknown note gives the first clip.
        Assert.Equal(ns.clips[0], ns["none"]);

        Mp3Script mp = ab.LoadAsset<Mp3Script>("clip");
        // From four mono samples at 8000 Hz, the script records 4 samples, 1 channel and 8000 Hz.
        // It stores 16-bit little-endian bytes that read back as 16383, -16383, 32766 and 0.
        mp.Refresh(ab.LoadAsset<AudioClip>("pcm"));
        Assert.Equal(new[] { 4, 1, 8000 }, new[] { mp.sampleCnt, mp.channel, mp.frequency });
        Assert.Equal(new short[] { 16383, -16383, 32766, 0 }, Enumerable.Range(0, 4).Select(i => BitConverter.ToInt16(mp.bytesData, i * 2)).ToArray());
        // A stereo clip keeps both channels' interleaved samples.
        byte[] mono = mp.bytesData;
        // The same four samples written as stereo count as 2 samples of 2 channels, with bytes
        // identical to the mono run.
        mp.Refresh(ab.LoadAsset<AudioClip>("stereo"));
        Assert.Equal(new[] { 2, 2 }, new[] { mp.sampleCnt, mp.channel });
        Assert.Equal(mono, mp.bytesData);
    }

    [Fact]
    public void BackKeyRunsTheArmedCallbackOnce()
    {
        // SetLocalView arms a callback that the first Escape runs and disarms, so a second Escape
        // does nothing; Reset disarms a callback before any key is pressed.
        NavigationManager nav = MonoSingleton<NavigationManager>.Instance;
        int n = 0;
        nav.SetLocalView(NavigationManager.LocalView.Play, () => n++);
        StandIn.Key(KeyCode.Escape);
        StandIn.Key(KeyCode.Escape);
        Assert.Equal(1, n);
        nav.SetLocalView(NavigationManager.LocalView.Play, () => n++);
        nav.Reset();
        StandIn.Key(KeyCode.Escape);
        Assert.Equal(1, n);

        // A second manager that wakes takes over; the older one going away leaves it in place.
        NavigationManager second = new GameObject("Nav2").AddComponent<NavigationManager>();
        // Destroy takes effect at the end of a frame, so frames pass before the checks; second !=
        // null uses the engine's destroyed-object test.
        UnityEngine.Object.Destroy(nav.gameObject);
        StandIn.Frame();
        StandIn.Frame();
        Assert.True(second != null);
        Assert.Same(second, MonoSingleton<NavigationManager>.Instance);
    }
}
