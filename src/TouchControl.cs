/*
 * Forwards pointer down and up on an Empty4Raycast hit area to the callbacks set by RegisterCB,
 * which replaces any earlier pair.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TouchControl : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    private Empty4Raycast _image;
    private Action<Vector3> downCB;
    private Action<PointerEventData> upCB;

    public Empty4Raycast image
    {
        get
        {
            if (_image == null)
            {
                _image = GetComponent<Empty4Raycast>();
            }
            return _image;
        }
    }

    void Start()
    {
        if (image != null)
        {
            // The hit area moves down by half a sprite height and is sized to 1.5 sprite widths by
            // 2 sprite heights, from SongManager's sprite size.
            image.transform.localPosition = new Vector3(0, -SongManager.instance.spriteHeight * 0.5f, 0);
            image.rectTransform.sizeDelta = new Vector2(((float)SongManager.instance.spriteWidth) * 1.5f, SongManager.instance.spriteHeight * 2);
        }
    }

    public void RegisterCB(Action<Vector3> _downcb, Action<PointerEventData> _upcb)
    {
        downCB = _downcb;
        upCB = _upcb;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (downCB != null)
        {
            // The screen position is scaled per axis by RectToScreenScaleFactor and offset by
            // frameBasePosRelativeLB, so the down callback gets a frame-relative point, while the
            // up callback gets the raw event.
            Vector3 pos = new Vector3(eventData.position.x * SongManager.displayFrame.RectToScreenScaleFactor[0], eventData.position.y * SongManager.displayFrame.RectToScreenScaleFactor[1], 0f) - SongManager.displayFrame.frameBasePosRelativeLB;
            downCB(pos);
        }
    }
    public void OnPointerUp(PointerEventData eventData)
    {
        if (upCB != null)
            upCB(eventData);
    }
}
