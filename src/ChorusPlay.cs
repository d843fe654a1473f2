/*
 * A pooled chorus marker for one note. Reset loads it with sound names and timing, DownFromVerse
 * rescales and positions it and starts its timer, and UpFromVerse can start the timer directly.
 * When the timer fires in LateUpdate, the sounds play and UnBind returns the marker and its attach
 * object to the pool. UnBind also runs once a following marker drops below MinYInFrame, but
 * pooling waits while the timer is still running.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

public class ChorusPlay : MonoBehaviour
{
    private string[] ChorusNames;
    private bool isShort;
    private float sPlayTime;

    private int idx = 0;
    private Vector3 pos;
    private Vector2 maxSizeDelta;

    public Transform tran;
    public CanvasGroup cg;
    public int attachIdx;
    public bool attaching = false;
    public bool hasParent = false;
    public Transform attachT;
    private Action<ChorusPlay> UnBindCB;

    public RectTransform rtran;

    private CustomTimer _cTimer;
    public CustomTimer cTimer
    {
        get
        {
            if(_cTimer == null)
            {
                _cTimer = new CustomTimer(false);
            }
            return _cTimer;
        }
    }

    void Start()
    {
        tran = transform;
    }

    void LateUpdate()
    {
        // The timer is checked before following the attach transform, so a timer that fired this
        // frame plays and unbinds first.
        if (cTimer.isToTime)
        {
            cTimer.SetTimingState(false);
            EnterAction();
        }

        if (attaching)
        {
            tran.position = attachT.position;

            if (rtran.anchoredPosition.y <= SongManager.displayFrame.MinYInFrame)
            {
                // While the timer is still running, the marker is left alone; EnterAction unbinds
                // it once the sounds play.
                if(!cTimer.isTiming)
                   UnBind();

                return;
            }
        }
    }

    public void Reset(NotePlay _np, string _chorus, float _time, Vector3 _pos, int _idx, GameObject _attach)
    {
        if (!hasParent)
        {
            hasParent = true;
            MyTools.BindChild(SongManager.instance.OverCanvas, gameObject);
        }

        idx = _idx;
        pos = _pos;
        sPlayTime = _time;
        isShort = _np.noteShort;
        maxSizeDelta = _np.sizeDelta;
        // Sounds joined by '&' are played together.
        ChorusNames = _chorus.Split('&');
        attaching = false;
        attachT = _attach.transform;
        attachIdx = _np.idx_in_notes;
        UnBindCB = _np.UnBindCallBack;
        // Re-arms the UnBind guard for this use of the pooled object.
        haveUnRegister = false;
        cg.alpha = 0;
    }

    bool haveUnRegister = false;
    public void UnBind()
    {
        attaching = false;

        // The guard makes UnBindCB and the move run once per use, even though both LateUpdate and
        // EnterAction can call UnBind.
        if (!haveUnRegister)
        {
            haveUnRegister = true;
            UnBindCB(this);
            SongManager.instance.MoveToOtherPlace(tran, cg);
        }

        // Pooling is deferred while the timer runs; EnterAction calls UnBind again after it fires.
        if (cTimer.isTiming)
            return;

        SingleTPool<GameObjPool>.Instance.Store("Chorus", gameObject);
        SingleTPool<GameObjPool>.Instance.Store("AttachUINull", attachT.gameObject);
    }

    public void EnterAction()
    {
        //play音乐
        if (ChorusNames.Length > 0)
        {
            // When muted, no sounds play, but the marker still unbinds.
            if (!SimpleSingleton<GlobalManager>.Instance.isMute)
            {
                for (int j = 0; j < ChorusNames.Length; j++)
                {
                    if (!string.IsNullOrEmpty(ChorusNames[j]))
                    {
                        MonoSingleton<AudioManager>.Instance.PlaySound(ChorusNames[j]);
                    }
                }
            }

            UnBind();
            return;
        }
    }

    public void DownFromVerse(Vector2 _ppos,float _rate)
    {
        // For example, a rate of 2 turns a time of 0.3 into 0.6, and with a pos.y of 50 and a
        // _ppos.y of 100 the new y is 200.
        sPlayTime *= _rate;

        //位置重计算
        pos = new Vector3(pos.x, _rate * pos.y + _ppos.y, pos.z);

        if (!isShort)
        {
            attaching = true;

            // The marker is shown only within [_ppos.y, maxSizeDelta.y). Otherwise it is placed
            // one frame width to the right.
            if (pos.y < maxSizeDelta.y && pos.y >= _ppos.y)
            {
                cg.alpha = 1;
                attachT.localPosition = pos;
            }
            else
                attachT.localPosition = pos + Vector3.right * SongManager.displayFrame.width;
        }

        PlayChorous(isShort);
    }

    public void UpFromVerse(int _idx,bool _play)
    {
        // The timer starts only when _play is true and this marker's index is at or after _idx.
        if (_play && idx >= _idx)
        {
            cTimer.SetTimingState(true);
        }
    }

    public void PlayChorous(bool _auto)
    {
        // DownFromVerse passes isShort as the third argument.
        cTimer.SetTime(sPlayTime, SimpleSingleton<GlobalManager>.Instance.ConstFrameCnt, _auto);
    }
}
