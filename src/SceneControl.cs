/*
 * The scene's controller. Start brings the saved game into the runtime and opens the home screen,
 * with the daily sign-in when today's is not claimed. TransiteScene switches between the home
 * screen (MainCity) and the play screen (Fight), closing the views of the one that is left.
 */
using System;
using UnityEngine;

public class SceneControl : MonoBehaviour
{
    public static SceneControl instance;
    public static string MainCity = "MainCity";
    public static string Fight = "Fight";

    public bool _fromSettlement = false;

    const string SongManagerPath = UIManager.CommonUIPath + "SongManagerView";
    static readonly string[] HomeViews = { "HomePageTopView", "HomePageBottomView", "SongCardListView", "MainSettingView" };

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        // CsvDataInitialize has loaded the tables in its Awake.
        SimpleSingleton<DeviceManager>.Instance.Init();
        SimpleSingleton<ColorManager>.Instance.Init();
        DataManager dm = SimpleSingleton<DataManager>.Instance;
        GlobalManager gm = SimpleSingleton<GlobalManager>.Instance;
        gm.isMute = dm.STD.mute;
        gm.guides = dm.GD.guides;
        SingleTPool<MusicPool>.Instance.OriginNoteStr = dm.STD.OriginNoteStr;
        SimpleSingleton<LanguageManager>.Instance.SetLanguage();
        dm.ResetSign();
        dm.Reset();
        TransiteScene(MainCity, false);
        if (!dm.IsSign)
            SimpleSingleton<UIManager>.Instance.Open<UI_Sign>(UIManager.CommonUIPath + "UI_Sign", EUILayer.Panel2, ParentRoot.FindParent(ParentRoot.RootType.PopParentRoot));
    }

    public void TransiteScene(string _scene, bool _async, Action _done = null)
    {
        SimpleSingleton<CusSceneManager>.Instance.isLoading = true;
        UIManager ui = SimpleSingleton<UIManager>.Instance;
        GlobalManager gm = SimpleSingleton<GlobalManager>.Instance;
        if (_scene == Fight)
        {
            gm.gameStep = GameStep.PLAY;
            AutoPlaySongControl.Stop();
            foreach (var view in HomeViews)
                ui.Close(UIManager.CommonUIPath + view);
            ParentRoot.FindParent(ParentRoot.RootType.ExteralStaticParentRoot).gameObject.SetActive(true);
            SongManager sm = ui.Open<SongManager>(SongManagerPath, EUILayer.Panel1, ParentRoot.FindParent(ParentRoot.RootType.SongDisplayParentRoot));
            // A finished round moves the view off screen; it comes back in place for the next one.
            sm.transform.localPosition = Vector3.zero;
            _fromSettlement = false;
            sm.SetCG(1);
            sm.StartSongAction(gm.sc_temp);
        }
        else
        {
            if (SongManager.instance != null)
            {
                ui.Hide(SongManagerPath);
                MonoSingleton<AudioManager>.Instance.StopBgm();
            }
            gm.gameStep = GameStep.UI;
            gm.toggle_valid = true;
            // A round moves the home roots off screen and leaves its lane lines; the home screen
            // comes back as the scene's own layout.
            ParentRoot.FindParent(ParentRoot.RootType.ExteralParentRoot).localPosition = Vector3.zero;
            ParentRoot.FindParent(ParentRoot.RootType.ExteralStaticParentRoot).gameObject.SetActive(false);
            ui.Open<HomePageTopView>(UIManager.CommonUIPath + "HomePageTopView", EUILayer.MainUI, ParentRoot.FindParent(ParentRoot.RootType.UIParentRoot));
            ui.Open<HomePageBottomView>(UIManager.CommonUIPath + "HomePageBottomView", EUILayer.MainUI, ParentRoot.FindParent(ParentRoot.RootType.ExteralParentRoot));
            DataManager dm = SimpleSingleton<DataManager>.Instance;
            if (dm.isPopGrade())
            {
                ui.Open<GradeView>(UIManager.CommonUIPath + "GradeView", EUILayer.Panel2, ParentRoot.FindParent(ParentRoot.RootType.PopParentRoot));
                dm.SyncGradeData(0, 1);
            }
        }
        if (_done != null)
            _done();
    }
}
