/*
 * One section of the settings list, on the object of its SettingBase: a localized title and one
 * row per item below it, made from the section's item view under grid, column rows to a line. The
 * section sets its own height (title plus rows, or the title alone when folded), places its title
 * and grid (children with centred anchors) and then stacks every section under its parent from
 * the parent's centre down, as the list's content is anchored at the view's top with its
 * anchoredPosition.y being the distance scrolled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Localization;

public class LineSongControl : MonoBehaviour
{
    public LocalizationText titleTex;
    public GameObject item;
    public RectTransform grid;
    public int column = 1;
    public Vector2 cellSize = new Vector2(1000, 160);
    public float titleHeight = 120f;
    bool open = true;

    List<UIChildBase> rows = new List<UIChildBase>();
    int rowCnt;

    /// <summary>
    /// _idx is passed as 0 by every setting and is not read.
    /// </summary>
    public void SetData(int _idx, IEnumerable _items, string _title)
    {
        titleTex.keyString = _title;
        rowCnt = 0;
        foreach (object obj in _items)
        {
            if (rowCnt == rows.Count)
            {
                GameObject go = SimpleSingleton<LoadManager>.Instance.LoadObj(grid, item, true);
                go.name = StringBuilderTool.ToString(item.name, "_", rowCnt);
                rows.Add(go.GetComponent<UIChildBase>());
            }
            UIChildBase row = rows[rowCnt];
            row.gameObject.SetActive(true);
            row.idx = rowCnt;
            RectTransform rt = row.transform as RectTransform;
            rt.anchoredPosition = new Vector2((rowCnt % column - (column - 1) * 0.5f) * cellSize.x, -(rowCnt / column + 0.5f) * cellSize.y);
            row.SetData(obj);
            rowCnt++;
        }
        for (int i = rowCnt; i < rows.Count; i++)
        {
            rows[i].gameObject.SetActive(false);
        }
        Layout();
    }

    /// <summary>
    /// Opens or folds the section. No caller asks for a tween, so the change is immediate; _force
    /// lays the list out again even when the state is unchanged.
    /// </summary>
    public void SetLineStateInCheckCatelog(bool _open, bool _tween, bool _force)
    {
        if (open == _open && !_force)
            return;
        open = _open;
        Layout();
    }

    void Layout()
    {
        float gridHeight = Mathf.CeilToInt(rowCnt / (float)column) * cellSize.y;
        grid.gameObject.SetActive(open);
        RectTransform rt = transform as RectTransform;
        rt.sizeDelta = new Vector2(rt.sizeDelta.x, titleHeight + (open ? gridHeight : 0));
        // The title fills the top titleHeight of the section and the rows hang below the grid's
        // centre, which sits at the title's bottom edge.
        RectTransform trt = titleTex.transform as RectTransform;
        trt.anchoredPosition = new Vector2(trt.anchoredPosition.x, (rt.sizeDelta.y - titleHeight) * 0.5f);
        grid.anchoredPosition = new Vector2(grid.anchoredPosition.x, rt.sizeDelta.y * 0.5f - titleHeight);

        RectTransform parent = transform.parent as RectTransform;
        float y = 0;
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            if (!child.gameObject.activeInHierarchy || child.GetComponent<LineSongControl>() == null)
                continue;
            RectTransform crt = child as RectTransform;
            crt.anchoredPosition = new Vector2(crt.anchoredPosition.x, -(y + crt.sizeDelta.y * 0.5f));
            y += crt.sizeDelta.y;
        }
        parent.sizeDelta = new Vector2(parent.sizeDelta.x, y);
    }
}
