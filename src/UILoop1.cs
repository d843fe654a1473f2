/*
 * Vertical recycled list of a ScrollRect. The content is anchored at the view's top with its pivot
 * there, and its anchoredPosition.y is how far the list has scrolled from the top; rows are anchored
 * at the content's top, itemHeight apart, so row idx sits at y = -(idx + 0.5) * itemHeight. Only the
 * rows that fit in the view plus one are made, from the item prefab at itemPath under the content;
 * as the content moves each row takes the data index that now falls on it, and a row that leaves
 * gets ExteralDestory.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class UILoop1 : MonoBehaviour
{
    public RectTransform content;
    public string itemPath = PathManager.SongItemPath;
    public float itemHeight = 200f;
    /// <summary>
    /// True while CenterToSelected moves the content.
    /// </summary>
    public bool _moving;

    List<UIChildBase> items = new List<UIChildBase>();
    IList datas = new List<object>();
    int exteralKey;

    RectTransform view
    {
        get { return transform as RectTransform; }
    }

    public void ExteralData(int _key)
    {
        exteralKey = _key;
        foreach (UIChildBase item in items)
        {
            item.SetExteralData(_key);
        }
    }

    /// <summary>
    /// The content's height follows the data, so the ScrollRect stops at the last row; a reset
    /// goes back to the top.
    /// </summary>
    public void Data(IList _datas, bool _reset)
    {
        datas = _datas;
        content.sizeDelta = new Vector2(content.sizeDelta.x, _datas.Count * itemHeight);
        if (_reset)
        {
            content.DOKill(false);
            _moving = false;
            content.anchoredPosition = new Vector2(content.anchoredPosition.x, 0);
        }
    }

    /// <summary>
    /// Every row in view takes its data again, even when its index is unchanged.
    /// </summary>
    public void updateItemFromExternal()
    {
        RefreshItems(true);
    }

    void LateUpdate()
    {
        RefreshItems(false);
    }

    void RefreshItems(bool _all)
    {
        int cnt = Mathf.CeilToInt(view.rect.height / itemHeight) + 1;
        while (items.Count < cnt)
        {
            items.Add(NewItem());
        }
        int first = Mathf.Max(0, (int)System.Math.Floor(content.anchoredPosition.y / itemHeight));
        for (int i = 0; i < items.Count; i++)
        {
            // Row i shows the index in [first, first + Count) that equals i modulo Count, so a move
            // of one row changes one row only.
            int idx = first + ((i - first) % items.Count + items.Count) % items.Count;
            UIChildBase item = items[i];
            if (idx >= datas.Count)
            {
                if (item.idx != -1)
                {
                    item.ExteralDestory();
                    item.idx = -1;
                    item.gameObject.SetActive(false);
                }
                continue;
            }
            if (item.idx == idx && !_all)
                continue;
            if (item.idx != idx && item.idx != -1)
                item.ExteralDestory();
            item.idx = idx;
            item.gameObject.SetActive(true);
            RectTransform rt = item.transform as RectTransform;
            rt.anchoredPosition = new Vector2(0, -(idx + 0.5f) * itemHeight);
            item.SetData(datas[idx]);
        }
    }

    UIChildBase NewItem()
    {
        GameObject go = SimpleSingleton<LoadManager>.Instance.LoadObj(content, itemPath, null, false);
        go.name = StringBuilderTool.ToString(System.IO.Path.GetFileName(itemPath), "_", items.Count);
        UIChildBase item = go.GetComponent<UIChildBase>();
        item.idx = -1;
        item.SetExteralData(exteralKey);
        return item;
    }

    /// <summary>
    /// Scrolls so that the row's centre comes to the middle of the view, within the list's ends.
    /// </summary>
    public void CenterToSelected(GameObject _row)
    {
        int idx = _row.GetComponent<UIChildBase>().idx;
        float max = Mathf.Max(0f, datas.Count * itemHeight - view.rect.height);
        float y = Mathf.Clamp((idx + 0.5f) * itemHeight - view.rect.height * 0.5f, 0f, max);
        _moving = true;
        content.DOKill(false);
        content.DOAnchorPos(new Vector2(content.anchoredPosition.x, y), 0.3f).OnComplete(delegate ()
        {
            _moving = false;
        });
    }
}
