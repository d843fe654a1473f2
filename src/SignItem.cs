/*
 * One day of the daily sign-in: the coins it gives, a mark once it is claimed and a highlight when
 * it is today. Display plays the claim on today's item and then calls back.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SignItem : MonoBehaviour
{
    /// <summary>
    /// The streak day this item stands for, 1 to 7.
    /// </summary>
    public int itemDay;
    public Text rewardTex;
    public GameObject claimedObj;
    public GameObject todayObj;

    public void Refresh(bool _claimed, int _day, int _reward)
    {
        rewardTex.text = _reward.ToString();
        claimedObj.SetActive(_claimed);
        todayObj.SetActive(itemDay == _day);
    }

    /// <summary>
    /// The claimed mark drops in from twice its size; _done runs when it has landed.
    /// </summary>
    public void Display(Action _done)
    {
        claimedObj.SetActive(true);
        claimedObj.transform.localScale = Vector3.one * 2f;
        claimedObj.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack).OnComplete(delegate ()
        {
            _done();
        });
    }
}
