/*
 * Checks start-up: the home screen and its currency across runs, MsgCls save records, config
 * tables keyed by id, language selection and lookup, and the board layout computed from the canvas
 * size. NewRun followed by Start acts as a relaunch that keeps the save.
 */
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void HomeScreenShowsTheSaveAndTheSongList()
    {
        Start();
        Assert.Equal("0", TextAt("HomePageTopView/Bar/Gold"));
        string screen = StandIn.Show();
        foreach (string s in new[] { "\"All\"", "\"Easy\"", "\"Hard\"", "\"Favorites\"", "\"Morning Lantern\"", "\"50\"", "UI_Sign" })
            Assert.Contains(s, screen);

        // The second argument selects the currency: 1 updates the Gold field and 2 updates Stars.
        Data.SyncGoldStar(120, 1);
        Data.SyncGoldStar(5, 2);
        NewRun();
        Start();
        Assert.Equal("120", TextAt("HomePageTopView/Bar/Gold"));
        Assert.Equal("5", TextAt("HomePageTopView/Bar/Stars"));
    }
}

public class StartRuleTests : GameTest
{
    [Fact]
    public void SaveRecordsRoundTripAndAMissingOneReadsAsNothing()
    {
        // A record type that was never written reads back as null.
        Assert.Null(MsgCls.Read<SettingData>());
        SettingData std = new SettingData();
        std.languageid = 10;
        std.mute = true;
        MsgCls.Write(std);
        std.languageid = 2;
        // A second write replaces the first, so the later languageid is read back and mute is
        // kept.
        MsgCls.Write(std);
        SettingData back = MsgCls.Read<SettingData>();
        Assert.Equal(2, back.languageid);
        Assert.True(back.mute);
    }

    [Fact]
    public void TablesLoadFromTheConfigBundleKeyedById()
    {
        Start();
        CsvConfigTables t = SimpleSingleton<CsvConfigTables>.Instance;
        Assert.Equal("Morning Lantern", t.SongCsvDic[21].name);
        // 12 songs: the 11 listed songs plus the audio-synced song 26.
        Assert.Equal(12, t.SongCsvDic.Count);
        Assert.Equal("EN", t.LanguageCsvDic[12].Short);
        Assert.Contains(100, t.SongCatalogCsvDic.Keys);
        Assert.Contains(101, t.SongCatalogCsvDic.Keys);
        foreach (SongConfig sc in t.SongCsvDic.Values)
            Assert.Contains(sc.difficult, t.SongCatalogCsvDic.Keys);
        Assert.NotEmpty(t.MusicalCsvDic);
        Assert.NotEmpty(t.RewardCsvDic);
        Assert.NotEmpty(t.NormalLocalizeCsvDic);
    }

    [Fact]
    public void LanguageFollowsTheSaveElseTheSystemAndFindValueFallsBackToTheKey()
    {
        // No saved choice: a phone language the table lacks gets English, unsaved; one it has is
        // matched and saved.
        System.Environment.SetEnvironmentVariable("GAME_LANGUAGE", "French");
        Start();
        Assert.Equal(12, SimpleSingleton<LanguageManager>.Instance.languageid);
        // Id 12 is EN in the language table. The fallback is not written to the save, which stays
        // at -1.
        Assert.Equal(-1, Data.STD.languageid);
        System.Environment.SetEnvironmentVariable("GAME_LANGUAGE", "Spanish");
        NewRun();
        Start();
        LanguageManager lm = SimpleSingleton<LanguageManager>.Instance;
        Assert.Equal(10, lm.languageid);
        Assert.Equal(10, Data.STD.languageid);
        Assert.Equal("Menú", lm.FindValue("Menu", false));
        Assert.Equal("no such key", lm.FindValue("no such key", false));
        // Passing true searches the song-name table, where "Short" has an entry.
        Assert.Equal("Fichas cortas", lm.FindValue("Short", true));
        // The song-name table is not searched for a normal key.
        Assert.Equal("Short", lm.FindValue("Short", false));

        // The saved choice overrides the system language, even though GAME_LANGUAGE is still set
        // to Spanish.
        Data.SyncLanguage(2);
        NewRun();
        Start();
        lm = SimpleSingleton<LanguageManager>.Instance;
        Assert.Equal(2, lm.languageid);
        Assert.Equal("菜单", lm.FindValue("Menu", false));
    }

    [Fact]
    public void TheBoardIsLaidOutFromTheCanvasValues()
    {
        Start();
        GlobalManager gm = SimpleSingleton<GlobalManager>.Instance;
        Assert.Equal(new Vector2(1080, 1920), gm.canvasValue);
        Assert.Equal(1f, gm.scaleRateToScene.x);
        DisplayFrame df = new DisplayFrame((int)gm.canvasValue.x, (int)gm.canvasValue.y, 4, Vector3.zero, new[] { gm.scaleRateToScene.x, gm.scaleRateToScene.y });
        Assert.Equal(270, df.singleWidth);
        Assert.Equal(480, df.singleHeight);
        // Four columns across 1080 give 270 each. The column centres are -540 + 270 × (i + 0.5),
        // so the first is -405.
        Assert.Equal(new[] { -405f, -135f, 135f, 405f }, df.BornInX);
        Assert.Equal(-1440, df.MinYInFrame);
    }
}
