/*
 * Shows one top tab in the song list and reports taps on it to the owning list through
 * PointBroadCast. SetData assigns its key and callback, Select switches its highlight, and taps on
 * an already selected tab are ignored.
 */
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public class SongTagControl : MonoBehaviour
{
    public Image image;
    public SpriteAtlas sa;
    public CanvasGroup cg;
    public int key_idx;
    public string key;
    bool isSelect;

    public TouchSingleControl tsc;
    public Action<int> PointBroadCast;
    void Start()
    {
        Init();
    }

    public void SetData(int _idx, string _content, Action<int> _cb)
    {
        key_idx = _idx;
        key = _content;
        PointBroadCast = _cb;
    }

    /// <summary>
    /// Calls Init because Select can run before Start; only the CanvasGroup alpha shows the
    /// selection.
    /// </summary>
    public void Select(bool _select)
    {
        Init();
        isSelect = _select;
        cg.alpha = _select ? 1 : 0;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        SoundController.Instance.PlaySe(SoundController.se_common_click);
        // The click sound plays even when the tab is already selected, but no callback runs.
        if (isSelect)
            return;
        PointBroadCast(key_idx);
    }

    /// <summary>
    /// Registers the tap handler once, whichever of Start or Select comes first.
    /// </summary>
    private void Init()
    {
        if (_init)
            return;
        _init = true;
        tsc.Register(OnPointerClick);
    }

    private bool _init;
}
