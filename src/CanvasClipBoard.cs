/*
 * Reparents transforms under a shared canvas. Init opens that canvas through UIManager on the
 * FlyWord layer the first time it is needed. When the duration is zero or more, a coroutine Task
 * destroys the transform's GameObject after that many seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CanvasClipBoard : MonoBehaviour
{
    public static CanvasClipBoard instance;
    int durTime;
    void Awake()
    {
        instance = this;
    }

    public void SetParent(Transform _t, int dur)
    {
        _t.SetParent(transform);
        // A negative duration skips the timer, so the object stays under the canvas until
        // something else removes it.
        if (dur >= 0)
        {
            new Task(DelayDestory(_t, dur), true);
        }
    }

    #region static 

    /// <summary>
    /// Init runs first so instance exists before SetParent uses it; by default the object is
    /// destroyed after 10 seconds.
    /// </summary>
    public static void Set(Transform _t, int dur = 10)
    {
        Init();
        instance.SetParent(_t, dur);
    }
    public static void Init()
    {
        if (instance == null)
        {
            instance = SimpleSingleton<UIManager>.Instance.Open<CanvasClipBoard>("Prefabs/UI/" + "CanvasClipBoard", EUILayer.FlyWord);
        }

    }

    #endregion
    IEnumerator DelayDestory(Transform _t, int dur)
    {
        yield return new WaitForSeconds(dur);
        Destroy(_t.gameObject);
    }
}
