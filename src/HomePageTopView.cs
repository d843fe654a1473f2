/*
 * Top bar showing stars, gold and a third counter. On Start it subscribes to DataManager's
 * currency event and fills in the current totals, and it unsubscribes in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class HomePageTopView : UIBase
{
    public Text starText;
    public Text goldText;
    public Text powerText;
    public GameObject GoldAdd;

    public Transform starPos;
    public Transform goldPos;

    public override void Start()
    {
        base.Start();

        SimpleSingleton<DataManager>.Instance.RegisterPGSCallBack(RealRefreshData);
        RealRefreshData(2, SimpleSingleton<DataManager>.Instance.StarCnt);
        RealRefreshData(1, SimpleSingleton<DataManager>.Instance.GoldCnt);
        if (GoldAdd != null)
        {
            // GoldAdd is optional; when present, its clicks go to AddGoldAction.
            EventTriggerListener.Get(GoldAdd).onClick = AddGoldAction;
        }
    }

    public void RealRefreshData(int _type, int _cnt)
    {
        // Type 1 is gold, 2 is stars and 3 goes to powerText; other types are ignored.
        if (_type == 1)
        {
            goldText.text = _cnt.ToString();
        }
        else if (_type == 2)
        {
            starText.text = _cnt.ToString();
        }
        else if (_type == 3)
        {
            powerText.text = _cnt.ToString();
        }
    }

    void OnDestroy()
    {
            // Without this, the singleton would keep calling into a destroyed view.
            SimpleSingleton<DataManager>.Instance.UnRegisterPGSCallBack(RealRefreshData);
    }

    public void AddGoldAction(GameObject go)
    {

    }

}
