/*
 * Runs one song of a falling-tile rhythm game: StartSongAction loads the song model and resets
 * state, then StartChapter, StartPeriods and DisplayNextNote walk chapter, period and note
 * indices, spawning one pooled NotePlay per note at end of frame. Short notes can be linked into
 * side-by-side pairs, and lanes are picked by RandomBornPos. In MP3 mode (musicformat 2) each
 * note's fall speed is recomputed from the background-music time; otherwise Update slowly raises
 * Speed from the second loop on. When the data runs out, DelayEndless replays the song with
 * circleCnt raised. GameOver enters OVER, and DelayDisplayGameOver then picks tutorial, revive
 * view or settlement.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
public class SongManager: UIBase
{
    public const string NoteImagePath = "NoteImage";
    public const string NoteLongImagePath = "NoteLongImage";
    public const string CenterCardImagePath = "CenterCard";
    public const string ChorusImagePath = "Chorus";
    public const string NoteBackImagePath = "BackImage";
    public const string GuidePath = "Guide";
    public const string PopTexPath = "PopTex";
    public const string PopTexImgPath = "PopTexImg";
    public const string PopTextSpecial = "PopTextSpecial";
    public const string PopTextSpecialImMp3 = "PopTextSpecialImMp3";
    public const string AttachNoteTex = "AttachNoteTex";
    public const string AttachUINull = "AttachUINull";
    public const string PopEffPath = "wenzi_1";
    public const string LongEffPath = "changkuai_2";
    public const string StarEffectPath1 = "xingxing_1";
    public const string StarEffectPath2 = "xingxing_2";
    public const bool TimeCountWithFrame = false;
    /// <summary>
    /// Set to 0 for tutorial songs and for the song right after them, and to -1 otherwise. Each
    /// endless loop resets it to 0.
    /// </summary>
    public static int IndexInAllNotes;
    /// <summary>
    /// Assigned in Awake, so the most recently awakened SongManager is the one other code reaches.
    /// </summary>
    public static SongManager instance;
    /// <summary>
    /// Static, so it is built once by the first Init and shared by every later instance.
    /// </summary>
    public static DisplayFrame displayFrame;
    public bool isText = false;
    public bool isSongAutoDisplay = false;//是否自动引导
    public SongPhase SPE = SongPhase.INVALID;
    public SongOverType soType = SongOverType.Null;
    public SongModel sm;
    public SongConfig sc;
    SongConfig sc_record;
    public int mp3StartNoteIdx = -1;//起mp3-引导曲起始位置
    public int startNoteIdx = -1;//起平铺-引导曲起始位置
    /// <summary>
    /// upCnt is the number of frames DelayDisplayGameOver waits on an OverStep ending. GameOver
    /// zeroes both fields.
    /// </summary>
    public float upLen;
    public int upCnt = 0;
    /// <summary>
    /// baseDur is half the chapter's baseBeats, and inv_baseDur is its reciprocal. A note's length
    /// times inv_baseDur gives its height in tiles: with baseBeats 32, baseDur is 16, so a note of
    /// length 32 is 2 tiles tall.
    /// </summary>
    public float inv_baseDur;
    public int baseDur = 16;
    /// <summary>
    /// Speed is the per-frame fall distance in canvas units. RefreshSpeed sets BSpeed to it and
    /// DSpeed to twice it. In MP3 mode, DSpeed is the upper clamp.
    /// </summary>
    public float Speed;
    public float BSpeed;
    public float DSpeed;
    public float speedRate;
    /// <summary>
    /// DelayDisplayGameOver will not go on past a non-End game over until this becomes true.
    /// GameOver resets it to false.
    /// </summary>
    public bool shakeOver = false;
    public RectTransform MusicLine;
    public CanvasGroup MusicCG;
    public CustomTimer cTimer;
    public int spriteWidth { get { return displayFrame.singleWidth; } }
    public int spriteHeight { get { return displayFrame.singleHeight; } }
    public ReLiveVew rlv;
    public SongBottomView sbv;

    public bool isInGuide = false;
    public bool guideAfter = false;
    bool isInit = false;
    /// <summary>
    /// Index into Guides of the tutorial song to play next. It only grows when a tutorial song ends
    /// with SongOverType.End.
    /// </summary>
    int guideidx = 0;

    /// <summary>
    /// In MP3 mode, ReAgain runs this at most once and then clears it. StartSongAction also clears
    /// it.
    /// </summary>
    public System.Action MemoryActionInMP3;
    /// <summary>
    /// Y of the music line in MP3 mode. It is fixed by the first note of the first loop, and later
    /// loops and assist notes spawn relative to it.
    /// </summary>
    public float startY;
    public int theFrameOfGameOver;
    GameObject ListenSongObj;

    /// <summary>
    /// Working copy of the current period's notes. It may start with an extra start tile, and
    /// VerseNullAction may expand entries in it. The three indices start at -1 because each Start
    /// method increments before reading.
    /// </summary>
    List<SongModel.NoteModel> NoteModelList = new List<SongModel.NoteModel>();
    int chapterIdx = -1;
    int periodsIdx = -1;
    int noteIdx = -1;

    /// <summary>
    /// Holds passCnt + 1 lane divider lines, filled once by Init.
    /// </summary>
    List<GameObject> lineList = new List<GameObject>();

    public Vector3 TheUIStartPos;
    public Transform noteParent;
    public Transform centerParent;
    void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    public override void Start()
    {
        base.Start();
        cTimer = new CustomTimer(false);
    }

    // Update is called once per frame
    void Update()
    {
        if (SPE == SongPhase.PLAYING && !SimpleSingleton<SongRuntimeManager>.Instance.Method_Mp3)
        {
            if (circleCnt >= 2 && cTimer.isToTime)
            {
                float uspeed = 0.0003f;
                float nframe = Speed * SimpleSingleton<GlobalManager>.Instance.ConstFrameCnt / displayFrame.singleHeight;
                if (nframe < 5)
                    uspeed = 0.0003f;
                else if (nframe >= 5 && nframe < 6.0f)
                    uspeed = 0.00025f;
                else if (nframe >= 6.0f && nframe < 6.7f)
                    uspeed = 0.0002f;
                else if (nframe >= 6.7f && nframe < 7.2f)
                    uspeed = 0.00015f;
                else if (nframe >= 7.2f)
                    uspeed = 0.0001f;

                Speed += uspeed * displayFrame.singleHeight;
                // Re-arms the timer so the next increase waits for it again.
                cTimer.SetTime(1.0f);
            }
        }
    }

    void OnDestroy()
    {
        sm = null;
    }

    /// <summary>
    /// The most recently spawned note. It is passed as the predecessor of the next one so pairs and
    /// spawn height can be derived. It is nulled for a new song and before a loop, so the next note
    /// starts without a predecessor.
    /// </summary>
    NotePlay curNotePlay = null;
    GameObject BackGround;

    BackNote _backNote;
    /// <summary>
    /// Fetched lazily from BackGround. It stays null until InitDynamicDetailAboutSong has created
    /// BackGround.
    /// </summary>
    public BackNote backNote
    {
        get
        {
            if (_backNote == null && BackGround != null)
            {
                _backNote = BackGround.GetComponent<BackNote>();
            }
            return _backNote;
        }
    }

    RectTransform _rtran;
    public RectTransform rtran
    {
        get
        {
            if (_rtran == null)
            {
                _rtran = GetComponent<RectTransform>();
            }
            return _rtran;
        }
    }
    public NotePlay AssistNP;

    SongModel.NoteModel _tempNM;
    /// <summary>
    /// Built on first access from the baseDur of that moment, with name "#a". It is then reused
    /// as-is, so later changes to baseDur do not resize it.
    /// </summary>
    public SongModel.NoteModel TempNM
    {
        get
        {
            if (_tempNM == null)
            {
                _tempNM = new SongModel.NoteModel();
                _tempNM.VerseDurStr = SongModel.GetDurationStr(baseDur);
                _tempNM.VerseNameStr = "#a";
            }
            return _tempNM;
        }
    }
    /// <summary>
    /// Returns false if the song JSON fails to load. By then, only the music mode, pool origin,
    /// music line and sc have been changed. The order of the rest matters: Init must create
    /// displayFrame before InitDynamicDetailAboutSong uses it; totalcnt must be set before
    /// SetStarState divides by it; and SPE must be set before StartChapter, because StartPeriods
    /// adds a start tile only in STARTING.
    /// </summary>
    public bool StartSongAction(SongConfig _sc)
    {
        SimpleSingleton<SongRuntimeManager>.Instance.Method_Mp3 = _sc.musicformat == 2;
        if (SimpleSingleton<SongRuntimeManager>.Instance.Method_Mp3)
            SingleTPool<MusicPool>.Instance.SetDefaultOrigin(_sc.name, false);
        else
            SingleTPool<MusicPool>.Instance.SetDefaultOrigin(SimpleSingleton<DataManager>.Instance.STD.OriginNoteStr, false);
        
        MusicLine.gameObject.SetActive(false);//音乐标示线
        MusicCG = MusicLine.GetComponent<CanvasGroup>();//音乐标示线
        sc = _sc;
        sm = SimpleSingleton<LoadManager>.Instance.LoadJsonFile(_sc.name);
        if (sm == null)
        { return false; }
        isSongAutoDisplay = SimpleSingleton<GlobalManager>.Instance.isAutoPlay;
        MonoSingleton<AudioManager>.Instance.Initialize();
        SingleTPool<MusicPool>.Instance.PreLoad();
        MonoSingleton<AudioManager>.Instance.pitch = 1.0f;
        if (SimpleSingleton<SongRuntimeManager>.Instance.Method_Mp3)
        {
            // Started by name so ReAgain and ImmediateGameOver can cancel it with
            // StopCoroutine("DelayTestBgm").
            StartCoroutine("DelayTestBgm");
        }
        SingleTPool<GameObjPool>.Instance.PreLoad();
        curNotePlay = null;
        MemoryActionInMP3 = null;
        circleCnt = 1;
        startNoteIdx = -1;
        mp3StartNoteIdx = -1;
        MemoryActionInMP3 = null;
        if (isInGuide || guideAfter)
        {
            IndexInAllNotes = 0;
        }
        else
        {
            IndexInAllNotes = -1;
        }
        // The external parent is pushed far below the screen so anything placed under it is out of
        // view.
        exteralParent = ParentRoot.FindParent(ParentRoot.RootType.ExteralParentRoot);
        exteralParent.position = Vector3.down * 10000.0f;
        SingleTPool<GameObjPool>.Instance.ReInitPool();
        Init();
        InitDynamicDetailAboutSong();
        totalcnt = sm.noteCnt;
        SetStarState(0, true, false);
        // Clears the score to zero without a floating number.
        RealTimeRefreshCore(Vector3.zero, 0, true, false);
        rlv.Clear();
        sbv.Refresh(sc.id, isInGuide, sc.name);
        if (guideAfter == true)
        {
            sbv.SetState(false);
        }
        soType = SongOverType.Null;
        // The tutorial, and the song right after it, play at once. Other songs wait in STARTING
        // until the player taps the start tile.
        SPE = (isInGuide || guideAfter) ? SongPhase.PLAYING : SongPhase.STARTING;
        chapterIdx = -1;
        StartChapter();
        TheUIStartPos = transform.position;
        PreInstance();
        return true;
    }
    IEnumerator DelayTestBgm()
    {
        yield return new WaitForSeconds(2f);
        if (SPE == SongPhase.STARTING)
            MonoSingleton<AudioManager>.Instance.TestBgm(SingleTPool<MusicPool>.Instance.audioclip);
    }
    public void Init()
    {
        if (isInit == true)
        { return; }
        isInit = true;
        if (displayFrame == null)
        {
            int width = (int)SimpleSingleton<GlobalManager>.Instance.canvasValue.x;
            int height = (int)SimpleSingleton<GlobalManager>.Instance.canvasValue.y;
            float[] rates = new float[2];
            rates[0] = SimpleSingleton<GlobalManager>.Instance.scaleRateToScene.x;
            rates[1] = SimpleSingleton<GlobalManager>.Instance.scaleRateToScene.y;
            displayFrame = new DisplayFrame(width, height, 4, new Vector3(Screen.width * 0.5f, Screen.height * 0.5f), rates);
            displayFrame.scaleRateToReference = SimpleSingleton<GlobalManager>.Instance.scaleRateToReference;
        }
        Transform exter_static_parent = ParentRoot.FindParent(ParentRoot.RootType.ExteralStaticParentRoot);
        SimpleSingleton<LoadManager>.Instance.LoadSeed(lineList, exter_static_parent, displayFrame.passCnt + 1, "Prefabs/LineImage");
        for (int i = 0; i < lineList.Count; ++i)
        {
            lineList[i].SetActive(true);
            lineList[i].transform.localPosition = new Vector3((i - displayFrame.passCnt * 0.5f) * displayFrame.singleWidth, 0, 0);
            lineList[i].GetComponent<RectTransform>().sizeDelta = new Vector2(13, displayFrame.height);
        }
        coreTran = coreText.transform;
    }
    void InitDynamicDetailAboutSong()
    {
        popParent = ParentRoot.FindParent(ParentRoot.RootType.PopParentRoot);
        attachTex = SingleTPool<GameObjPool>.Instance.New(AttachNoteTex);
        MyTools.BindChild(OverCanvas, attachTex, new int[] { 0, 0, 0 }, false);
        attachTex.transform.localPosition = Vector3.right * displayFrame.width;
        if (mp3Pop == null)
        {
            mp3Pop = SingleTPool<GameObjPool>.Instance.NewNoStore(PopTextSpecialImMp3).GetComponent<PopTextSpecial>();
            MyTools.BindChild(OverCanvas, mp3Pop.gameObject, new int[] { 0, 0, 0 }, false);
            mp3Pop.transform.localPosition = Vector3.up * 200;
            mp3Pop.CompleteActionInMp3();
        }
        BackGround = SingleTPool<GameObjPool>.Instance.New(NoteBackImagePath);
        MyTools.BindChild(noteParent, BackGround, new int[] { 0, 0, 0 }, false);
        BackGround.SetActive(true);
        backNote.Reset();
        SingleSongData ssd = SimpleSingleton<DataManager>.Instance.FindSingleSongData(sc.id);
        bestCore = ssd == null ? 0 : ssd.maxCore;
        RefreshSpeed(false);
    }
    public void RefreshSpeed(bool _sample = false)
    {

        realFrame = SimpleSingleton<GlobalManager>.Instance.ConstFrameCnt;
        Speed = sc.bpm * 0.5f * displayFrame.height / (60.0f * realFrame);
        if (SimpleSingleton<SongRuntimeManager>.Instance.Method_Mp3)
        {
            sm.RefreshNoteTime(Speed, spriteHeight);
        }
        speedRate = 1.0f / (Speed * 60.0f);
        DSpeed = Speed * 2.0f;
        BSpeed = Speed;

    }
    /// <summary>
    /// Loop counter: 1 on the first play, raised by each endless replay.
    /// </summary>
    int circleCnt;
    public void EndLessAction(bool _exteral)
    {
        if (isInGuide)
        { return; }
        if (_exteral)
        {
            if (circleCnt != 1 && !SimpleSingleton<SongRuntimeManager>.Instance.Method_Mp3)
                return;
        }
        else
        {
            if (circleCnt == 1 || SimpleSingleton<SongRuntimeManager>.Instance.Method_Mp3)
            { return; }
        }
        StartCoroutine("DelayEndless");
    }
    IEnumerator DelayEndless()
    {
        if (circleCnt == 1)
        {
            yield return new WaitForSeconds(1.5f);
            PopEndless();
            curNotePlay = null;
            yield return new WaitForSeconds(1.5f);
        }
        else if(SimpleSingleton<SongRuntimeManager>.Instance.Method_Mp3)
        {
            curNotePlay = null;
            yield return new WaitForSeconds(1f);
        }
        while (SPE == SongPhase.OVER || SPE == SongPhase.PREOVER) { yield return null; }//等待工作台的重派
        circleCnt++;
        IndexInAllNotes = 0;
        totalcnt = sm.noteCnt;
        chapterIdx = -1;
        cTimer.SetTime(1.0f);
        MonoSingleton<AudioManager>.Instance.pitch *= SimpleSingleton<SongRuntimeManager>.Instance.Method_Mp3 ? 1.1f : 1.0f;
        MonoSingleton<AudioManager>.Instance.PlayBgm(SingleTPool<MusicPool>.Instance.audioclip, false);
        StartChapter();
    }
    int realFrame;

    public void StartChapter()
    {
        chapterIdx++;
        if (chapterIdx >= sm.chapters.Count)
        {
            curNotePlay.ExteralInvokeFinish();
            EndLessAction(false);
            return;
        }
        baseDur = sm.chapters[chapterIdx].baseBeats / 2;
        inv_baseDur = 1.0f / baseDur;
        periodsIdx = -1;
        StartPeriods();
    }

    public void StartPeriods()
    {
        periodsIdx++;
        if (periodsIdx >= sm.chapters[chapterIdx].periods.Count)
        {
            StartChapter();
            return;
        }
        NoteModelList.Clear();
        if (SPE == SongPhase.STARTING && periodsIdx == 0 && circleCnt == 1)
        {
            SongModel.NoteModel startNm = new SongModel.NoteModel();
            startNm.VerseDurStr = SongModel.GetDurationStr(baseDur);
            startNm.VerseNameStr = "#a";
            NoteModelList.Add(startNm);
        }

        NoteModelList.AddRange(sm.chapters[chapterIdx].periods[periodsIdx].NoteModelList);
        noteIdx = -1;
        DisplayNextNote(curNotePlay);
    }
    public bool CheckSongNoteEnd()
    {
        if (chapterIdx > sm.chapters.Count - 1)
        {
            return true;
        }
        if (chapterIdx == sm.chapters.Count - 1
            && periodsIdx == sm.chapters[chapterIdx].periods.Count - 1
            && noteIdx == sm.chapters[chapterIdx].periods[periodsIdx].NoteModelList.Count - 1)
        {
            return true;
        }
        return false;
    }
    public void DisplayNextNote(NotePlay last)
    {
        noteIdx++;
        if (noteIdx >= NoteModelList.Count)
        {
            StartPeriods();
            return;
        }
        StartCoroutine(DisplayNextNoteInTheEndFrame(last));
    }
    IEnumerator DisplayNextNoteInTheEndFrame(NotePlay last)
    {
        yield return new WaitForEndOfFrame();
        string path;
        SongModel.NoteModel lastmodel = null;
        SongModel.NoteModel vnm = VerseNullAction(noteIdx, NoteModelList);
        float pcnt = vnm.VerseDur * inv_baseDur;
        path = pcnt > 1.0f ? NoteLongImagePath : NoteImagePath;
        curNotePlay = SingleTPool<GameObjPool>.Instance.New<NotePlay>(path);
        MyTools.BindChild(noteParent, curNotePlay.gameObject, new int[] { 0, 0, 0 }, false);
        curNotePlay.idx_sidebyside = 0;
        curNotePlay.sideNP = null;
        NotePlay father = last;
        int kind = 0;
        // Default spawn height: the birth line raised by the bottom view's height and offset. It
        // is used when there is no predecessor.
        float lasty = displayFrame.BornInY[1] + sbv.rtran.sizeDelta.y + sbv.rtran.anchoredPosition.y;
        if (last != null)
        {
            if (last.idx_sidebyside == 1)
            {
                if (pcnt < 1.0f && vnm.isVerseNull == false)
                {
                    curNotePlay.idx_sidebyside = 2;
                    curNotePlay.sideNP = last;
                    last.sideNP = curNotePlay;
                    last.propModel = vnm;
                    last.Record();
                    lastmodel = last.noteModel;
                    kind = 2;//组合体的后
                    father = last.fatherNP;
                }
                else
                {
                    last.idx_sidebyside = 0;
                }
            }
            if (father != null)
            {
                // Stack above the pair's father: its y plus its height, so the new note starts at
                // the father's top edge.
                lasty = father.rtran.anchoredPosition.y + father.sizeDelta.y;
            }
            else
            {
                lasty = last.rtran.anchoredPosition.y;
            }
            if (last.idx_sidebyside == 2)//指出长+普
            {
                kind = 3;//散块的后
            }
        }
        // Short notes are drawn one tile tall, so pcnt is raised to 1 after pairing is decided.
        if (pcnt < 1.0f)
        {
            if (last == null || last.idx_sidebyside != 1)
            {
                if (vnm.isVerseNull == false)
                {
                    curNotePlay.idx_sidebyside = 1;
                    kind = 1;//gai成组合体的前
                }
            }
            pcnt = 1.0f;
        }
        // Tile height of the note: pcnt 1.5 gives 2 tiles.
        int idx = Mathf.CeilToInt(pcnt);
        // The first note of the second loop, and the first tutorial note, start at the top birth
        // line instead of stacking.
        float bornY = (circleCnt == 2 && periodsIdx == 0 && noteIdx == 0) || (isInGuide && noteIdx == 0) ? displayFrame.BornInY[0] : lasty;

        #region mp3生成位置的初始化
        if (SimpleSingleton<SongRuntimeManager>.Instance.Method_Mp3 && chapterIdx == 0)
        {
            if (periodsIdx == 0)
            {
                if (noteIdx == 0)
                {
                    if (circleCnt > 1)
                    {
                        bornY = startY;
                    }
                    else
                    {
                        // The first note of the first loop fixes startY half a tile above the
                        // stack height and shows the pulsing music line there. The second note of
                        // that loop, and the first note of later loops, spawn at startY.
                        startY = lasty + spriteHeight * 0.5f;
                        MusicLine.gameObject.SetActive(true);
                        MusicCG.DOFade(0.3f, 1.0f).SetLoops(-1, LoopType.Yoyo);
                        MusicLine.anchoredPosition = new Vector2(0.0f, startY);
                    }
                }
                else if (noteIdx == 1 && circleCnt == 1)
                {
                    bornY = startY;
                }
            }
        }
        #endregion

        #region 引导生成音乐类的位置初始化
        // Only the first note after the tutorial is affected, because guideAfter is cleared once
        // this note is set up. In MP3 mode it also starts the music.
        if (guideAfter)
        {
            if (SimpleSingleton<SongRuntimeManager>.Instance.Method_Mp3)
            {
                bornY = startY;
                MonoSingleton<AudioManager>.Instance.PlayBgm(SingleTPool<MusicPool>.Instance.audioclip, false);
            }
            else
            {
                bornY = displayFrame.BornInY[0];
            }

        }
        #endregion
        curNotePlay.rtran.anchoredPosition = new Vector3(displayFrame.BornInX[RandomBornPos(kind)], bornY, 0.0f);
        curNotePlay.UniqueAction(pcnt <= 1.0f);
        curNotePlay.Reset(vnm, lastmodel, new Vector2(spriteWidth, spriteHeight * idx), father, idx);
        curNotePlay.OnlyOnceAction();
        curNotePlay.Record();
        guideAfter = false;
        // Speed is set so the note covers bornY - startY in the frames left before its time. For
        // example, 600 units, 0.5 s left and 60 frames give 20 per frame, then clamped to
        // [0.4·DSpeed, DSpeed] and scaled by pitch. A late note uses DSpeed × pitch. Exactly on
        // time leaves Speed unchanged.
        if (SimpleSingleton<SongRuntimeManager>.Instance.Method_Mp3)
        {
            float bgmTime = MonoSingleton<AudioManager>.Instance.GetBgmTime();
            if (vnm.time - bgmTime > 0)
            {
                Speed = ((bornY - startY)) / ((vnm.time - bgmTime) * SimpleSingleton<GlobalManager>.Instance.ConstFrameCnt);
                Speed = Mathf.Clamp(Speed, (DSpeed) * 0.4f, DSpeed) * MonoSingleton<AudioManager>.Instance.pitch;
            }
            else if (vnm.time - bgmTime < 0)
            {
                Speed = DSpeed * MonoSingleton<AudioManager>.Instance.pitch;
            }
        }

    }
    public NotePlay AddAssistNote(int _id_idx)
    {
        startNoteIdx = _id_idx;
        Debug.Log(startNoteIdx + "              ADDASSIST");
        AssistNP = SingleTPool<GameObjPool>.Instance.New<NotePlay>(NoteImagePath);
        MyTools.BindChild(noteParent, AssistNP.gameObject, new int[] { 0, 0, 0 }, false);
        AssistNP.idx_sidebyside = 0;
        AssistNP.fatherNP = null;
        AssistNP.sideNP = null;
        AssistNP.rtran.anchoredPosition = new Vector3(displayFrame.BornInX[1], startY - spriteHeight * 0.5f);
        AssistNP.UniqueAction(true);
        AssistNP.idx_in_notes = _id_idx;
        AssistNP.Reset(TempNM, null, new Vector2(spriteWidth, spriteHeight), null, 1);
        AssistNP.OnlyOnceAction();
        return AssistNP;
    }
    public SongModel.NoteModel VerseNullAction(int _idx, List<SongModel.NoteModel> _list)
    {
        SongModel.NoteModel nm = _list[_idx];
        if (!SimpleSingleton<SongRuntimeManager>.Instance.Method_Mp3)
        {
            if (nm.isVerseNull && !nm.isChorusNull)
            {
                _list.Remove(nm);
                totalcnt--;//固定值信息
                for (int i = 0; i < nm.ChorusNames.Count; ++i)
                {
                    SongModel.NoteModel tempnm = new SongModel.NoteModel();
                    tempnm.VerseNameStr = nm.ChorusNames[i];
                    tempnm.VerseDurStr = SongModel.GetDurationStr(nm.ChorusLens[i]);
                    _list.Insert(_idx + i, tempnm);
                    totalcnt++;//固定值信息
                }
                CaluAmount();
                nm = _list[_idx];
            }
        }
        return nm;
    }
    public void OnAgainAction()
    {
        if (SimpleSingleton<SongRuntimeManager>.Instance.Method_Mp3)
        {
            instance.AddAssistNote(mp3StartNoteIdx);
        }
        SimpleSingleton<SongRuntimeManager>.Instance.BroadCastContinueGame();
        mp3StartNoteIdx = -1;
    }
    public void ReAgain()
    {
        if (SPE == SongPhase.STARTING)
        {
            sbv.SetState(false);
        }
        if (SPE == SongPhase.PLAYING)
        {
            return;
        }
        if (SimpleSingleton<SongRuntimeManager>.Instance.Method_Mp3)
        {
            if (instance.MemoryActionInMP3 != null)
            {
                instance.MemoryActionInMP3();
                instance.MemoryActionInMP3 = null;
            }
            StopCoroutine("DelayTestBgm");
            MonoSingleton<AudioManager>.Instance.PlayBgm(SingleTPool<MusicPool>.Instance.audioclip, false);
        }
        SPE = SongPhase.PLAYING;
        soType = SongOverType.Null;
    }
    public void ImmediateGameOver()
    {
        if (SimpleSingleton<SongRuntimeManager>.Instance.Method_Mp3)
        {
            MusicCG.DOKill(false);
            StopCoroutine("DelayTestBgm");
            MonoSingleton<AudioManager>.Instance.StopBgm();
        }
        if (isInGuide)
        {
            StartCoroutine("DelayGuide");
            SimpleSingleton<SongRuntimeManager>.Instance.BroadCastConfirmGameOver();
        }
        else
        {
            if (SPE != SongPhase.STARTING)
            { return; }
            SimpleSingleton<SongRuntimeManager>.Instance.BroadCastGameOver();
            SimpleSingleton<SongRuntimeManager>.Instance.BroadCastConfirmGameOver();
            SceneControl.instance.TransiteScene(SceneControl.MainCity, false);
        }
    }
    IEnumerator DelayGuide()
    {
        yield return null;
        if (guideidx >= Guides.Count)
        {
            isInGuide = false;
            guideAfter = true;
            SimpleSingleton<DataManager>.Instance.SyncGuide(1, 1);
            StartSongAction(sc_record);
            sc_record = null;
        }
        else
        {
            StartSongAction(Guides[guideidx]);
        }
    }

    /// <summary>
    /// 当播放被中止的时候的逻辑
    /// 不考虑end状态
    /// </summary>
    public void GameOver(SongOverType _overType)//只要是游戏中止，统一有个OVER状态
    {
        // A second call while already OVER is ignored. Only endings other than End pause the music
        // and play the error sound.
        if (SPE == SongPhase.OVER)
        { return; }
        upCnt = 0;
        upLen = 0.0f;
        shakeOver = false;
        soType = _overType;
        SPE = SongPhase.OVER;
        SimpleSingleton<SongRuntimeManager>.Instance.BroadCastGameOver();
        if (soType != SongOverType.End)
        {
            MonoSingleton<AudioManager>.Instance.PauseBgm();
            SoundController.Instance.PlaySe("error_piano", false);
        }
        StartCoroutine("DelayDisplayGameOver");
    }
    public void RegisterBackGroundPressCB(System.Action<Vector2> _cb)
    {
        backNote.RegisterBroadCast(_cb);
    }
    public void BackGroundPressResult(NotePlay np)
    {
        if (SPE == SongPhase.OVER)
        { return; }
        GameOver(SongOverType.Red);
        backNote.BackGroundPressResult(np);
    }

    IEnumerator DelayDisplayGameOver()
    {
        yield return new WaitForEndOfFrame();
        if (soType == SongOverType.End)
        {
            yield return new WaitForSeconds(0.3f);
            if (isInGuide)
            {
                guideidx++;
                ImmediateGameOver();
            }
            else
            {
                DisplaySettlementViewFromAD();
            }
        }
        else
        {
            if (soType == SongOverType.OverStep)
            {
                for (int i = 0; i < upCnt; ++i)
                {
                    yield return null;
                }
            }
            while (shakeOver == false) { yield return null; }
            if (!SimpleSingleton<GlobalManager>.Instance.isGuided(1))
            {
                if (sc_record == null)
                {
                    sc_record = sc;
                }
                InitGuide();
                ImmediateGameOver();
            }
            else 
            {
                if (MonoSingleton<AdsManager>.Instance.IsRewardBasedVideoLoaded())
                    rlv.Refresh();
                else
                    DisplaySettlementViewFromAD();
            }
        }
    }
    public void DisplaySettlementViewFromAD()
    {
        MonoSingleton<AdsManager>.Instance.RegisterEventFullScreen(DisplaySettlementView);
        MonoSingleton<AdsManager>.Instance.ShowInterstitial();
    }
    public void DisplaySettlementView()
    {
        if (SimpleSingleton<SongRuntimeManager>.Instance.Method_Mp3)
        {
            MusicCG.DOKill(false);
            MonoSingleton<AudioManager>.Instance.StopBgm();
        }
        SimpleSingleton<SongRuntimeManager>.Instance.BroadCastConfirmGameOver();//准备重开事件
        SimpleSingleton<UIManager>.Instance.Hide("Prefabs/UI/SongManagerView");
        transform.position = Vector3.right * 10000.0f;
        UI_Settlement settlement = SimpleSingleton<UIManager>.Instance.Open<UI_Settlement>("Prefabs/UI/UI_Settlement", EUILayer.Panel1, ParentRoot.FindParent(ParentRoot.RootType.SongDisplayParentRoot));
        settlement.Refresh(sc, starcnt, totalCore);
        settlement.SetCG(1f);
    }

    /// <summary>
    /// Ring buffer of the last four lanes. posIdx points at the newest entry, and -1 marks an empty
    /// slot.
    /// </summary>
    int[] lastposs = new int[] { -1, -1, -1, -1 };//上次位置
    int posIdx = 0;
    public int RandomBornPos(int _delta)
    {
        int min = _delta;
        int minThird = _delta / 3;
        int pos = 0;
        int tempmax = lastposs.Length;
        while (true)
        {
            pos = UnityEngine.Random.Range(0, 4);
            if (pos != lastposs[posIdx])
            {
                if (min == 0)
                    break;
                int deltadeg = Mathf.Abs(pos - lastposs[posIdx]);
                if (deltadeg == min || deltadeg == minThird)
                    break;
            }
        }
        // Advance first, then write, so lastposs[posIdx] is always the lane just returned.
        posIdx = ((++posIdx) > (tempmax - 1)) ? 0 : posIdx;

        lastposs[posIdx] = pos;
        return pos;
    }

    public int bestCore = 0;//历史最高
    public int totalCore = 0;//统计
    public Text coreText;
    public PopNumber pnr;
    public Transform coreTran;

    public void RealTimeRefreshCore(Vector3 pos, int _core, bool _clear, bool _pop)//pos.x,pos.y物体的坐标
    {
        if (_clear)
        {
            totalCore = 0;
        }
        totalCore += _core;
        pnr.Pop(totalCore);
        if (totalCore >= 10)
        {
            if (!SimpleSingleton<GlobalManager>.Instance.isGuided(1))
            {
                SimpleSingleton<DataManager>.Instance.SyncGuide(1, 1);
            }
        }
        if (_pop)
            SingleTPool<GameObjPool>.Instance.New<PopNumber>(PopTexImgPath).Pop(OverCanvas, pos, _core);
    }
    public Transform popParent;
    public void PopEndless()
    {
        GameObject _end = SimpleSingleton<LoadManager>.Instance.LoadObj(OverCanvas, "Prefabs/UI/EndlessHintDlg");
        _end.transform.localPosition = Vector3.up * 200;
        _end.transform.localScale = Vector3.one * 0.02f;
        CanvasGroup _cg = _end.GetComponent<CanvasGroup>();
        Sequence se = DOTween.Sequence();
        se.Append(_cg.DOFade(1f, 0.2f));
        se.Join(_end.transform.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutBack));
        se.AppendInterval(1.0f);
        se.Append(_cg.DOFade(0f, 0.6f));
        se.Join(_end.transform.DOScale(Vector3.zero, 0.2f));
        se.OnComplete(() =>
        {
            Destroy(_end);
        });
    }
    PopTextSpecial mp3Pop;

    bool _preLoadInstance = false;
    public void PreInstance()
    {
        if (_preLoadInstance == true)
        {
            SimpleSingleton<CusSceneManager>.Instance.isLoading = false;
            return;
        }
        _preLoadInstance = true;
        StartCoroutine("DelayPreInstance");
    }
    public void MoveToOtherPlace(Transform _t, CanvasGroup _cg)
    {
        _t.localPosition = Vector3.right * displayFrame.width;
        _cg.alpha = 0.0f;
    }
    public void MoveToOtherPlace(Transform _t)
    {
        _t.localPosition = Vector3.right * displayFrame.width * 3.0f;
    }
    IEnumerator DelayPreInstance()
    {
        if (SimpleSingleton<GlobalManager>.Instance.useEffect)
        {
            string[] strs = new string[] { LongEffPath, PopEffPath, StarEffectPath1, StarEffectPath2 };
            for (int i = 0; i < strs.Length; ++i)
            {
                ParticleSystem ps = SingleTPool<GameObjPool>.Instance.New<ParticleSystem>(strs[i]);
                MyTools.BindChild(noteParent, ps.gameObject, new int[] { 0, 0, 0 }, false);
                ps.Play();
                yield return null;
                ps.Stop();
                MoveToOtherPlace(ps.transform);
                SingleTPool<GameObjPool>.Instance.Store(strs[i], ps.gameObject);
            }

            yield return new WaitForSeconds(1.0f);
        }
        SimpleSingleton<CusSceneManager>.Instance.isLoading = false;
    }
    public void CalcMP3Core(float _y)
    {
        if (!SimpleSingleton<SongRuntimeManager>.Instance.Method_Mp3)
            return;
        _y += spriteHeight * 0.5f;
        if (_y <= startY + 90 && _y >= startY - 90)
        {
            mp3Pop.PopInMp3();
        }
    }


    GameObject attachTex;
    public void PopAttachTex(Vector3 pos, bool _disp)
    {
        if (isInGuide || guideAfter)
        { return; }
        if (_disp)
        {
            attachTex.transform.localPosition = pos;
            attachTex.transform.DOScale(Vector3.one * 1.3f, 0.4f).SetLoops(-1, LoopType.Yoyo);
        }
        else
        {
            if (attachTex != null)
            {
                attachTex.transform.localPosition = Vector3.right * displayFrame.width;
                attachTex.transform.localScale = Vector3.one;
                attachTex.transform.DOKill(false);
            }
        }
    }

    public int starcnt = 0;
    int totalcnt = 0;
    public StarControl starCtl;
    public void SetStarState(int _idx, bool _clear, bool _over)
    {
        if (_clear)
        {
            starcnt = -1;
            CaluAmount();
        }
        else
        {
            if (isInGuide)
            { return; }
        }
        int lastStarcnt = starcnt;
        if (circleCnt == 1)
        {
            float amount = totalBaseAmount * _idx;
            starcnt = starCtl.SetStarStateWithAmount(amount, _clear);
        }
        if (_over || circleCnt >= 2)          //又一次冗余的判断
        {
            starcnt = 3;
        }
        if (starcnt > lastStarcnt && starcnt > 0)
        {
            starCtl.SetSingleStarEffect(starcnt);
        }
    }
    float totalBaseAmount = 0.0f;
    public void CaluAmount()
    {
        totalBaseAmount = 1.0f / totalcnt;
    }


    public Transform OverCanvas;

    private Transform exteralParent;

    /// <summary>
    /// 屏幕坐标
    /// </summary>
    public Vector2 ScreenToCanvas(Vector2 _pos)
    {
        return new Vector2(_pos.x * displayFrame.RectToScreenScaleFactor[0], _pos.y * displayFrame.RectToScreenScaleFactor[1]);
    }

    public void InitGuide()
    {
        if (isInGuide == true)
        { return; }
        isInGuide = true;
        SongConfig guide = new SongConfig();
        guide.name = "Short";
        guide.bpm = 60;
        guide.id = InitialID;
        guide.musicformat = 1;
        Guides.Add(guide);

        guide = new SongConfig();
        guide.name = "Long";
        guide.bpm = 60;
        guide.id = InitialID + 1;
        guide.musicformat = 1;
        Guides.Add(guide);

        guide = new SongConfig();
        guide.name = "Double";
        guide.bpm = 60;
        guide.id = InitialID + 2;
        guide.musicformat = 1;
        Guides.Add(guide);
    }

    List<SongConfig> Guides = new List<SongConfig>();
    const int InitialID = 10000;
}
