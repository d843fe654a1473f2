/*
 * Tap marker layer. The first use of instance opens its view (PathManager.SingleGuide) through
 * UIManager under the end root; SetPos shows a finger mark (PathManager.SingleFinger) at the
 * touched point, which grows and fades out over dur seconds and is then kept for the next tap.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class SingleGuideControl : MonoBehaviour
{
    static SingleGuideControl _instance;
    public static SingleGuideControl instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = SimpleSingleton<UIManager>.Instance.Open<SingleGuideControl>(PathManager.SingleGuide, EUILayer.Guide, ParentRoot.FindParent(ParentRoot.RootType.EndParentRoot));
            }
            return _instance;
        }
    }

    float dur = 0.4f;

    List<GameObject> freeFingers = new List<GameObject>();

    /// <summary>
    /// _pos is a screen point or a world position; the canvas is laid over the screen one to one.
    /// </summary>
    public void SetPos(Vector3 _pos)
    {
        GameObject finger;
        if (freeFingers.Count > 0)
        {
            finger = freeFingers[0];
            freeFingers.RemoveAt(0);
        }
        else
        {
            finger = SimpleSingleton<LoadManager>.Instance.LoadObj(transform, PathManager.SingleFinger);
        }
        finger.SetActive(true);
        finger.transform.position = _pos;
        finger.transform.SetAsLastSibling();
        finger.transform.localScale = Vector3.one * 0.5f;
        CanvasGroup fcg = finger.GetComponent<CanvasGroup>();
        fcg.alpha = 1;
        Sequence seq = DOTween.Sequence();
        seq.Append(finger.transform.DOScale(Vector3.one, dur));
        seq.Join(fcg.DOFade(0f, dur));
        seq.OnComplete(delegate ()
        {
            finger.SetActive(false);
            freeFingers.Add(finger);
        });
    }
}
