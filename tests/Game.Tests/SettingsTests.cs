/*
 * Tests the home screen's tabs and back key, language choice, instrument purchase and choice, the
 * sound switch and daily sign-in, each through the UI and again after a NewRun reload. Data-level
 * tests then drive the sign-in reset, setting records, text fallback and the note pool directly.
 * Shown here reads what StandIn.Show draws rather than what Find can reach.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SettingsTests : GameTest
{
    static GlobalManager Global { get { return SimpleSingleton<GlobalManager>.Instance; } }
    static MusicPool Pool { get { return SingleTPool<MusicPool>.Instance; } }

    static bool IsOn(string _path) { return Find(_path).GetComponent<Toggle>().isOn; }

    /// <summary>
    /// The slashes around the name keep it from matching a longer view name that begins the same
    /// way.
    /// </summary>
    static bool Shown(string _view) { return StandIn.Show().Contains("/" + _view + "/"); }

    [Fact]
    public void TabsSwitchTheViewsAndTheBackKeyGoesBackThenQuits()
    {
        StartHome();
        GameObject songs = Find("SongCardListView");
        Click("SongItem_0/Listen");
        Wait(1);
        Assert.Contains("sound ", StandIn.Show());
        Click("SettingTab");
        Wait(2);
        // Leaving for the settings tab stops a song preview that was playing.
        Assert.DoesNotContain("sound ", StandIn.Show());
        Assert.True(Shown("MainSettingView"));
        Assert.False(Shown("SongCardListView"));
        GameObject settings = Find("MainSettingView");

        Click("SongTab");
        Assert.True(Shown("SongCardListView"));
        Assert.False(Shown("MainSettingView"));
        // Switching tabs reuses the same view objects rather than building new ones.
        Assert.Same(songs, Find("SongCardListView"));

        Click("SettingTab");
        Assert.Same(settings, Find("MainSettingView"));
        // The first Escape returns to the songs tab. The second quits the application.
        StandIn.Key(KeyCode.Escape);
        Assert.True(IsOn("SongToggle"));
        Assert.True(Shown("SongCardListView"));
        Assert.False(Shown("MainSettingView"));

        Assert.Contains("Application.Quit", Logged(() => StandIn.Key(KeyCode.Escape)));
    }

    [Fact]
    public void ChosenLanguageRelocalizesEveryTextAtOnceAndIsKept()
    {
        StartHome();
        Click("SettingTab");
        Assert.Equal("Language", TextAt("Language/Title"));
        Assert.Equal("ChineseSimplified", Find("LanguageItem_1/Icon").GetComponent<Image>().sprite.name);
        Assert.Equal("Español", TextAt("LanguageItem_2/Name"));
        Assert.True(IsOn("LanguageItem_0/Toggle"));

        Click("LanguageItem_2/Toggle/Tap");
        Assert.False(IsOn("LanguageItem_0/Toggle"));
        Assert.True(IsOn("LanguageItem_2/Toggle"));
        Assert.Equal("Idioma", TextAt("Language/Title"));
        Assert.Equal("Elegido", TextAt("LanguageItem_2/Toggle/Selected"));
        Assert.Equal("Ajustes", TextAt("SettingTab/Label"));
        // The stored language id, 10, differs from the item's list position, 2.
        Assert.Equal(10, Data.STD.languageid);

        NewRun();
        Start();
        Assert.Equal("Canciones", TextAt("SongTab/Label"));
        Click("SettingTab");
        Assert.True(IsOn("LanguageItem_2/Toggle"));
    }

    [Fact]
    public void InstrumentsAreBoughtWhenTheBalanceAllowsAndTheChosenOneIsKept()
    {
        // Leaves gold one coin short of the harp's 50: the +1 below makes exactly 50, and the
        // purchase leaves 0.
        Data.SyncGoldStar(-1, 1);
        StartHome();
        Click("SettingTab");
        // Listed last first: violin (6 stars), harp (50 coins), piano (free, owned at once, chosen).
        Assert.Equal("Harp", TextAt("MusicalItem_1/Name"));
        Assert.True(Data.IsInMusical(1));
        Assert.True(IsOn("MusicalItem_2/Unlock/Toggle"));

        Click("MusicalItem_1/Lock/Pay");
        Assert.Equal("Not enough coins.", TextAt("CommonHintDlg/Box/Text"));
        Click("MusicalItem_0/Lock/Pay");
        Assert.Equal("Not enough stars.", TextAt("CommonHintDlg/Box/Text"));
        // Refused purchases grant neither the harp (2) nor the violin (4). Piano (1) is owned from
        // the start.
        Assert.False(Data.IsInMusical(2) || Data.IsInMusical(4));

        Data.SyncGoldStar(1, 1);
        Click("MusicalItem_1/Lock/Pay");
        Assert.Equal("0", TextAt("HomePageTopView/Bar/Gold"));
        Assert.True(Data.IsInMusical(2));
        Assert.True(IsOn("MusicalItem_1/Unlock/Toggle"));
        Assert.False(IsOn("MusicalItem_2/Unlock/Toggle"));
        // A purchase also selects the instrument at once and switches the pool's note set.
        Assert.Equal("harp", Pool.OriginNoteStr);

        Data.SyncGoldStar(6, 2);
        Click("MusicalItem_0/Lock/Pay");
        Assert.Equal("0", TextAt("HomePageTopView/Bar/Stars"));
        Assert.Equal("violin", Data.STD.OriginNoteStr);
        Click("MusicalItem_1/Unlock/Toggle/Tap");
        Assert.Equal("harp", Data.STD.OriginNoteStr);
        Click("SongTab");
        Click("SongItem_0/Listen");
        Wait(0.5f);
        Assert.Contains(Pool.New("c"), SimpleSingleton<LoadManager>.Instance.LoadAssetBundle("harp").LoadAsset<NoteScript>("harp").clips);
        Click("SettingTab");

        Wait(1);
        Click("MusicalItem_1");
        Assert.Contains("sound harp ", StandIn.Show());
        // Tapping an item previews its sound. The Listening group shows, its fill grows, and it
        // hides again within about a second.
        Assert.Equal(1, Find("MusicalItem_1/Listening").GetComponent<CanvasGroup>().alpha);
        Wait(0.05f);
        Assert.True(Find("MusicalItem_1/Listening/Fill").GetComponent<Image>().fillAmount > 0);
        Wait(1);
        Assert.Equal(0, Find("MusicalItem_1/Listening").GetComponent<CanvasGroup>().alpha);

        NewRun();
        Start();
        Assert.Equal("harp", Pool.OriginNoteStr);
        Click("SettingTab");
        Assert.True(IsOn("MusicalItem_1/Unlock/Toggle"));
        Assert.False(IsOn("MusicalItem_0/Unlock/Toggle"));
        Assert.True(Data.IsInMusical(4));
    }

    [Fact]
    public void SoundSwitchSilencesTheGameAndIsKept()
    {
        StartHome();
        Click("SettingTab");
        Click("EtcItem1_0/Toggle/Tap");
        Assert.True(Global.isMute);
        Assert.Equal("Off", TextAt("EtcItem1_0/Toggle/Normal"));
        Wait(1);
        Click("MusicalItem_2");
        Assert.DoesNotContain("sound ", StandIn.Show());

        NewRun();
        Start();
        Assert.True(Global.isMute);
        Click("SettingTab");
        // A muted game shows the sound toggle off after a reload, and switching it back clears the
        // saved mute.
        Assert.False(IsOn("EtcItem1_0/Toggle"));
        Click("EtcItem1_0/Toggle/Tap");
        Assert.False(Global.isMute);
        Assert.False(Data.STD.mute);
        Click("MusicalItem_2");
        Assert.Contains("sound piano ", StandIn.Show());
    }

    [Fact]
    public void DailySignInCreditsTodayOnceAndTheNextDayContinues()
    {
        Start();
        Assert.True(Find("UI_Sign/Panel/Days/Day1/Today") != null);
        Assert.Equal("50", TextAt("Day1/Reward"));
        Assert.Equal("800", TextAt("Day7/Reward"));
        Assert.Null(Find("Day1/Claimed"));

        Click("UI_Sign/Panel/Claim");
        // A second Claim tap must not credit twice: gold shows 50.
        Click("UI_Sign/Panel/Claim");
        Wait(1);
        Assert.Equal("50", TextAt("HomePageTopView/Bar/Gold"));
        Assert.Null(Find("UI_Sign"));

        NewRun();
        Start();
        Assert.Null(Find("UI_Sign"));
        // The claim was made yesterday.
        Data.SND.date = DateTime.Now.DayOfYear - 1;
        MsgCls.Write(Data.SND);

        NewRun();
        Start();
        Assert.True(Find("Day1/Claimed") != null);
        Assert.True(Find("Day2/Today") != null);
        Assert.Null(Find("Day2/Claimed"));
        Click("UI_Sign/Panel/Claim");
        Wait(1);
        Assert.Equal("150", TextAt("HomePageTopView/Bar/Gold"));
        Assert.Equal(2, Data.SND.day);
    }

    [Fact]
    public void ResetSignWrapsAfterSevenAndRestartsAfterAGap()
    {
        int today = DateTime.Now.DayOfYear;
        Data.ResetSign();
        // A fresh record starts at day 1, unsigned. Signing and resetting the same day keeps day 1
        // and the sign.
        Assert.Equal(1, Data.SND.day);
        Assert.False(Data.IsSign);
        Data.SyncSign();
        Data.ResetSign();
        Assert.True(Data.IsSign);
        Assert.Equal(1, Data.SND.day);

        Data.SND.date = today - 1;
        Data.SND.day = 7;
        // After day 7, yesterday's sign wraps back to day 1, unsigned.
        Data.ResetSign();
        Assert.Equal(1, Data.SND.day);
        Assert.False(Data.IsSign);

        Data.SND.date = today - 2;
        Data.SND.day = 5;
        // A gap of two days restarts the run at day 1 whatever day it had reached.
        Data.ResetSign();
        Assert.Equal(1, Data.SND.day);
        Data.SyncSign();

        NewRun();
        Assert.Equal(today, Data.SND.date);
        Assert.True(Data.IsSign);
    }

    [Fact]
    public void SettingRecordsKeepTheirValuesAndRedrawOnlyOnANewLanguage()
    {
        int redraws = 0;
        SimpleSingleton<LanguageManager>.Instance.RegisterLocalize(() => redraws++, true);
        Data.SyncLanguage(2);
        Data.SyncLanguage(2);
        // Setting the same language twice redraws the texts once.
        Assert.Equal(1, redraws);
        Data.SyncMusical(2);
        Data.SyncMusical(2);
        Data.SyncOriginNote("violin");
        Data.SyncSoundSet(true);
        // A sign made on an earlier day is made again for today.
        Data.SyncSignSet(true);
        Data.STD.date = "2000/1/1";
        Data.SyncSignSet(true);
        // A sign dated on an earlier day is renewed for today, so isHaveSign holds.
        Assert.True(Data.isHaveSign);

        NewRun();
        Assert.Equal(2, Data.STD.languageid);
        // Choosing the same instrument twice stores it once.
        Assert.Equal(new[] { 2 }, Data.MD.musicals);
        Assert.Equal("violin", Data.STD.OriginNoteStr);
        Assert.True(Data.STD.mute);
        Data.SyncSoundSet(false);
        NewRun();
        Assert.False(Data.STD.mute);
    }

    [Fact]
    public void MissingTextsFallBackToEnglish()
    {
        NormalLocalizeConfig c = new NormalLocalizeConfig { EN = "Play", ES = "Jugar" };
        Assert.Equal("Jugar", c["ES"]);
        Assert.Equal("Play", c["VN"]);
        Assert.Equal("Play", c["PT"]);
        // A language with no text, or an unknown key, falls back to the English text.
        Assert.Equal("Play", c["XX"]);
    }

    [Fact]
    public void MusicPoolLoadsTheChosenSetAndFallsBackToPiano()
    {
        Start();
        LoadManager lm = SimpleSingleton<LoadManager>.Instance;
        SimpleSingleton<SongRuntimeManager>.Instance.Method_Mp3 = false;
        Pool.SetDefaultOrigin("piano", true);
        Pool.SetDefaultOrigin("harp", true);
        Assert.Contains(Pool.New("c"), lm.LoadAssetBundle("harp").LoadAsset<NoteScript>("harp").clips);
        // Switching from piano to harp keeps only the harp bundle loaded.
        Assert.False(lm.AssetBundleDic.ContainsKey("piano"));

        Pool.SetDefaultOrigin("guitar", true);
        AudioClip clip = Pool.New("c");
        Assert.True(clip != null);
        // An unknown set name, "guitar", falls back to the piano bundle's clips.
        Assert.Contains(clip, lm.LoadAssetBundle("piano").LoadAsset<NoteScript>("piano").clips);
    }
}
