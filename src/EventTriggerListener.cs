/*
 * Click listener for a plain UI object: Get returns the object's one listener, adding it on first
 * use, and a pointer click on the object calls onClick with the object.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class EventTriggerListener : MonoBehaviour, IPointerClickHandler
{
    public delegate void VoidDelegate(GameObject go);
    public VoidDelegate onClick;

    public static EventTriggerListener Get(GameObject _go)
    {
        EventTriggerListener listener = _go.GetComponent<EventTriggerListener>();
        if (listener == null)
        {
            listener = _go.AddComponent<EventTriggerListener>();
        }
        return listener;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (onClick != null)
            onClick(gameObject);
    }
}
