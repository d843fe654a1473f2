/*
 * Overrides EventTrigger's handlers to log each pointer, drag, drop, select and cancel event,
 * giving the object name and the event name. Drag, drop, down, up and click log the object hit
 * when the press began. Enter and exit log the hovered object, and select and cancel log the
 * selected one. Move events are ignored.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class test2 : EventTrigger {
    public override void OnBeginDrag(PointerEventData eventData)
    {
        // pointerPressRaycast holds the raycast taken at the moment of pressing, so during a drag
        // this names the object first pressed, not the one now under the pointer.
        Debug.Log(eventData.pointerPressRaycast.gameObject.name + "   OnBeginDrag");

    }
    public override void OnDrag(PointerEventData eventData)
    {

        Debug.Log(eventData.pointerPressRaycast.gameObject.name + "   OnDrag");

    }
    public override void OnEndDrag(PointerEventData eventData)
    {
        Debug.Log(eventData.pointerPressRaycast.gameObject.name + "   OnEndDrag");

    }
    public override void OnDrop(PointerEventData eventData)
    {
        Debug.Log(eventData.pointerPressRaycast.gameObject.name + "   OnDrop");

    }
    public override void OnPointerDown(PointerEventData eventData)
    {
        Debug.Log(eventData.pointerPressRaycast.gameObject.name + "   OnPointerDown");
    }
    public override void OnPointerUp(PointerEventData eventData)
    {
        Debug.Log(eventData.pointerPressRaycast.gameObject.name + "   OnPointerUp");
    }
    public override void OnPointerClick(PointerEventData eventData)
    {
        Debug.Log(eventData.pointerPressRaycast.gameObject.name + "    OnPointerClick");
    }
    public override void OnPointerEnter(PointerEventData eventData)
    {
        Debug.Log(eventData.pointerEnter.gameObject.name+ "   OnPointerEnter");
    }
    public override void OnPointerExit(PointerEventData eventData)
    {
        Debug.Log(eventData.pointerEnter.gameObject.name + "    OnPointerExit");
    }
    public override void OnMove(AxisEventData eventData)
    {
    }
    public override void OnCancel(BaseEventData eventData)
    {
        Debug.Log(eventData.selectedObject.name + "   OnCancel");
    }
    public override void OnSelect(BaseEventData eventData)
    {
        Debug.Log(eventData.selectedObject.name + "   OnSelect");
    }


}
