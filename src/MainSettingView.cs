/*
 * Settings screen. On Start it hides each section marked not useable and refreshes the rest, then
 * rebuilds the content layout. OnlyPop and AllPop set the line state of each useable section's
 * LineSongControl. Taps on the background play a sound and move the guide pointer, and drags go to
 * the ScrollRect.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MainSettingView : UIBase
{
    public GameObject Line;
    public GameObject Grid;
    public Transform Content;

    public SettingBase[] settings;


    public ScrollRect scrollRect;
    public TouchControl2 touchControl;

    void Start()
    {
        base.Start();
        foreach (SettingBase setting in settings)
        {
            if (setting.useable == false)
            {
                setting.gameObject.SetActive(false);
            }
            else
            {
                setting.Refresh();
            }
        }

        // Rebuilding now makes the content size match the rows that Refresh just added, before the
        // ScrollRect uses it.
        LayoutRebuilder.ForceRebuildLayoutImmediate(Content as RectTransform);
        touchControl.Register(OnPointerClick, OnBeginDrag, OnDrag, OnEndDrag);
    }
    public void OnlyPop(bool _restrength)
    {
        int i = 0;
        foreach (SettingBase setting in settings)
        {
            if (setting.useable)
            {
                // The first useable section gets false as the first argument and every later one
                // gets true. i counts only useable sections, so hidden ones do not change which
                // section is first.
                setting.GetComponent<LineSongControl>().SetLineStateInCheckCatelog(i == 0 ? false : true, false, true);
                i++;
            }
        }
        if (_restrength) scrollRect.content.anchoredPosition = new Vector2(scrollRect.content.anchoredPosition.x, -140);
    }
    public void AllPop()
    {
        foreach (SettingBase setting in settings)
        {
            if (setting.useable)
            {
                setting.GetComponent<LineSongControl>().SetLineStateInCheckCatelog(true, false, false);
            }
        }
    }
    public void OnPointerClick(PointerEventData eventData)
    {
        SoundController.Instance.PlayPoint();
        SingleGuideControl.instance.SetPos(eventData.position);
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
