/*
 * Renders one song row in a recycled song list and handles its buttons. SetData fills the row from
 * a SongConfig and the player's saved song data: lock state, unlock price or ad button, stars, a
 * pulsing highlight for new songs, and preview state. Play, pay and ad touches store the song in
 * GlobalManager and load the fight scene. A paid unlock is charged only in the after-loading
 * callback, flagged by _sync. Drag events from all six touch areas go to the parent ScrollRect so
 * rows still scroll the list, and DataManager's per-song event re-runs SetData until
 * ExteralDestory marks the row finished.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.U2D;
using DG.Tweening;

public class SongItem : UIChildBase
{
    bool inguide;
    /// <summary>
    /// Song id this row showed before the current SetData, so a reused row can tell whether a
    /// playing preview belonged to its old song or its new one; -1 before the first SetData.
    /// </summary>
    int last_id = -1;
    GameObject finger;
    public Transform fingerp;
    SpriteAtlas sa;
    SpriteAtlas sa1;

    public CanvasGroup Lockcg;
    public CanvasGroup UnLockcg;
    /// <summary>
    /// Key of the list tab this row is shown on, given by SetExteralData; 100 is the collection
    /// tab, which never shows the new-song highlight.
    /// </summary>
    int dataKey = -1;
    /// <summary>
    /// Set when SetData starts the new-song highlight, cleared on every SetData.
    /// </summary>
    bool _needClickedID;
    public CanvasGroup Outcg;
    public CanvasGroup Redcg;

    public StarControl starCtl;
    public SongConfig sc;
    public Localization.LocalizationText nameTex;
    public Text NeedText;
    public Text IdxText;
    public Image NeedImg;
    public Image icon;

    public TouchControl2 adTouch;
    public TouchControl2 payTouch;
    public TouchControl2 playTouch;
    public TouchControl2 listenTouch;
    public TouchControl2 collectTouch;
    public TouchControl2 touchControl;
    public Button playButton;

    public GameObject adBtn;
    public GameObject payBtn;

    private SingleSongData ssd;
    public Transform Listerning;
    public Image ListenImg;

    /// <summary>
    /// Looping highlight tween; non-null exactly while the new-song highlight is running, which is
    /// how OverOutLine knows there is something to clear.
    /// </summary>
    public Sequence seq;

    ScrollRect _scrollRect;
    /// <summary>
    /// Found lazily on first use by searching parent objects, so the row must sit under a
    /// ScrollRect before a drag reaches it.
    /// </summary>
    public ScrollRect scrollRect
    {
        get
        {
            if (_scrollRect == null)
            {
                _scrollRect = GetComponentInParent<ScrollRect>();
            }
            return _scrollRect;
        }
    }
    void Start()
    {
        touchControl.Register(OnPointerClick, OnBeginDrag, OnDrag, OnEndDrag);
        collectTouch.Register(OnCollectAction, OnBeginDrag, OnDrag, OnEndDrag);
        listenTouch.Register(ListenAciton, OnBeginDrag, OnDrag, OnEndDrag);
        playTouch.Register(OnPlayAction, OnBeginDrag, OnDrag, OnEndDrag);
        payTouch.Register(OnPlayAction, OnBeginDrag, OnDrag, OnEndDrag);
        adTouch.Register(OnAdAction, OnBeginDrag, OnDrag, OnEndDrag);
        // The two-callback overload adds press and release handlers to playTouch on top of the
        // click handler registered above.
        playTouch.Register(OnPointerDown, OnPointerUp);
        SimpleSingleton<DataManager>.Instance.RegisterIndividualEventCallBack(RealRefresh);
        Init();
    }

    public override void SetExteralData(int _key)
    {
        dataKey = _key;
    }

    int _starcnt;
    bool _sync;
    bool listening;
    public override void SetData(object _sc)
    {
        // SetData can run before Start, so the atlas is loaded here as well; Init ignores repeated
        // calls.
        Init();
        _over = false;
        OverOutLine(false);
        sc = _sc as SongConfig;
        UnLockcg.alpha = 0;
        Lockcg.alpha = 0;
        UnLockcg.blocksRaycasts = false;
        Lockcg.blocksRaycasts = false;
        nameTex.keyString = sc.name;
        IdxText.text = "";
        bool isInCollect = SimpleSingleton<DataManager>.Instance.IsInCollect(sc.id);
        NeedText.text = "";

        adBtn.SetActive(false);
        payBtn.SetActive(false);
        // lock_type 1 shows a price and lock_type 2 an ad button. The first entry of
        // ConditionResources picks the currency, 1 for gold and 2 for stars, and the first entry
        // of UnLockValResources is the price.
        if (sc.lock_type == 1)
        {
            payBtn.SetActive(true);
            if (sc.ConditionResources[0][0] == 1)
            {
                NeedText.color = SimpleSingleton<ColorManager>.Instance.GoldColor;
                NeedImg.sprite = sa.GetSprite("gqk_ic_2");
            }
            else if (sc.ConditionResources[0][0] == 2)
            {
                NeedText.color = SimpleSingleton<ColorManager>.Instance.StarColor;
                NeedImg.sprite = sa.GetSprite("gqk_ic_3");
            }
            NeedText.text = sc.UnLockValResources[0][0].ToString();

        }
        else if (sc.lock_type == 2)
        {
            adBtn.SetActive(true);
        }
        ssd = SimpleSingleton<DataManager>.Instance.FindSingleSongData(sc.id);
        _needClickedID = false;
        _starcnt = 0;
        // Saved song data exists only for unlocked songs, so its presence chooses between the
        // unlocked and locked overlays.
        if (ssd != null)
        {
            UnLockcg.alpha = 1;
            UnLockcg.blocksRaycasts = true;
            _starcnt = ssd.starCnt;

            if (dataKey != 100 && SimpleSingleton<DataManager>.Instance.isNewSong(sc.id))
            {
                _needClickedID = true;
                Outcg.alpha = 1;
                Redcg.alpha = 1;
                if (seq != null)
                    seq.Kill();
                // The sequence waits 0.4 s, then fades the outline to 0.2 over 0.8 s; Yoyo with -1
                // loops plays that 1.2 s forward then backward without end, until OverOutLine
                // kills it.
                seq = DOTween.Sequence();
                seq.AppendInterval(0.4f);
                seq.Append(Outcg.DOFade(0.2f, 0.8f));
                seq.SetLoops(-1, LoopType.Yoyo);
            }
        }
        else
        {
            Lockcg.alpha = 1;
            Lockcg.blocksRaycasts = true;

        }
        starCtl.SetStarState(_starcnt);
        // Rows are reused for other songs while scrolling. If the preview is playing for this
        // row's new song and the row showed a different or no song before, the listening view is
        // bound to this row. If the preview belongs to the song the row showed before, the
        // listening overlay is hidden here and the listen icon returns.
        if (AutoPlaySongControl.isPlaying(dataKey, sc.id))
        {
            if (last_id == -1 || last_id != sc.id)
            {
                PreListen(false);
            }
        }
        else if (AutoPlaySongControl.isPlaying(dataKey, last_id))
        {
            ListenningView.instance.OnlySetCG(Listerning, 0);
            ListenImg.gameObject.SetActive(true);
        }

        last_id = sc.id;

        // Marks this row as the last played song's row, on the tab it was played from, so
        // SongListControl.DelayMoveTo stops scrolling and centers it.
        if (SimpleSingleton<SongListManager>.Instance.lastKey == dataKey
            && SimpleSingleton<GlobalManager>.Instance.sc != null
            && SimpleSingleton<GlobalManager>.Instance.sc.id == sc.id)
        {
            SimpleSingleton<SongListManager>.Instance.lastTarget = gameObject;
        }
    }

    public void OnCollectAction(PointerEventData eventData)
    {
        SoundController.Instance.PlaySe(SoundController.se_common_click);
        SimpleSingleton<DataManager>.Instance.SyncCollect(sc);
    }

    /// <summary>
    /// Shared by the play and pay buttons. A locked priced song is checked against the player's
    /// gold or stars, and the scene load is refused with a hint when the balance is short. When it
    /// passes, _sync defers the charge to DoSomethingAfterLoading. Unlocked songs leave _sync false
    /// and are not charged.
    /// </summary>
    public void OnPlayAction(PointerEventData eventData)
    {
        OverOutLine(true);
        _sync = false;
        SoundController.Instance.PlaySe(SoundController.se_common_click);
        if (ssd == null && sc.lock_type == 1)
        {
            if (sc.ConditionResources[0][0] == 1)
            {
                if (SimpleSingleton<DataManager>.Instance.GoldCnt < sc.UnLockValResources[0][0])
                {
                    CommonHintDlg.instance.OpenHintBox(SimpleSingleton<GlobalManager>.Instance.coin_not_enough, EHintBoxStyle.eStyle_Normal, 0.2f, 0.2f);
                    return;
                }
            }
            else if (sc.ConditionResources[0][0] == 2)
            {
                if (SimpleSingleton<DataManager>.Instance.StarCnt < sc.UnLockValResources[0][0])
                {
                    CommonHintDlg.instance.OpenHintBox(SimpleSingleton<GlobalManager>.Instance.star_not_enough, EHintBoxStyle.eStyle_Normal, 0.2f, 0.2f);
                    return;
                }
            }
            _sync = true;
        }
        // The preview is stopped before the fight scene loads.
        AutoPlaySongControl.Stop();

        SimpleSingleton<GlobalManager>.Instance.sc = sc;
        SimpleSingleton<GlobalManager>.Instance.sc_temp = sc;
        SimpleSingleton<GlobalManager>.Instance.toggle_valid = false;
        SimpleSingleton<SongListManager>.Instance.lastKey = dataKey;
        SceneControl.instance.TransiteScene(SceneControl.Fight, false, DoSomethingAfterLoading);
    }

    /// <summary>
    /// The ad must already be loaded; RealPlayAction runs through AdsManager's event, so the song
    /// starts without any charge.
    /// </summary>
    public void OnAdAction(PointerEventData eventData)
    {
        SoundController.Instance.PlaySe(SoundController.se_common_click);
        if (!MonoSingleton<AdsManager>.Instance.IsRewardBasedVideoLoaded())
        {
            CommonHintDlg.instance.OpenHintBox(SimpleSingleton<GlobalManager>.Instance.loadfail, EHintBoxStyle.eStyle_Normal, 0.2f, 0.2f);
            return;
        }
        MonoSingleton<AdsManager>.Instance.RegisterEvent(RealPlayAction, null);
        MonoSingleton<AdsManager>.Instance.ShowRewardBasedVideo();
    }

    /// <summary>
    /// Same hand-off as the end of OnPlayAction but without the balance check; it leaves _sync as
    /// it is.
    /// </summary>
    public void RealPlayAction()
    {
        SimpleSingleton<GlobalManager>.Instance.sc = sc;
        SimpleSingleton<GlobalManager>.Instance.sc_temp = sc;
        SimpleSingleton<GlobalManager>.Instance.toggle_valid = false;
        SimpleSingleton<SongListManager>.Instance.lastKey = dataKey;
        SceneControl.instance.TransiteScene(SceneControl.Fight, false, DoSomethingAfterLoading);
    }

    /// <summary>
    /// Runs after the fight scene has loaded. For a song priced 50 in currency 1, it calls
    /// SyncGoldStar(-50, 1), then saves song data for it, which unlocks it.
    /// </summary>
    public void DoSomethingAfterLoading()
    {
        if (_sync)
        {
            SimpleSingleton<DataManager>.Instance.SyncGoldStar(-sc.UnLockValResources[0][0], sc.ConditionResources[0][0]);
            SimpleSingleton<DataManager>.Instance.SyncSongData(sc, 0, 0, true);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        SingleGuideControl.instance.SetPos(eventData.pointerCurrentRaycast.worldPosition);
        SoundController.Instance.PlayPoint();
        OverOutLine(true);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        scrollRect.OnBeginDrag(eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        scrollRect.OnDrag(eventData);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        scrollRect.OnEndDrag(eventData);
    }

    /// <summary>
    /// Touches land on playTouch rather than the Button, so press and release are passed to
    /// playButton for its pressed visuals, but only when the press began on playTouch.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        if (eventData.pointerPressRaycast.gameObject == playTouch.gameObject)
        {
            playButton.OnPointerDown(eventData);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (eventData.pointerPressRaycast.gameObject == playTouch.gameObject)
        {
            playButton.OnPointerUp(eventData);
        }
    }

    public void ListenAciton(PointerEventData eventData)
    {
        OverOutLine(true);
        PreListen(true);
    }

    /// <summary>
    /// With _play true this toggles: a preview already playing for this song is stopped, otherwise
    /// one is started. With _play false it always takes the start branch, passing false on to
    /// AutoPLay. StopListening is handed over as the end callback.
    /// </summary>
    void PreListen(bool _play)
    {
        if (_play == false || (_play == true && !AutoPlaySongControl.isPlaying(dataKey, sc.id)))
        {
            AutoPlaySongControl.Prepare();
            AutoPlaySongControl.instance.AutoPLay(sc, StopListening, dataKey, _play);
            ListenningView.instance.ListenAciton(true, Listerning, ssd == null);
            ListenImg.gameObject.SetActive(false);
        }
        else
        {
            AutoPlaySongControl.Stop();
        }
    }



    /// <summary>
    /// Callback from AutoPLay that restores the listen icon and closes the listening view for this
    /// row.
    /// </summary>
    public void StopListening()
    {
        ListenImg.gameObject.SetActive(true);
        ListenningView.instance.ListenAciton(false, Listerning, ssd == null);
    }
    /// <summary>
    /// Waits until the end of the frame, then moves fingerp under the end parent root, shifts it 30
    /// units left and places it first among its siblings so it draws beneath them.
    /// </summary>
    System.Collections.IEnumerator DelayGuide()
    {
        yield return new WaitForEndOfFrame();
        fingerp.SetParent(ParentRoot.FindParent(ParentRoot.RootType.EndParentRoot));
        fingerp.localPosition += Vector3.left * 30;
        fingerp.SetAsFirstSibling();
    }

    /// <summary>
    /// Does nothing unless the highlight sequence is running; then it hides both highlight groups,
    /// and with _sy true reports the song id as clicked to DataManager.
    /// </summary>
    public void OverOutLine(bool _sy)
    {
        if (seq != null)
        {
            seq.Kill();
            seq = null;
            Redcg.alpha = 0;
            Outcg.alpha = 0;
            if (_sy)
                SimpleSingleton<DataManager>.Instance.SyncClickedID(sc.id);
        }
    }

    /// <summary>
    /// Loads the "Card" atlas once; sa must be set before SetData picks price icons from it.
    /// </summary>
    public void Init()
    {
        if (_init)
            return;
        _init = true;

        sa = MonoSingleton<CustomSpriteAtlasManager>.Instance.FindAtlas("Card");
    }

    bool _init;
    bool _notRefreshImg = false;
    bool _over;

    /// <summary>
    /// Ignores events once the row has been given up through ExteralDestory and events for other
    /// songs; otherwise redraws with the current config.
    /// </summary>
    public void RealRefresh(int _id, int _cnt)
    {
        if (_over)
            return;
        if (_id != sc.id)
            return;
        SetData(sc);
    }

    public override void ExteralDestory()
    {
        base.ExteralDestory();
        _over = true;
    }

    /// <summary>
    /// Kills the highlight tween and unregisters from DataManager so it no longer calls into a
    /// destroyed row.
    /// </summary>
    void OnDestroy()
    {
        OverOutLine(false);
        SimpleSingleton<DataManager>.Instance.UnRegisterIndividualEventCallBack(RealRefresh);
    }
}
