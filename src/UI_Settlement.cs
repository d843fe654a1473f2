/*
 * Results screen shown after a song. Refresh records the result through DataManager, finds the
 * next song by id + 1, and plays a tween sequence that counts up the score, shows the best score
 * and stars, then opens the buttons with PopBtnAction. The back, replay and next-song actions each
 * start a scene transition that closes the screen when done, and the shared _once flag lets only
 * the first of them run.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;

public class UI_Settlement : UIBase
{
    public StarControl starCtl;
    public Transform StarPos;
    public Transform GoldPos;
    public Image CoreBg;
    public CanvasGroup BestCanvasG;

    public RectTransform AdsBgL;
    public GameObject BackObj; //back

    public GameObject UnCollect;
    public GameObject Collect;
    public TouchSingleControl collectTouch;
    public TouchSingleControl adsTouch;

    public GameObject AgainFromStartObj;
    public GameObject NextBtn;
    public RectTransform BtnBg;

    public List<GameObject> RewardCardList = new List<GameObject>();

    public Localization.LocalizationText Nametex;
    public Text Coretex;
    public Text Besttex;

    private SongConfig sc;
    private SongConfig nextsc;
    private Vector2 oldBtnBgSizeDelta;

    private bool _couldGetAll = false;
    /// <summary>
    /// Set by the first leaving action and never cleared in this class, so later presses on any of
    /// these buttons are ignored.
    /// </summary>
    private bool _once = false;
    private int starCnt;
    private bool _couldRequestReward = true;
    public override void Start()
    {
        base.Start();
        EventTriggerListener.Get(NextBtn).onClick = NextAction;
        EventTriggerListener.Get(BackObj).onClick = OnBackAction;
        EventTriggerListener.Get(AgainFromStartObj).onClick = OnAgainFromStartAction;
    }

    public void OnBackAction(GameObject go)
    {
        if (_once)
            return;
        _once = true;
        CloseAds();
        SoundController.Instance.PlaySe("bonus_gold");
        SceneControl.instance.TransiteScene(SceneControl.MainCity, false, delegate ()
        {
            Close();
        });
    }

    /// <summary>
    /// Does nothing without a next song. While the ads panel shows, the rewarded video must be
    /// loaded and RealNextSong runs through AdsManager's callback; otherwise the next song starts
    /// at once.
    /// </summary>
    public void NextAction(GameObject go)
    {
        if (nextsc == null)
            return;

        if (AdsBgL.gameObject.activeInHierarchy)
        {
            if (!MonoSingleton<AdsManager>.Instance.IsRewardBasedVideoLoaded())
            {
                CommonHintDlg.instance.OpenHintBox(SimpleSingleton<GlobalManager>.Instance.loadfail);
                return;
            }
            MonoSingleton<AdsManager>.Instance.RegisterEvent(RealNextSong, null);
            MonoSingleton<AdsManager>.Instance.ShowRewardBasedVideo();
        }
        else
        {
            RealNextSong();
        }
    }

    public void RealNextSong()
    {
        PlayNewSong(nextsc.id);
    }
    /// <summary>
    /// 点击从头开始
    /// </summary>
    /// <param name="go"></param>
    public void OnAgainFromStartAction(GameObject go)
    {
        if (_once)
            return;
        _once = true;
        CloseAds();
        SoundController.Instance.PlaySe("bonus_gold");
        // Leaves GlobalManager.sc_temp as it is, unlike PlayNewSong, which sets it before the same
        // transition.
        SceneControl.instance._fromSettlement = true;
        SceneControl.instance.TransiteScene(SceneControl.Fight, false, delegate ()
        {
            Close();
        });
    }

    /// <summary>
    /// 点击“看广告，用双倍四叶草回合精力”
    /// </summary>
    /// <param name="eventData"></param>
    public void LookRewardVideo(PointerEventData eventData)
    {
    }

    public void CloseAds()
    {
    }

    /// <summary>
    /// Undoes Refresh's display changes: clears star effects, closes the UI by prefab path and
    /// hides the 3D root's parent again.
    /// </summary>
    public void Close()
    {
        starCtl.ClearEffect();
        SimpleSingleton<UIManager>.Instance.Close("Prefabs/UI/UI_Settlement");
        ParentRoot.FindParent(ParentRoot.RootType.ParentRoot3D).parent.gameObject.SetActive(false);
    }

    public void Refresh(SongConfig _sc, int _starcnt, int _core)
    {
        ParentRoot.FindParent(ParentRoot.RootType.ParentRoot3D).parent.gameObject.SetActive(true);
        SoundController.Instance.PlaySe(_starcnt == 3 ? "game_over" : "game_over_fail");

        SimpleSingleton<DataManager>.Instance.SyncGradeData(_starcnt, 0);
        _couldRequestReward = false;
        sc = _sc;

        AdsBgL.gameObject.SetActive(false);

        // The ads panel shows only when a song with the next id exists and DataManager holds no
        // SingleSongData for it.
        if (SimpleSingleton<CsvConfigTables>.Instance.SongCsvDic.TryGetValue(sc.id + 1, out nextsc))
        {
            SingleSongData nextData = SimpleSingleton<DataManager>.Instance.FindSingleSongData(nextsc.id);
            AdsBgL.gameObject.SetActive(nextData == null);
        }
        starCnt = _starcnt;

        Nametex.keyString = sc.name;

        starCtl.SetStarState(0);

        Coretex.text = "";
        CoreBg.color = new Color(1f, 1f, 1f, 0f);
        BestCanvasG.alpha = 0;
        oldBtnBgSizeDelta = BtnBg.sizeDelta;
        // The button background starts collapsed at height -800; oldBtnBgSizeDelta keeps the real
        // size so PopBtnAction can grow it back.
        BtnBg.sizeDelta = new Vector2(oldBtnBgSizeDelta.x, -800);

        Sequence mySequence = DOTween.Sequence();
        mySequence.Append(CoreBg.DOFade(1f, 0.24f));
        mySequence.Append(DOTween.To(x => Coretex.text = ((int)x).ToString(), 0f, _core, 0.5f).SetEase(Ease.InExpo));
        int _oldcore = 0;
        // The old best is read before SyncSongData stores this result, so Besttex shows the larger
        // of this score and the previous record.
        SingleSongData ssd = SimpleSingleton<DataManager>.Instance.FindSingleSongData(_sc.id);
        if (ssd != null)
        {
            _oldcore = ssd.maxCore;
        }

        SimpleSingleton<DataManager>.Instance.SyncSongData(sc, _starcnt, _core, false);

        SimpleSingleton<DataManager>.Instance.CaluLeaveLockSong();

        if (_core > _oldcore)
            Besttex.text = "Best : " + _core.ToString();
        else
            Besttex.text = "Best : " + _oldcore.ToString();

        mySequence.Append(BestCanvasG.DOFade(1f, 0.24f));

        mySequence.AppendCallback(delegate ()
        {
            starCtl.SpecialEffect(_starcnt);
        });
        // Waits half a second per star plus 0.7 s after starting the star effect, e.g. 3 stars
        // give 2.2 s before the buttons appear.
        mySequence.AppendInterval(0.5f * _starcnt);
        mySequence.AppendInterval(0.7f);
        mySequence.AppendCallback(delegate ()
        {
            PopBtnAction();
        });

    }


    public void PlayNewSong(int _id)
    {
        if (_once)
            return;
        _once = true;
        CloseAds();
        SoundController.Instance.PlaySe("bonus_gold");
        // SongCsvDic is indexed directly, so _id must be a key in it.
        SimpleSingleton<GlobalManager>.Instance.sc_temp = SimpleSingleton<CsvConfigTables>.Instance.SongCsvDic[_id];
        SceneControl.instance._fromSettlement = true;
        SceneControl.instance.TransiteScene(SceneControl.Fight, false, delegate ()
        {
            Close();
        });
    }

    public void PopBtnAction()
    {
        // Grows the button background to its saved size plus 20 in height over 0.4 s, snapping to
        // whole values.
        DOTween.Sequence().Join(BtnBg.DOSizeDelta(oldBtnBgSizeDelta + Vector2.up * 20, 0.4f, true));
        // Registers the settlement view with NavigationManager so its back handler behaves like
        // the back button.
        MonoSingleton<NavigationManager>.Instance.SetLocalView(NavigationManager.LocalView.Settlement, delegate ()
        {
            OnBackAction(gameObject);
        });
    }

}
