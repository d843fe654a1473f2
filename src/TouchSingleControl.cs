/*
 * Forwards pointer clicks to the single callback given to Register, which replaces any earlier
 * one; pointer down is received and ignored.
 */
using UnityEngine;
using System;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class TouchSingleControl : MonoBehaviour, IPointerClickHandler, IPointerDownHandler
{

    private Action<PointerEventData> fOnPointerClick;


    public void Register(Action<PointerEventData> _OnPointerClick)
    {
        fOnPointerClick = _OnPointerClick;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (fOnPointerClick != null)
            fOnPointerClick(eventData);
    }

    public void OnPointerDown(PointerEventData eventData)
    {


    }

}
