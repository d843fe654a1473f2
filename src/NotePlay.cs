/*
 * Drives one falling note of a rhythm game: each frame it scrolls down by SongManager's speed and
 * moves through NotePhase states (VISIBLE, then COULDCLICK once its predecessor allows it, CLICKED
 * on press, PREINVISIBLE on release, INVISIBLE once pooled). Notes form a chain in which each note
 * registers callbacks on its fatherNP, and that note fires them when pressed and again when
 * released. Long notes grow a pressed bar while held and trigger attached ChorusPlay objects as
 * the bar reaches them. Game-over, continue and confirm broadcasts save and restore the phase
 * through lnp, and in MP3 mode rebuild notes from the tempNoteData snapshot. BackOrigin shows the
 * needed order: Reset sets fatherNP and isempty, which OnlyOnceAction then reads.
 */
using DG.Tweening;
using DG;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
public class NotePlay : MonoBehaviour
{
    /// <summary>
    /// np is the live phase; lnp keeps the phase saved at game over so the continue broadcast can
    /// restore it.
    /// </summary>
    public NotePhase np = NotePhase.VISIBLE;
    public NotePhase lnp = NotePhase.VISIBLE;
    public Text tex;
    public CanvasGroup cg;
    /// <summary>
    /// Y at or below which auto display presses the note; recomputed every Update while auto
    /// display is on.
    /// </summary>
    float threshold;
    /// <summary>
    /// Frames of the MoveUp rewind done so far, compared against the shared
    /// SongManager.instance.upCnt.
    /// </summary>
    int upCnt = 0;
    /// <summary>
    /// Previous note in the chain; OnlyOnceAction registers on it so this note learns when it may
    /// be clicked and when its predecessor was released.
    /// </summary>
    public NotePlay fatherNP;
    /// <summary>
    /// Neighbouring note in the same row, used for the delayed sound, the model exchange and the
    /// background-press width check.
    /// </summary>
    public NotePlay sideNP;
    public Transform normalTran;
    public ParticleSystem ps;
    public Transform ptran;
    private RectTransform _prtran;
    /// <summary>
    /// Lazily caches the RectTransform of ptran; its sizeDelta.y is the height of the pressed bar
    /// of a long note.
    /// </summary>
    public RectTransform prtran
    {
        get
        {
            if (_prtran == null)
            {
                _prtran = ptran.GetComponent<RectTransform>();
            }
            return _prtran;
        }
    }
    public List<ChorusPlay> ChorusObjList = new List<ChorusPlay>();
    public Transform gtran;
    public RectTransform TopBg;
    public RectTransform BottomBg;
    public GameObject GuideObj;
    public TouchControl touchControl;
    /// <summary>
    /// noteModel is the verse this note plays; propModel is a second model that Exchange can swap
    /// in, and it is cleared on press.
    /// </summary>
    [SerializeField] public SongModel.NoteModel noteModel;
    [SerializeField] public SongModel.NoteModel propModel;
    /// <summary>
    /// Snapshot filled by Record and Exchange and read by BackOrigin to rebuild the note after an
    /// MP3-mode continue.
    /// </summary>
    public class TempNoteData
    {
        public SongModel.NoteModel noteModel;
        public SongModel.NoteModel propModel;
        public bool thisIsEndNote;
        public int idx_in_notes;
    }
    public TempNoteData _tempNoteData;
    public TempNoteData tempNoteData
    {
        get
        {
            if (_tempNoteData == null)
            {
                _tempNoteData = new TempNoteData();
            }
            return _tempNoteData;
        }
    }
    private void Update()
    {
        // After the song is over nothing scrolls; only notes flagged isUp keep running the rewind
        // animation.
        if (SongManager.instance.SPE == SongPhase.OVER)
        {
            if (isUp)
            {
                MoveUp();
            }
            return;
        }
        if (np == NotePhase.INVISIBLE)
        {
            return;
        }
        if (SongManager.instance.SPE == SongPhase.PLAYING || SongManager.instance.SPE == SongPhase.PREOVER)
        {
            // While held, the bar grows by the same Speed the note falls each frame, so its top
            // keeps pace with the press point, and DetectChorus checks for completion and chorus
            // triggers.
            if (pressDraging)
            {
                prtran.sizeDelta += new Vector2(0, SongManager.instance.Speed);
                DetectChorus(prtran.sizeDelta.y,true);
            }
            tran.localPosition -= tran.up * SongManager.instance.Speed;
            // A pressed or released note still replays its sound here once a side note has flagged
            // it through SetLastPlayTime and the 0.1 s delay in PlayAbout has passed.
            if (np == NotePhase.CLICKED || np == NotePhase.PREINVISIBLE)
            {
                if (playAfterLast)
                {
                    PlayAbout();
                }
            }
            // A clickable note that falls below MinYInFrame unpressed ends the run: the song goes
            // to PREOVER and this note marks itself as the cause, which CaluUpAbout uses to pick
            // which note shakes.
            if (np == NotePhase.COULDCLICK)
            {
                if (SongManager.instance.SPE != SongPhase.PREOVER)
                {
                    if (tran.localPosition.y < SongManager.displayFrame.MinYInFrame)
                    {
                        SongManager.instance.SPE = SongPhase.PREOVER;
                        errorByMe = true;
                    }
                }
            }
            // When the top edge (y plus height) is more than one frame's movement below
            // BornInY[1], the note is returned to the pool.
            if (tran.localPosition.y + sizeDelta.y < SongManager.displayFrame.BornInY[1] - SongManager.instance.Speed)
            {
                DestroyNoteImage();
            }
            if (SongManager.instance.isSongAutoDisplay)
            {
                // In MP3 mode the note is pressed at startY plus autoOffset, which is half a
                // sprite height below startY; otherwise it is pressed at y 0.
                threshold = SimpleSingleton<SongRuntimeManager>.Instance.Method_Mp3 ? SongManager.instance.startY + autoOffset : 0;
                if (np == NotePhase.COULDCLICK && tran.localPosition.y <= threshold)
                {
                    DownAction(tran.localPosition);
                }
            }
        }
    }
    /// <summary>
    /// Runs after every Update, so a PREOVER set by any note this frame reaches ErrorAction here in
    /// each still visible note.
    /// </summary>
    private void LateUpdate()
    {
        if (np == NotePhase.INVISIBLE)
        {
            return;
        }
        if (SongManager.instance.SPE == SongPhase.PREOVER)
        {
            ErrorAction();
            return;
        }
        // 产生下一个音符
        if (!produceNext && tran.localPosition.y + sizeDelta.y <= SongManager.displayFrame.BornInY[0])
        {
            produceNext = true;
            SongManager.instance.DisplayNextNote(this);
        }
    }
    private void OnDestroy()
    {
        // Removes the three broadcast handlers that PreInit registered, so a destroyed note no
        // longer receives them.
        SimpleSingleton<SongRuntimeManager>.Instance.UnRegisterGameOverCB( ReceiveGameOverBroadCast
            , ReceiveConfirmGameOverBroadCast, ReceiveGameContinueBroadCast
        );
    }

    /// <summary>
    /// Rebuilds the note from the snapshot, keeping its current size, father and base count, then
    /// restores produceNext and the end flag, which OnlyOnceAction would otherwise reset to false.
    /// </summary>
    public void BackOrigin()
    {
        bool _tNextProduce = produceNext;
        bool _tEndNote = tempNoteData.thisIsEndNote;
        Reset(tempNoteData.noteModel, tempNoteData.propModel, sizeDelta, fatherNP, baseNoteCnt);
        OnlyOnceAction();
        produceNext = _tNextProduce;
        thisIsEndNote = _tEndNote;
    }
    /// <summary>
    /// Prepares a pooled note for new data: PreInit runs once, the pressed part is pushed one frame
    /// width to the right (off view), and an empty verse hides the normal graphics and backgrounds
    /// the same way. Chorus objects are built only outside MP3 mode.
    /// </summary>
    public void Reset(SongModel.NoteModel _nm, SongModel.NoteModel _pm, Vector2 _sizeDelta, NotePlay last,int _bcnt)
    {
        PreInit();
        chorusIdx = 0;
        this.noteModel = _nm;
        this.propModel = _pm;
        this.fatherNP = last;
        this.baseNoteCnt = _bcnt;
        this.sizeDelta = _sizeDelta;
        this.rtran.sizeDelta = this.sizeDelta;
        this.ptran.localPosition = Vector3.right * SongManager.displayFrame.width;
        this.isempty = this.noteModel.isVerseNull;
        this.normalTran.localPosition = this.isempty ? Vector3.right * SongManager.displayFrame.width : Vector3.zero;
        if (!noteShort)
        {
            this.BottomBg.anchoredPosition = this.isempty ? Vector2.right * SongManager.displayFrame.width : Vector2.zero;
            this.TopBg.anchoredPosition = this.isempty ? Vector2.right * SongManager.displayFrame.width : Vector2.zero;
            this.crtran.anchoredPosition = Vector2.right * SongManager.displayFrame.width;
        }
       
        maxChorusPosY = 0;
        if (!isempty)
        {
            if (!SimpleSingleton<SongRuntimeManager>.Instance.Method_Mp3 && this.noteModel.ChorusNames.Count!=0)
            {
                int index = 0;
                UnityEngine.GameObject attach;
                // Time the note needs to fall its own height, in units of ConstFrameCnt frames;
                // e.g. height 300, Speed 5, ConstFrameCnt 60 gives 1. Each chorus then gets the
                // share ChorusPoss[i]/VerseDur of it, so 0.5 of a VerseDur of 1 gives 0.5.
                float singleChorusDurTime = sizeDelta.y / (SongManager.instance.Speed * SimpleSingleton<GlobalManager>.Instance.ConstFrameCnt);
                float localSingleChorusDurTime;
                for (int i = 0; i < this.noteModel.ChorusNames.Count; i++)
                {
                    // Entries that are empty or contain "empty" or "mute" get no chorus object,
                    // and index counts only the created ones, so it matches the position in
                    // ChorusObjList.
                    if (!string.IsNullOrEmpty(this.noteModel.ChorusNames[i])
                        && !this.noteModel.ChorusNames[i].Contains("empty")
                        && !this.noteModel.ChorusNames[i].Contains("mute"))
                    {
						// Overwritten on each created chorus, so it ends as the offset of the last
						// one; PlayAbout uses it to scale the chorus spread.
						maxChorusPosY = this.noteModel.ChorusPoss[i] * SongManager.instance.inv_baseDur * SongManager.displayFrame.singleHeight;
						localSingleChorusDurTime = singleChorusDurTime * this.noteModel.ChorusPoss[i] / this.noteModel.VerseDur;
						attach = SingleTPool<GameObjPool>.Instance.New("AttachUINull");
						// Each chorus gets its own pooled anchor bound under the note, which is
						// passed to ctmp.Reset.
						MyTools.BindChild(this.tran, attach, new int[3], false);
						ChorusPlay ctmp = SingleTPool<GameObjPool>.Instance.New<ChorusPlay>("Chorus");
                        this.ChorusObjList.Add(ctmp);
                        // Subscribing to the three multicast delegates lets ClearChorus detach
                        // every chorus at once and UnBindCallBack detach a single one.
                        this.UnBindToChorus += ctmp.UnBind;
                        this.UpWithChorus += ctmp.UpFromVerse;
                        this.DownWithChorus += ctmp.DownFromVerse;
                        ctmp.Reset(this, this.noteModel.ChorusNames[i], localSingleChorusDurTime, Vector3.up * maxChorusPosY, index, attach);
                        index++;
                    }
                        
                }
            }
         }
    }
    /// <summary>
    /// Starts the note's life: phase VISIBLE, all flags cleared and touch off until
    /// CouldPlayCallBack. With a father it waits for that note's callbacks; the first note of a
    /// chain becomes clickable at once.
    /// </summary>
    public void OnlyOnceAction()
    {
        this.np = NotePhase.VISIBLE;
        this.lnp = NotePhase.VISIBLE;
        SetTextWhenStart(true);
        this.cg.alpha = 1;
        // The gtran object is shown only on a short note whose index is -1; DownAction hides it
        // again on press.
        if (noteShort && idx_in_notes == -1)
        {
            gtran.gameObject.SetActive(true);
        }
        InitGuide();
        this.touchControl.image.raycastTarget = false;
        haveTellNextMeRealease = false;
        haveTellNextCouldDo = false;
        playAfterLast = false;
        pressDraging = false;
        produceNext = false;
        errorByMe = false;
        thisIsEndNote = false;
        talker = false;
        isUp = false;
        if (this.fatherNP != null)
        {
            this.fatherNP.RegisterPlayCallBackFromNext(this.CouldPlayCallBack, this.LastRealeaseCallBack);
        }
        else
        {
            this.CouldPlayCallBack();
        }
    }
    /// <summary>
    /// Fixes the note's length type and takes the next global index; the post-increment gives this
    /// note the counter's current value.
    /// </summary>
    public void UniqueAction(bool _short)
    {
        noteShort = _short;
        idx_in_notes = SongManager.IndexInAllNotes++;
    }
    public void Record()
    {
        // The snapshot's end flag starts false; ExteralInvokeFinish and Exchange update it later.
        tempNoteData.thisIsEndNote = false;
        tempNoteData.noteModel = noteModel;
        tempNoteData.propModel = propModel;
        tempNoteData.idx_in_notes = idx_in_notes;
    }
    /// <summary>
    /// If the father already fired an event before this registration, it is replayed at once for
    /// the new subscriber, so a late note is not left waiting forever.
    /// </summary>
    public void RegisterPlayCallBackFromNext(Action _tellcb, Action _realeasecb)
    {
        TellNextCouldPlay += _tellcb;
        TellNextMeRealease += _realeasecb;
        if (haveTellNextCouldDo)
        {
            TellNextCouldTouchDo(false);
        }
        if(haveTellNextMeRealease)
        {
            TellNextMeRealeaseDo();
        }
    }
    /// <summary>
    /// Touch is enabled only when auto display is off, or for an index -1 note. An empty note needs
    /// no press: it becomes CLICKED and immediately lets its successor play.
    /// </summary>
    public void CouldPlayCallBack()
    {
        np = NotePhase.COULDCLICK;
        touchControl.image.raycastTarget = !SongManager.instance.isSongAutoDisplay || idx_in_notes==-1;
        if (isempty)
        {
            np = NotePhase.CLICKED;
            TellNextCouldTouchDo(true);
        }
    }
    /// <summary>
    /// Each subscriber is called once and then dropped; the have flag lets
    /// RegisterPlayCallBackFromNext replay the event for notes that register later.
    /// </summary>
    public void TellNextCouldTouchDo(bool isDetect)
    {
        haveTellNextCouldDo = true;
        TellNextCouldPlay?.Invoke();
        touchControl.image.raycastTarget = false;
        TellNextCouldPlay = null;
    }
    /// <summary>
    /// Same one-shot pattern for the release event; the end note of the song then starts the finish
    /// sequence.
    /// </summary>
    public void TellNextMeRealeaseDo()
    {
        haveTellNextMeRealease = true;
        TellNextMeRealease?.Invoke();
        TellNextMeRealease = null;
        if (thisIsEndNote)
        {
            ExteralInvokeFinish();
        }

    }
    /// <summary>
    /// An empty note has nothing to hold, so the predecessor's release counts as its own release.
    /// </summary>
    public void LastRealeaseCallBack()
    {
        if (isempty)
        {
            np = NotePhase.PREINVISIBLE;
            if (thisIsEndNote)
            {
                ExteralInvokeFinish();
            }
        }
    }
    /// <summary>
    /// Acts only from COULDCLICK, so repeated presses are ignored. SpecialDetect runs first because
    /// it may swap models with the side note before the sound is played.
    /// </summary>
    public void DownAction(Vector3 eventData)
    {
        if (np != NotePhase.COULDCLICK)
        {
            return;
        }
        // 按下音符
        np = NotePhase.CLICKED;
        SpecialDetect();
        SetTextWhenStart(false);
        ptran.localPosition = Vector3.zero;
        // Notes with index -1 do not call CalcMP3Core.
        if (idx_in_notes != -1)
        {
           SongManager.instance.CalcMP3Core(rtran.anchoredPosition.y);
        }
        
        if (!noteShort)
        {

            // 长音符对于长条部分的操作
            ptran.SetAsLastSibling();
            pressDraging = true;
            PlayPs(pressDraging);
            crtran.anchoredPosition = (Vector2)originChorusEffPos;
            crtran_1.anchoredPosition = (Vector2)originChorusAnimPos;
            // The start height of the bar is the press point above the note bottom plus
            // canvas_Y_Dpi times 0.24, capped at singleHeight; e.g. singleHeight 200 and 260 gives
            // 200. A value at or below crtran height minus crtran y is set to crtran y instead.
            float temp = eventData.y - tran.localPosition.y;
            temp += SimpleSingleton<GlobalManager>.Instance.canvas_Y_Dpi * 0.24f;
            if (temp > SongManager.displayFrame.singleHeight)
            {
                temp = SongManager.displayFrame.singleHeight;
            }
            else if (temp <= (crtran.sizeDelta.y - crtran.anchoredPosition.y))
            {
                temp = crtran.anchoredPosition.y;
            }
            _chorusPos = new Vector2(0, temp+ breakOutY);
            prtran.sizeDelta = new Vector2(prtran.sizeDelta.x, temp);
        }
        else
        {
            // A short note pops from 0.8 to full scale over 0.3 s and hides its normal graphics;
            // TouchRelease at the end releases it in the same call.
            if (noteShort && idx_in_notes == -1)
            {
                gtran.gameObject.SetActive(false);
            }
            // 短音符对于图片部分的操作
            ptran.localScale = Vector3.one * 0.8f;
            ptran.DOScale(Vector3.one, 0.3f);
            normalTran.localPosition = Vector3.right * SongManager.displayFrame.width;
            if (SongManager.instance.SPE != SongPhase.STARTING)
            {
               SongManager.instance.RealTimeRefreshCore(tran.localPosition + Vector3.up * sizeDelta.y, 1, false,false);
            }
        }
        // Clearing propModel means a later SpecialDetect on the side note finds no model to
        // exchange with this one.
        propModel = null;
        SongManager.instance.ReAgain();
        
        SongManager.instance.SetStarState(idx_in_notes, false, false);

        // The successor becomes clickable on press, not on release, so the next note can be
        // pressed while this one is still held.
        TellNextCouldTouchDo(true);
        PlayAbout();
        ClearGuide();
        if (noteShort)
        {
            TouchRelease();
        }
    }
    /// <summary>
    /// Only a long note that is still dragging reacts; once DetectChorus completes the hold it
    /// clears pressDraging, so a later finger-up does nothing.
    /// </summary>
    public void UpAction(PointerEventData eventData)
    {
        if (np != NotePhase.CLICKED)
        {
            return;
        }

        if (pressDraging)
        {
            DetectChorus(prtran.sizeDelta.y, false);
            PlayPs(pressDraging);
            pressDraging = false;
            TouchRelease();
        }
    }

    public void TouchRelease()
    {
        np = NotePhase.PREINVISIBLE;
        TellNextMeRealeaseDo();
    }
    public void PlayAbout()
    {
        // While a side note's press is under 0.1 s old the call returns without clearing
        // playAfterLast, so Update keeps calling until the delay has passed and the sound then
        // plays once.
        if (playAfterLast && Time.realtimeSinceStartup - lastPlayTime < 0.1f)
        {
            return;
        }
        if (idx_in_notes != -1)
        {
            if (!SimpleSingleton<SongRuntimeManager>.Instance.Method_Mp3 && !SimpleSingleton<GlobalManager>.Instance.isMute)
            {
                for (int i = 0; i < noteModel.VerseNames.Length; i++)
                {
                   
                   MonoSingleton<AudioManager>.Instance.PlaySound(noteModel.VerseNames[i], -1);
                }
            }
            if (DownWithChorus != null)
            {
                float scaler = 1;
                // Caps the chorus spread at note height plus a quarter singleHeight; e.g. height
                // 400 and singleHeight 200 give 450, so _chorusPos.y 150 with maxChorusPosY 400
                // (550) gets scaler (450 - 150) / 400 = 0.75.
                if(_chorusPos.y+ maxChorusPosY> sizeDelta.y + SongManager.displayFrame.singleHeight * 0.25f)
                {
                    scaler = (sizeDelta.y + SongManager.displayFrame.singleHeight * 0.25f - _chorusPos.y) / maxChorusPosY;
                }
                DownWithChorus(_chorusPos, scaler);
            }
        }
        playAfterLast = false;
    }
    /// <summary>
    /// Takes over another note's index, end flag and chain callbacks, then rebuilds with propModel
    /// as the verse and no second model, so the same note cannot be exchanged twice.
    /// </summary>
    public void Exchange(int _i_i_n, bool _thisend, Action _tellcb, Action _realeasecb)
    {
        tempNoteData.thisIsEndNote = thisIsEndNote;
        ClearChorus();
        this.idx_in_notes = _i_i_n;
        this.thisIsEndNote = _thisend;
        this.TellNextCouldPlay = _tellcb;
        this.TellNextMeRealease = _realeasecb;
        this.Reset(propModel, null, sizeDelta, fatherNP, baseNoteCnt);
    }
    /// <summary>
    /// With a side note, this note becomes the talker and the side note's sound is delayed. With
    /// idx_sidebyside 2 and a side note holding a second model, the side note takes this note's
    /// index, end flag and callbacks while this note takes the side note's index and end flag.
    /// Returns false when swapped.
    /// </summary>
    bool SpecialDetect()
    {
        // 主要考虑相邻音符联播问题 
        if (idx_sidebyside != 0 && sideNP != null)
        {
            talker = true;
            sideNP.SetLastPlayTime(Time.realtimeSinceStartup);
        }
        if (idx_sidebyside == 2 && sideNP != null
            && !sideNP.isempty && sideNP.propModel!=null)
        {
            bool temp = this.sideNP.thisIsEndNote;
            int tempidx = this.sideNP.idx_in_notes;
            sideNP.Exchange(this.idx_in_notes, this.thisIsEndNote, this.TellNextCouldPlay, this.TellNextMeRealease);
            this.Exchange(tempidx, temp, null, null);
            return false;
        }
        return true;
    }
    public void SetLastPlayTime(float _time)
    {
        // The note that was pressed first keeps its own timing; only its partner gets the delayed
        // replay.
        if (talker) 
        {
            return;
        }
        playAfterLast = true;
        lastPlayTime = _time;
    }
    /// <summary>
    /// y is the bar height, shifted by breakOutY. When it reaches the note height the hold
    /// completes: effects stop, the graphics hide, the bar fills, the note fades out over 0.2 s and
    /// releases.
    /// </summary>
    public void DetectChorus(float y,bool _play)
    {
        y += breakOutY;
        if (y >= sizeDelta.y)
        {
            pressDraging = false;
            PlayPs(pressDraging);
            normalTran.localPosition = Vector3.right * SongManager.displayFrame.width;

            BottomBg.anchoredPosition = Vector2.right * SongManager.displayFrame.width;
            TopBg.anchoredPosition = Vector2.right * SongManager.displayFrame.width;

            crtran.anchoredPosition = Vector3.right * SongManager.displayFrame.width;
            crtran_1.anchoredPosition = Vector2.zero;
            prtran.sizeDelta = new Vector2(prtran.sizeDelta.x, sizeDelta.y);
            cg.DOFade(0, 0.2f);
            TouchRelease();
        }
        // While still dragging, RealTimeRefreshCore runs only on finger-up (_play false); once the
        // drag has ended it passes 1 plus baseNoteCnt.
        if (pressDraging)
        {
            if (!_play)
            {
                SongManager.instance.RealTimeRefreshCore(tran.localPosition + Vector3.up * sizeDelta.y, 1,false,false);
            }
        }
        else
        {
            SongManager.instance.RealTimeRefreshCore(tran.localPosition + Vector3.up * sizeDelta.y, 1+baseNoteCnt,false,true);
        }
        if (SimpleSingleton<SongRuntimeManager>.Instance.Method_Mp3)
        {
            return;
        }
        if (ChorusObjList.Count <= chorusIdx)
        {
            return;
        }
        // At most one chorus is entered per call and chorusIdx only grows, so each chorus fires
        // once as the bar passes it.
        if (ChorusObjList[chorusIdx].attachT.localPosition.y <= y & _play)
        {
            ChorusObjList[chorusIdx].EnterAction();
            PlayChorusAnimation();
            chorusIdx++;
        }
        if (y >= sizeDelta.y)
        {
            // On completion every chorus hears how many were entered and whether any remain.
            UpWithChorus?.Invoke(chorusIdx, ChorusObjList.Count > chorusIdx);
        }
    }
    /// <summary>
    /// The INVISIBLE guard makes repeated calls harmless; the object goes back to the pool under
    /// the key matching its length type.
    /// </summary>
    public void DestroyNoteImage()
    {
        if (np == NotePhase.INVISIBLE)
        {
            return;
        }
        TellNextMeRealease = null;
        TellNextCouldPlay = null;
        ClearChorus();
        ClearGuide();
        this.noteModel = null;
        this.propModel = null;
        np = NotePhase.INVISIBLE;
        lnp = NotePhase.INVISIBLE;
        SongManager.instance.MoveToOtherPlace(tran, cg);
        SingleTPool<GameObjPool>.Instance.Store(noteShort ? "NoteImage" : "NoteLongImage", this.gameObject);
    }
    void ClearChorus()
    {
        // Lets each chorus unbind itself, then drops every delegate and the list so nothing fires
        // into the next life of this pooled note.
        UnBindToChorus?.Invoke();
        UnBindToChorus = null;
        DownWithChorus = null;
        UpWithChorus = null;
        ChorusObjList.Clear();
    }
    public void UnBindCallBack(ChorusPlay _cp)
    {
        UnBindToChorus -= _cp.UnBind;
        UpWithChorus -= _cp.UpFromVerse;
        DownWithChorus -= _cp.DownFromVerse;
    }
    /// <summary>
    /// A guide is shown only on non-empty notes during the guide or guideAfter; it sits half a
    /// sprite height up, and a side-by-side note at x ≤ 0 gets it turned 180 degrees about Y.
    /// </summary>
    void InitGuide()
    {
        if (isempty)
        {
            return;
        }
        if (SongManager.instance.isInGuide || SongManager.instance.guideAfter)
        {
            GuideObj = SingleTPool<GameObjPool>.Instance.New("Guide");
            GuideObj.GetComponent<CanvasGroup>().alpha = 1;
            MyTools.BindChild(tran, GuideObj, new int[3], false);
            GuideObj.transform.localPosition = Vector3.up * SongManager.instance.spriteHeight * 0.5f;
            if (idx_sidebyside != 0)
            {
                GuideObj.transform.localRotation = rtran.anchoredPosition.x > 0 ? Quaternion.Euler(0, 0f, 0f) : Quaternion.Euler(0, 180, 0f);
            }
        }
    }
    void ClearGuide()
    {
        if (GuideObj != null)
        {
            SongManager.instance.MoveToOtherPlace(GuideObj.transform, GuideObj.GetComponent<CanvasGroup>());
            SingleTPool<GameObjPool>.Instance.Store("Guide", GuideObj);
            GuideObj = null;
        }
    }
    public void ErrorAction()
    {
        SongManager.instance.GameOver(SongOverType.OverStep);
    }
    /// <summary>
    /// Marks the end note in both the live flag and the snapshot. If the note is already released
    /// the finish waits start now; otherwise TellNextMeRealeaseDo or LastRealeaseCallBack calls
    /// this again on release.
    /// </summary>
    public void ExteralInvokeFinish()
    {
        thisIsEndNote = true;
        tempNoteData.thisIsEndNote = true;
        if (np == NotePhase.PREINVISIBLE)
        {
            StartCoroutine(AudioPlayFinished());
        }
    }
    /// <summary>
    /// Waits until the hold ends and the note has scrolled past the lower bound before ending the
    /// tutorial song, or asking for the endless pass of any other song. This way the last note
    /// finishes on screen.
    /// </summary>
    IEnumerator AudioPlayFinished()
    {
        // Outside the guide the star state for this index is set before waiting, so it does not
        // depend on the scrolling.
        if (!SongManager.instance.isInGuide)
        {
            SongManager.instance.SetStarState(idx_in_notes, false, true);
        }
        while (pressDraging)
        {
            yield return null;
        }
        while (tran.localPosition.y + sizeDelta.y >= SongManager.displayFrame.BornInY[1])
        {
            yield return null;
        }
        if (SongManager.instance.isInGuide)
            SongManager.instance.GameOver(SongOverType.End);
        else
            SongManager.instance.EndLessAction(true);
    }
    /// <summary>
    /// Handles a press on the background. Only notes still waiting for a press take part; the note
    /// position becomes frame coordinates by adding frameBasePosRelativeLB. A press within the
    /// note's vertical band but outside its width, and outside the side note's width, is reported.
    /// </summary>
    public void ReceivePressRedBroadCast(Vector2 pos)
    {
        if (np == NotePhase.CLICKED || np == NotePhase.PREINVISIBLE || np == NotePhase.INVISIBLE)
        {
            return;
        }
        if (isempty)
        {
            return;
        }
        float bottomY = SongManager.displayFrame.frameBasePosRelativeLB.y + tran.localPosition.y;
        float centerX = SongManager.displayFrame.frameBasePosRelativeLB.x + tran.localPosition.x;
        if (pos.y < (bottomY + sizeDelta.y) && pos.y >= bottomY)
        {
            if (pos.x > centerX + sizeDelta.x * 0.5f || pos.x < centerX - sizeDelta.x * 0.5f)
            {
                if (sideNP != null)
                {
                    centerX = SongManager.displayFrame.frameBasePosRelativeLB.x + sideNP.tran.localPosition.x;
                    if (pos.x > centerX + sideNP.sizeDelta.x * 0.5f || pos.x < centerX - sideNP.sizeDelta.x * 0.5f)
                    {
                        SongManager.instance.BackGroundPressResult(this);
                    }
                }
                else
                {
                    SongManager.instance.BackGroundPressResult(this);
                }
            }
        }
    }
    /// <summary>
    /// In MP3 mode chain callbacks are dropped, and visible notes below startY plus half a sprite
    /// become SPECIAL_INVISIBLE, spawn their successor if needed and raise mp3StartNoteIdx to the
    /// highest such index. Every note then saves its phase in lnp and goes INVISIBLE, which stops
    /// Update and LateUpdate.
    /// </summary>
    public void ReceiveGameOverBroadCast()
    {
        if (SimpleSingleton<SongRuntimeManager>.Instance.Method_Mp3)
        {
            TellNextCouldPlay = null;
            TellNextMeRealease = null;
            haveTellNextCouldDo = false;
            haveTellNextMeRealease = false;
            
            if (np != NotePhase.INVISIBLE && rtran.anchoredPosition.y < SongManager.instance.startY +
                SongManager.instance.spriteHeight * 0.5f)
            {
                np = NotePhase.SPECIAL_INVISIBLE;
                if (!produceNext)
                {
                    produceNext = true;
                    SongManager.instance.DisplayNextNote(this);
                }
                if (SongManager.instance.CheckSongNoteEnd())
                {
                    // When the song has no more notes, EndLessAction is deferred through
                    // MemoryActionInMP3.
                    SongManager.instance.MemoryActionInMP3 = () => SongManager.instance.EndLessAction(true);
                }
                if (SongManager.instance.mp3StartNoteIdx == -1 || SongManager.instance.mp3StartNoteIdx < idx_in_notes)
                {
                    SongManager.instance.mp3StartNoteIdx = idx_in_notes;
                }
                
            }
        }
        upCnt = 0;
        // Only visible notes outside MP3 mode take part in the rewind that MoveUp performs.
        isUp = np != NotePhase.INVISIBLE && !SimpleSingleton<SongRuntimeManager>.Instance.Method_Mp3;
        lnp = np;
        np = NotePhase.INVISIBLE;
        CaluUpAbout();
    }
    /// <summary>
    /// Restores the saved phase. In MP3 mode AssistNP becomes clickable at once without spawning
    /// again, SPECIAL_INVISIBLE notes are pooled, and the rest are re-chained to AssistNP when
    /// their father is gone, then rebuilt through BackOrigin.
    /// </summary>
    public void ReceiveGameContinueBroadCast()
    {
        errorByMe = false;
        np = lnp;
        if (SimpleSingleton<SongRuntimeManager>.Instance.Method_Mp3)
        {
            if (np == NotePhase.INVISIBLE)
            {
                return;
            }
            if(this == SongManager.instance.AssistNP)
            {
                np = NotePhase.COULDCLICK;
                produceNext = true;
                return;
            }
            if(np == NotePhase.SPECIAL_INVISIBLE)
            {
                DestroyNoteImage();
                return;
            }
            if (fatherNP == null || fatherNP.lnp== NotePhase.INVISIBLE || fatherNP.lnp== NotePhase.SPECIAL_INVISIBLE)
            {
                fatherNP = SongManager.instance.AssistNP;
            }
            BackOrigin();
            return;
        }
        if (SongManager.instance.soType == SongOverType.Red
            && isUp && np != NotePhase.INVISIBLE)
        {
            // After a Red game over, rewound notes snap to their error position raised by the
            // shared upLen.
            tran.localPosition = new Vector3(tran.localPosition.x, errorPosY + SongManager.instance.upLen, tran.localPosition.z);
        }
        // The note marked as restart point shows its text once, and startNoteIdx is cleared so no
        // other note shows it.
        if (idx_in_notes == SongManager.instance.startNoteIdx)
        {
            SetTextWhenStart(true);
            SongManager.instance.startNoteIdx = -1;
        }
    }
    public void ReceiveConfirmGameOverBroadCast()
    {
        // np is INVISIBLE after the game-over broadcast; restoring lnp first keeps
        // DestroyNoteImage from returning at its guard.
        np = lnp;
        SetTextWhenStart(false);
        DestroyNoteImage();
        idx_in_notes = 0;
    }
    /// <summary>
    /// Runs only for OverStep: each frame the note moves up by BSpeed for upCnt frames, and the
    /// last step snaps to errorPosY plus upLen. E.g. upLen 100 and BSpeed 30 give 4 steps (120),
    /// snapped to 100; the next frame clears isUp.
    /// </summary>
    public void MoveUp()
    {
        if (SongManager.instance.soType != SongOverType.OverStep)
        {
            return;
        }
        upCnt++;
        if (upCnt > SongManager.instance.upCnt)
        {
            isUp = false;
            return;
        }
        //移动刚越过红线的音符
        tran.localPosition += tran.up * SongManager.instance.BSpeed;
        if (upCnt == SongManager.instance.upCnt)
        {
            tran.localPosition = new Vector3(tran.localPosition.x, errorPosY + SongManager.instance.upLen, tran.localPosition.z);
        }
    }
    public void CaluUpAbout()
    {
        if (lnp == NotePhase.INVISIBLE)
        {
            return;
        }
        // errorPosY is stored for every note that was visible, because MoveUp and the continue
        // handler measure the rewind from it.
        errorPosY = tran.localPosition.y;
        if (SongManager.instance.soType == SongOverType.OverStep)
        {
            // For OverStep only the note that crossed the line shakes, becomes the restart note
            // and sets upLen, the distance from its y up to BornInY[1], and upCnt.
            if (!errorByMe)
            {
                return;
            }
            ShakeAction();
            SongManager.instance.startNoteIdx = idx_in_notes;
            SongManager.instance.upLen = SongManager.displayFrame.BornInY[1] - tran.localPosition.y;
            SongManager.instance.upCnt = Mathf.CeilToInt(SongManager.instance.upLen / SongManager.instance.BSpeed);
        }
        else if (SongManager.instance.soType == SongOverType.Red && lnp == NotePhase.COULDCLICK)
        {
            SongManager.instance.startNoteIdx = idx_in_notes;
            float yOffsetL2Down = tran.localPosition.y - SongManager.displayFrame.BornInY[1];
            float yOffsetL2Up = tran.localPosition.y + sizeDelta.y + SongManager.displayFrame.BornInY[1];
            if (yOffsetL2Down < 0)
            {
                SongManager.instance.upLen = -yOffsetL2Down;
            }
            else if (yOffsetL2Up > 0)
            {
                if (yOffsetL2Up >= yOffsetL2Down)
                {
                    SongManager.instance.upLen = -yOffsetL2Down;
                }
                else
                {
                    SongManager.instance.upLen = -yOffsetL2Up;
                }
            }

        }
    }
    void ShakeAction()
    {
        cg.alpha = 1;
        ShakeAccompany(true);
        // Eight yoyo loops of 0.125 s blink the note for 1 s and end at full alpha, then shakeOver
        // is set.
        cg.DOFade(0, 0.125f)
        .SetLoops(8, LoopType.Yoyo)
        .OnComplete(()=> { SongManager.instance.shakeOver = true; ShakeAccompany(false); });
    }
    void ShakeAccompany(bool _bind)
    {

    }

    bool _preInit;
    /// <summary>
    /// Runs once per component, since pooled notes are reused: it wires touch down and up, the
    /// broadcasts and the background press. It reads noteShort, so UniqueAction must run before the
    /// first Reset.
    /// </summary>
    void PreInit()
    {
        if (_preInit)
        {
            return;
        }
        _preInit = true;
        InitChorusAbout();
        SetChorusEffSize();
        this.touchControl.RegisterCB(DownAction, UpAction);
        SimpleSingleton<SongRuntimeManager>.Instance.RegisterGameOverCB(ReceiveGameOverBroadCast
            , ReceiveConfirmGameOverBroadCast, ReceiveGameContinueBroadCast);
        SongManager.instance.RegisterBackGroundPressCB(ReceivePressRedBroadCast);
        autoOffset = -SongManager.instance.spriteHeight * 0.5f;
        if (!noteShort)
        {
            BottomBg.sizeDelta = new Vector2(SongManager.instance.spriteWidth, SongManager.instance.spriteHeight);
            // A particle system is taken from the pool only when effects are on and none is
            // assigned; it is bound under crtran.
            if (ps == null && SimpleSingleton<GlobalManager>.Instance.useEffect)
            {
                ps = SingleTPool<GameObjPool>.Instance.New<ParticleSystem>("changkuai_2");
                MyTools.BindChild(crtran, ps.gameObject, new int[3], false);
                ps.transform.localRotation = Quaternion.Euler(-90, 0f, 0f);
                ps.transform.localPosition = Vector3.down * 60;
                ps.transform.localScale = Vector3.one * 8.5f;
            }
            
        } 
    }
    public Transform tran;
    public RectTransform rtran;
    public RectTransform crtran;
    public RectTransform crtran_1;
    Animator chorusAnima_1;
    void InitChorusAbout()
    {
        // chorusAnima_1 stays null when crtran_1 is missing.
        if (crtran_1 == null)
        {
            return;
        }
        chorusAnima_1 = crtran_1.GetComponent<Animator>();
    }
    public void PlayChorusAnimation()
    {
        chorusAnima_1.Play($"ChorusAnimationAdvance", -1, 0f);
    }
    /// <summary>
    /// Only long notes with effects enabled use the particles; the position is reset on every call.
    /// </summary>
    public void PlayPs(bool _play)
    {
        if (noteShort)
        {
            return;
        }
        if (!SimpleSingleton<GlobalManager>.Instance.useEffect)
        {
            return;
        }
        ps.transform.localPosition = Vector3.down * 60;
        if (_play)
        {
            ps.Play();
            return;
        }
        ps.Stop();
    }
    public void SetTextWhenStart(bool _display)
    {
        // Only the restart note may show the text, and PopAttachTex runs only when the state
        // changes, so repeated calls do not pop it twice.
        if (_display && idx_in_notes != SongManager.instance.startNoteIdx)
        {
            _display = false;
        }
        if (isTextPlay != _display)
        {
            isTextPlay = _display;
            SongManager.instance.PopAttachTex(this.tran.localPosition + Vector3.up* rtran.sizeDelta.y * 0.5f, _display);
        }
    }
    /// <summary>
    /// Appends text and does nothing when text is off or no Text component is assigned.
    /// </summary>
    public void SetText(string val)
    {
        if (!SongManager.instance.isText)
        {
            return;
        }
        if (tex == null)
        {
            return;
        }
        tex.text += val;
    }
    public void SetTextEmpty()
    {
        if (!SongManager.instance.isText)
        {
            return;
        }
        if (tex == null)
        {
            return;
        }
        tex.text = "";
    }
    /// <summary>
    /// Note size; y is the height used in every top-edge test and in the hold-completion check.
    /// </summary>
    public Vector2 sizeDelta;

    /// <summary>
    /// Nonzero means the note has a side partner; the value 2 also allows the model exchange.
    /// </summary>
    public int idx_sidebyside;
    bool pressDraging = false;
    bool isTextPlay = false;
    /// <summary>
    /// Also set on continue in MP3 mode so AssistNP does not spawn its successor again.
    /// </summary>
    public bool produceNext = false;//用作是否已产生下一个音符的判断
    bool haveTellNextMeRealease = false;
    bool haveTellNextCouldDo = false;
    bool isempty;
    bool isUp;
    bool errorByMe;
    bool playAfterLast;
    /// <summary>
    /// Added to 1 in the RealTimeRefreshCore count once a hold has ended.
    /// </summary>
    int baseNoteCnt;
    float maxChorusPosY;
    float lastPlayTime;
    float autoOffset;
    Vector2 _chorusPos = Vector2.zero;
    Action TellNextMeRealease;
    Action TellNextCouldPlay;

    /// <summary>
    /// True on the note of a side pair that was pressed, so its own sound is not delayed;
    /// OnlyOnceAction clears it.
    /// </summary>
    bool talker;
    int chorusIdx;
    public int idx_in_notes;
    public bool noteShort;
    public bool thisIsEndNote = false;
    float errorPosY = 0;
    /// <summary>
    /// Offset added to the bar height before it is compared with the note height; set in
    /// SetChorusEffSize.
    /// </summary>
    private float breakOutY;
    private Vector3 originChorusEffPos;
    private Vector3 originChorusAnimPos;

    Action UnBindToChorus;
    Action<int,bool> UpWithChorus;
    Action<Vector2, float> DownWithChorus;

    bool _setChorusEffSize;
    /// <summary>
    /// Runs once: scales the chorus effect rect by the width ratio, widens it by 4, and derives
    /// breakOutY; e.g. ratio 1.5 and y 40 give y 60 and breakOutY 60 - 10.5 = 49.5. The scaled
    /// positions are kept so DownAction can restore them.
    /// </summary>
    public void SetChorusEffSize()
    {
        if (_setChorusEffSize)
        {
            return;
        }
        _setChorusEffSize = true;
        if (crtran == null)
        {
            return;
        }
        float widthAdaptiveRate = SongManager.displayFrame.scaleRateToReference.x;
        this.crtran.sizeDelta = this.crtran.sizeDelta * widthAdaptiveRate;
        this.crtran.anchoredPosition = this.crtran.anchoredPosition * widthAdaptiveRate;

        this.crtran.sizeDelta = this.crtran.sizeDelta + Vector2.right * 4;//这里数据改动获得更好反馈效果

        this.breakOutY = this.crtran.anchoredPosition.y- 7 * widthAdaptiveRate;

        if (crtran_1 != null)
        {
            this.crtran_1.anchoredPosition = this.crtran_1.anchoredPosition * widthAdaptiveRate;
            originChorusAnimPos = this.crtran_1.anchoredPosition;
        }

        originChorusEffPos = this.crtran.anchoredPosition;
    }
    /// <summary>
    /// Phases roughly in order of a note's life; SPECIAL_INVISIBLE marks notes frozen by an MP3
    /// game over, which are pooled on continue.
    /// </summary>
    public enum NotePhase
    {
        VISIBLE,               // 0
        NOTCLICK,              // 1
        COULDCLICK,            // 2
        CLICKED,               // 3
        PREINVISIBLE,          // 4
        INVISIBLE,             // 5
        SPECIAL_INVISIBLE,     //特殊情况的INVISIBLE
    }
}
