/*
 * Drives the song list screen: top tabs, one recycled list (UILoop1) and scrolling back to the
 * last played song. Start builds SongListManager's categories, binds the tabs to its keys and
 * selects the saved or first key. OnSelect and the manager's refresh callback both end in Refresh,
 * which pushes the selected category's songs into the list. On the tab the last song was played
 * from, Refresh also runs DelayMoveTo. Refresh reads the category's refresh and reset flags and
 * sets both back to true afterward.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SongListControl : UIBase
{
    public ScrollRect scrollRect;
    public Dictionary<int, TypeSongCls> customDic = new Dictionary<int, TypeSongCls>();
    /// <summary>
    /// Each tab's sprite name prefix, matched by index to TopTagList.
    /// </summary>
    Dictionary<int, GameObject> TypeToSingleListDic = new Dictionary<int, GameObject>();
    public List<SongTagControl> TopTagList = new List<SongTagControl>();

    string[] keyarray = {
        "sy_bt_7_",
        "sy_bt_8_",
        "sy_bt_9_",
        "sy_bt_10_"
    };
    public TouchControl2 touchControl;

    public RectTransform Content;
    public RectTransform TopContent;
    public UILoop1 lp;
    public int key_idx = 0;
	public override void Start()
	{
        base.Start();
        SimpleSingleton<SongListManager>.Instance.Init();
        List<int> _list = SimpleSingleton<SongListManager>.Instance.GetKeyArr(TopTagList.Count);
        // A lastKey of -1 means no song was played from this screen, so the first key is selected.
        key_idx = SimpleSingleton<SongListManager>.Instance.lastKey == -1 ? _list[0] : SimpleSingleton<SongListManager>.Instance.lastKey;
        for (int i = 0; i < TopTagList.Count; ++i)
        {
            TopTagList[i].SetData(_list[i], keyarray[i], OnSelect);
        }
        OnSelect(key_idx);

        SimpleSingleton<SongListManager>.Instance.RegisterSongListCallBack(RealRefresh);

        touchControl.Register(OnPointerClick, OnBeginDrag, OnDrag, OnEndDrag);
    }

    /// <summary>
    /// Clearing the manager's categories makes the next Init rebuild them from current data.
    /// </summary>
    void OnDestroy()
    {
        SimpleSingleton<SongListManager>.Instance.Clear();
        SimpleSingleton<SongListManager>.Instance.UnRegisterSongListCallBack(RealRefresh);
    }

    /// <summary>
    /// Called by SongListManager when the collection changes. On other tabs the list is not
    /// rebuilt. On the collection tab (100) it is rebuilt with reset false. Refresh then sets both
    /// flags back to true.
    /// </summary>
    public void RealRefresh(bool _force)
    {
        if (key_idx != 100)
            SimpleSingleton<SongListManager>.Instance.customDic[key_idx].refresh = false;
        else
            SimpleSingleton<SongListManager>.Instance.customDic[key_idx].reset = false;
        Refresh(_force);
    }

    public void Refresh(bool _force)
    {
        TypeSongCls tsc = SimpleSingleton<SongListManager>.Instance.customDic[key_idx];
        Debug.Log("tsc.list.Count : "+tsc.list.Count);
        if (tsc.refresh)
        {
            scrollRect.StopMovement();
            lp.ExteralData(key_idx);
            lp.Data(tsc.list, tsc.reset);
            lp.updateItemFromExternal();
            LayoutRebuilder.ForceRebuildLayoutImmediate(Content);
        }
        // The coroutine was started by name, so it must be stopped by the same name, before a new
        // one starts.
        StopCoroutine("DelayMoveTo");
        // The last played song is looked for only on the tab it was played from, its list.
        if (SimpleSingleton<SongListManager>.Instance.lastKey == key_idx)
        {
            StartCoroutine("DelayMoveTo", SimpleSingleton<SongListManager>.Instance.lastKey);
        }
        else
        {
            // Without a scroll target the loading flag is released at once; otherwise DelayMoveTo
            // releases it when centering ends.
            SimpleSingleton<CusSceneManager>.Instance.isLoading = false;
        }
        tsc.refresh = true;
        tsc.reset = true;
    }

    /// <summary>
    /// Steps the content 100 units per frame until the row of the last played song has been created
    /// by the recycled list; Refresh runs it only on that song's tab and stops it on another.
    /// </summary>
    System.Collections.IEnumerator DelayMoveTo(int _key)
    {
        // After three frames without a target row, content y is 300.
        float _val = 0;
        while (SimpleSingleton<SongListManager>.Instance.lastTarget == null)
        {
            _val += 100f;
            Content.anchoredPosition = Vector2.up * _val;
            yield return null;
        }

        lp.CenterToSelected(SimpleSingleton<SongListManager>.Instance.lastTarget);

        while (lp._moving)
        {
            yield return null;
        }
        SimpleSingleton<SongListManager>.Instance.lastTarget = null;
        SimpleSingleton<CusSceneManager>.Instance.isLoading = false;
        // The target is consumed, so later visits open at the first key.
        SimpleSingleton<SongListManager>.Instance.lastKey = -1;
    }

    /// <summary>
    /// Uses this component's own customDic, not the manager's; unknown types are ignored.
    /// </summary>
    public void ShrinkCallBack(int _type, bool _shrink)
    {
        if (customDic == null || !customDic.ContainsKey(_type))
            return;
        customDic[_type].shrink = _shrink;
    }

    /// <summary>
    /// Stops any preview, highlights only the tab whose key matches, then redraws.
    /// </summary>
    public void OnSelect(int _idx)
    {
        AutoPlaySongControl.Stop();
        key_idx = _idx;

        foreach (SongTagControl item in TopTagList)
        {
            item.Select(_idx == item.key_idx);
        }
        Refresh(true);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        SingleGuideControl.instance.SetPos(eventData.position);
        SoundController.Instance.PlayPoint();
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
}
