/*
 * A card in the centre layer that follows an attach transform every LateUpdate. Once its top edge
 * drops to BornInY[1], it returns itself and the attach object to the pool.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CenterCardSet : MonoBehaviour
{
    public RectTransform rtran;
    public RectTransform line;
    public CanvasGroup cg;

    /// <summary>
    /// Index of the attachment this card serves. It is set to -100 on release, so later calls with
    /// the old index do nothing.
    /// </summary>
    private int attachIdx;
    public bool hasParent = false;
    public bool attaching = false;
    public Transform attachT;

    void Start()
    {
        // Sizes the card to SongManager's sprite size and scales the line width by the horizontal
        // reference ratio.
        if(rtran!= null)
          rtran.sizeDelta = new Vector2(SongManager.instance.spriteWidth, SongManager.instance.spriteHeight);
        if(line != null)
          line.sizeDelta = new Vector2(line.sizeDelta.x * SongManager.displayFrame.scaleRateToReference.x, line.sizeDelta.y);
    }

    void LateUpdate()
    {
        if (attaching)
        {
            rtran.position =attachT.position;
            // The top edge is the anchored y plus the height. With a frame height of 1000, the
            // card detaches once its top reaches -500.
            if (rtran.anchoredPosition.y + rtran.sizeDelta.y <= SongManager.displayFrame.BornInY[1])
            {
                SetAttach(attachIdx, false);
            }
        }
    }

    public void SetAttach(int _idx, GameObject _attach)
    {
        if (!hasParent)
        {
            // The card is parented under centerParent only on first use; after that it keeps that
            // parent through pooling.
            hasParent = true;
            MyTools.BindChild(SongManager.instance.centerParent, gameObject);
        }

        attachIdx = _idx;
        attachT = _attach.transform;
        SetAttach(attachIdx, true);
    }

    public void SetAttach(int _idx, bool _attaching)
    {
        // Calls for any other index are ignored.
        if (_idx != attachIdx)
            return;

        attaching = _attaching;

        if (attaching)
        {
            cg.alpha = 1;
        }
        else
        {
            attachIdx = -100;
            SongManager.instance.MoveToOtherPlace(rtran, cg);
            SingleTPool<GameObjPool>.Instance.Store("CenterCard", gameObject);
            SingleTPool<GameObjPool>.Instance.Store("AttachUINull", attachT.gameObject);
        }
    }
}
