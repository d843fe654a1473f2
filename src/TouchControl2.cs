/*
 * Routes EventTrigger pointer and drag events to callbacks given through two independent Register
 * overloads, one for click and the three drag phases, one for down and up. Each callback has a
 * flag that records whether it was non-null, and each handler returns early when its flag is
 * false.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class TouchControl2 : EventTrigger
{
    private Action<PointerEventData> fOnPointerClick;
    private Action<PointerEventData> fOnBeginDrag;
    private Action<PointerEventData> fOnDrag;
    private Action<PointerEventData> fOnEndDrag;
    private Action<PointerEventData> fOnPointerDown;
    private Action<PointerEventData> fOnPointerUp;
    /// <summary>
    /// Cleared by OnBeginDrag and set again by OnEndDrag, so a click arriving while a drag is under
    /// way is dropped.
    /// </summary>
    private bool clickvisiable = true;
    private bool _click = false;
    private bool _bdrag = false;
    private bool _drag = false;
    private bool _edrag = false;
    private bool _down = false;
    private bool _up = false;

    /// <summary>
    /// Calling an overload again replaces its callbacks and flags; passing null turns that event
    /// off.
    /// </summary>
    public void Register(Action<PointerEventData> _OnPointerClick, Action<PointerEventData> _OnBeginDrag, Action<PointerEventData> _OnDrag, Action<PointerEventData> _OnEndDrag)
    {
        fOnPointerClick = _OnPointerClick;
        fOnBeginDrag = _OnBeginDrag;
        fOnDrag = _OnDrag;
        fOnEndDrag = _OnEndDrag;

        _click = _OnPointerClick != null;
        _bdrag = _OnBeginDrag != null;
        _drag = _OnDrag != null;
        _edrag = _OnEndDrag != null;
    }

    public void Register(Action<PointerEventData> _OnPointerDown, Action<PointerEventData> _OnPointerUp)
    {
        _down = _OnPointerDown != null;
        _up = _OnPointerUp != null;
        fOnPointerDown = _OnPointerDown;
        fOnPointerUp = _OnPointerUp;
    }
    /// <summary>
    /// The overrides do not call the base EventTrigger methods, so entries in this component's own
    /// trigger list are not run for these events.
    /// </summary>
    public override void OnPointerClick(PointerEventData eventData)
    {
        if (!clickvisiable)
            return;
        if (!_click)
            return;
        fOnPointerClick(eventData);
    }

    public override void OnBeginDrag(PointerEventData eventData)
    {
        clickvisiable = false;
        if (!_bdrag)
            return;
        fOnBeginDrag(eventData);
    }
    public override void OnDrag(PointerEventData eventData)
    {
        if (!_drag)
            return;
        fOnDrag(eventData);
    }
    public override void OnEndDrag(PointerEventData eventData)
    {
        clickvisiable = true;
        if (!_edrag)
            return;
        fOnEndDrag(eventData);
    }


    public override void OnPointerDown(PointerEventData eventData)
    {
        if (!_down)
            return;
        fOnPointerDown(eventData);
    }
    public override void OnPointerUp(PointerEventData eventData)
    {
        if (!_up)
            return;
        fOnPointerUp(eventData);
    }

}
