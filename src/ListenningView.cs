/*
 * The one "now listening" animation of the song list. The first use of instance loads its view
 * (Prefabs/UI/ListenningView). ListenAciton(true, ...) moves it onto a row's Listerning transform
 * and starts the bars; ListenAciton(false, ...) and OnlySetCG act only while it sits on that
 * transform, so a stale call from a recycled row leaves the row now playing alone.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class ListenningView : UICommonBase
{
    public const string ViewPath = UIManager.CommonUIPath + "ListenningView";

    static ListenningView _instance;
    public static ListenningView instance
    {
        get
        {
            // Loaded without UIManager: the view lives on the rows and goes when the list is
            // destroyed, and is then loaded again.
            if (_instance == null)
            {
                _instance = SimpleSingleton<LoadManager>.Instance.LoadObj(ViewPath).GetComponent<ListenningView>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Shown for a song still locked, and unlockObj for an owned one.
    /// </summary>
    public GameObject lockObj;
    public GameObject unlockObj;
    public List<Transform> bars = new List<Transform>();

    public void ListenAciton(bool _on, Transform _listerning, bool _lock)
    {
        if (_on)
        {
            MyTools.BindChild(_listerning, gameObject, new int[3], false);
            lockObj.SetActive(_lock);
            unlockObj.SetActive(!_lock);
            cg.alpha = 1;
            for (int i = 0; i < bars.Count; i++)
            {
                bars[i].DOKill(false);
                bars[i].localScale = new Vector3(1f, 0.3f, 1f);
                bars[i].DOScale(Vector3.one, 0.3f + i * 0.1f).SetLoops(-1, LoopType.Yoyo);
            }
        }
        else if (transform.parent == _listerning)
        {
            cg.alpha = 0;
            foreach (Transform bar in bars)
            {
                bar.DOKill(false);
            }
        }
    }

    public void OnlySetCG(Transform _listerning, int _alpha)
    {
        if (transform.parent == _listerning)
            cg.alpha = _alpha;
    }

    void OnDestroy()
    {
        foreach (Transform bar in bars)
        {
            bar.DOKill(false);
        }
    }
}
