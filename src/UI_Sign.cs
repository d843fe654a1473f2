/*
 * Shows seven check-in day items from the stored day count. On claim, it plays the current day's
 * item, credits that day's coin reward, records the check-in, and closes half a second after the
 * item calls back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UI_Sign : UIBase
{
    public Text tex;
    public List<SignItem> SignList = new List<SignItem>();
    int[] RewardValues = new int[] { 50, 100, 200, 250, 400, 500, 800 };

    int day = 0;

    private void Start()
    {
        day = SimpleSingleton<DataManager>.Instance.SND.day;
        //day 相关
        for (int i = 0; i < SignList.Count; i++)
        {
            // Items before the current day are marked claimed; for day 3, indexes 0 and 1 pass
            // true. RewardValues has seven entries, so SignList must not hold more than seven
            // items.
            SignList[i].Refresh(i < day - 1, day, RewardValues[i]);
        }
    }

    public void ReceiveAction()
    {
        if (SimpleSingleton<DataManager>.Instance.IsSign)
        {
            return;
        }
        if (day > 0 && day <= SignList.Count)
        {
            SignList[day - 1].Display(CloseSelf);

            SimpleSingleton<DataManager>.Instance.SyncGoldStar(RewardValues[day - 1], 1);

        }
        // The check-in is recorded even when day is outside 1..SignList.Count and no reward is
        // given.
        SimpleSingleton<DataManager>.Instance.SyncSign();
    }


    public void CloseSelf()
    {
        StartCoroutine(DelayClose());
    }

    System.Collections.IEnumerator DelayClose()
    {
        yield return new WaitForSeconds(0.5f);
        UIManager.Instance.Close(UIManager.CommonUIPath + "UI_Sign");
    }
}
