/*
 * Rating prompt with three exits. The five-star button plays a click, calls the platform rating
 * request through PlatformManager, records the grade state and closes the view. The other button
 * and the back touch only click and close.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GradeView : MonoBehaviour
{
    public TouchSingleControl tc;
    public StarControl scl;

    public GameObject FiveObj;
    public GameObject AboutObj;

    void Start()
    {

        EventTriggerListener.Get(FiveObj).onClick = FiveAction;
        EventTriggerListener.Get(AboutObj).onClick = AboutAction;

        // Taps on tc close the view without recording a rating.
        tc.Register(BackAction);
    }
    /// <summary>
    /// 评五星
    /// </summary>
    /// <param name="go"></param>
    public void FiveAction(GameObject go)
    {
        SoundController.Instance.PlaySe(SoundController.se_common_click, false);
        SimpleSingleton<PlatformManager>.Instance.OnRateToHuawei();
        SimpleSingleton<DataManager>.Instance.SyncGradeData(0, 2);
        SimpleSingleton<UIManager>.Instance.Close("Prefabs/UI/" + "GradeView");
    }
    public void AboutAction(GameObject go)
    {
        SoundController.Instance.PlaySe(SoundController.se_common_click, false);
        SimpleSingleton<UIManager>.Instance.Close("Prefabs/UI/" + "GradeView");
    }
    public void BackAction(UnityEngine.EventSystems.PointerEventData eventData)
    {
        SoundController.Instance.PlaySe(SoundController.se_common_click, false);
        SimpleSingleton<UIManager>.Instance.Close("Prefabs/UI/" + "GradeView");
    }
}
