/*
 * A full-frame touch catcher behind the notes. While the song is in the PLAYING phase and not
 * auto-displaying, it converts each press to canvas coordinates, remembers it and passes it to
 * registered listeners. When told a press resolved against a note, it snaps the press to a column,
 * shows a red flash shaped like that note and sets SongManager.shakeOver after the flash ends.
 * Game-over events disable its raycasting, and confirm or continue restore it through Reset.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BackNote : MonoBehaviour, IPointerDownHandler
{
    public CanvasGroup redCg;

    private Empty4Raycast _image;
    public Empty4Raycast image
    {
        get
        {
            if(_image == null)
            {
                _image = GetComponent<Empty4Raycast>();
            }
            return _image;
        }
    }

    private RectTransform _rtran;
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

    /// <summary>
    /// Position of the most recent press in canvas space. BackGroundPressResult reads it, so it
    /// refers to the last OnPointerDown.
    /// </summary>
    Vector2 pointerPos;
    Action<Vector2> ReceiveBraodCast;

    void Start()
    {
        // Registered here and removed in OnDestroy with the same three methods, so
        // SongRuntimeManager keeps no callbacks to a destroyed object.
        SimpleSingleton<SongRuntimeManager>.Instance.RegisterGameOverCB(ReceiveGameOverBroadCast, ReceiveConfirmGameOverBroadCast, ReceiveGameContinueBroadCast);
    }

    void OnDestroy()
    {
        SimpleSingleton<SongRuntimeManager>.Instance.UnRegisterGameOverCB(ReceiveGameOverBroadCast, ReceiveConfirmGameOverBroadCast, ReceiveGameContinueBroadCast);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (SongManager.instance.SPE != SongPhase.PLAYING)
            return;

        if (SongManager.instance.isSongAutoDisplay)
            return;

        //添加笔触
        pointerPos = SongManager.instance.ScreenToCanvas(eventData.position);

        BroadCastAction(pointerPos);
    }

    public void Reset()
    {
        // Kills any running flash before hiding it, so a pending OnComplete cannot set shakeOver
        // after the reset.
        redCg.DOKill();
        redCg.alpha = 0;
        rtran.sizeDelta = new Vector2(SongManager.displayFrame.width, SongManager.displayFrame.height);
        transform.localPosition = Vector3.zero;
        SetRaycastState(true);
    }

    //游戏失败监听
    public void ReceiveGameOverBroadCast()
    {
        SetRaycastState(false);
    }

    public void ReceiveConfirmGameOverBroadCast()
    {
        Reset();
    }

    public void ReceiveGameContinueBroadCast()
    {
        Reset();
    }

    public void SetRaycastState(bool state)
    {
        image.raycastTarget = state;
    }

    public void BroadCastAction(Vector2 pos)
    {
        if (ReceiveBraodCast != null)
            ReceiveBraodCast(pos);
    }

    public void RegisterBroadCast(Action<Vector2> _cb)
    {
        ReceiveBraodCast += _cb;
    }


    public void BackGroundPressResult(NotePlay np)
    {
        var bornInX = SongManager.displayFrame.BornInX;
        // The x position is taken relative to the frame base and snapped to the first column
        // centre within half a column. With singleWidth 200, an x of 130 snaps to 100; an x of 0
        // is exactly 100 from both -100 and 100, and -100 wins because it is checked first.
        float _x = pointerPos.x - SongManager.displayFrame.frameBasePosRelativeLB.x;
        //向列看齐
        for (int i = 0; i < bornInX.Length; i++)
        {
            if (Mathf.Abs(_x - bornInX[i]) <= SongManager.displayFrame.singleWidth * 0.5f)
            {
                _x = bornInX[i];
                break;
            }
        }

        StartCoroutine(DelaySetPos(_x,np));
    }

    IEnumerator DelaySetPos(float x, NotePlay np)
    {
        // Waits until the end of the frame, so the note's position after this frame's updates is
        // used.
        yield return new WaitForEndOfFrame();
        rtran.localPosition = new Vector3(x, np.tran.localPosition.y + np.sizeDelta.y * 0.5f, 0);
        rtran.sizeDelta = np.sizeDelta;
        redCg.alpha = 1f;
        // Each fade lasts 0.125 s and loops 8 times as a yoyo, so the flash takes 1 s before
        // shakeOver is set.
        redCg.DOFade(0,0.125f).SetLoops(8, LoopType.Yoyo).OnComplete(()=> { SongManager.instance.shakeOver = true; });
    }
}
