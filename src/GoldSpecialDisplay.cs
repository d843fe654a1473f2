/*
 * Plays the same two-stage coin burst as the settings reward row, but moves the coins by local
 * position and lands them at y = 0. DisplayGold resets _effCnt and the used-offset list. It then
 * gives each coin from LoadSeed a four-step sequence that ends in RewardToTop. The fifth call
 * sends every coin toward GoldGoal's world position and destroys each one on arrival.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;

public class GoldSpecialDisplay : MonoBehaviour
{
    public Transform GoldGoal;

    List<GameObject> GoldOrStarList = new List<GameObject>();
    public Transform GoldParent;
    public GameObject GoldPrefab;

    float _rate = 1f;
    bool _Display = false;
    int _effCnt = 0;
    List<int> randomspList = new List<int>();

    void Start()
    {

    }

    void Update()
    {

    }
    public void Display(Transform _goldGoal)
    {
    }
    public void DisplayGold()
    {
        _effCnt = 0;
        // Clearing here lets RandomSpecialAxis draw from all six values, -3 to 2, on each burst,
        // so up to six coins get distinct offsets.
        randomspList.Clear();
        SimpleSingleton<LoadManager>.Instance.LoadSeed(GoldOrStarList, GoldParent, 5, GoldPrefab, true);
        foreach (GameObject _gold in GoldOrStarList)
        {
            Vector3 pos = new Vector3(0, 40);
            _gold.transform.localPosition = pos;

            int ranDirX = RandomSpecialAxis();
            int ranDirY = UnityEngine.Random.Range(-1, 3);
            int dirX = ranDirX == 0 ? 0 : ranDirX / Mathf.Abs(ranDirX);

            Sequence mySequence = DOTween.Sequence();
            mySequence.Append(_gold.transform.DOLocalMove(pos + new Vector3(ranDirX * 40, ranDirY * 40, 0), 0.12f * _rate).SetEase(Ease.InOutCirc));
            // The second stage lands at y = 0. For example, ranDirX = 2 lands at (152, 0) and
            // settles at (192, 0).
            pos = new Vector3(ranDirX * 76, 0);
            mySequence.Append(_gold.transform.DOLocalMove(pos, 0.24f * (1 + ranDirY * 0.5f) * _rate).SetEase(Ease.OutCirc));
            mySequence.Append(_gold.transform.DOLocalMove(new Vector3(dirX * 20, 40) + pos, 0.12f * _rate).SetEase(Ease.InOutCirc));
            mySequence.Append(_gold.transform.DOLocalMove(new Vector3(dirX * 40, 0) + pos, 0.12f * _rate).SetEase(Ease.OutCirc));
            mySequence.OnComplete(RewardToTop);
        }
    }
    public void RewardToTop()
    {
        _effCnt++;
        int totalCount = 5;
        if (_effCnt == totalCount)
        {
            Vector3 goldGoalPos = GoldGoal.transform.position;
            for (var index = 0; index < GoldOrStarList.Count; index++)
            {
                GameObject go = GoldOrStarList[index];
                // Coin i leaves after i × 0.3 s and takes 0.5 s, so with five coins the last one
                // arrives 1.7 s after the fifth landing.
                go.transform.DOMove(goldGoalPos, 0.5f).SetDelay(index * 0.3f).OnComplete(() =>
                {
                    UnityEngine.Object.Destroy(go);
                });
            }
        }
    }
    public int RandomSpecialAxis()
    {
        int ran = 0;
        int min = -3;
        int max = 3;
        do
        {
            ran = UnityEngine.Random.Range(min, max);
        } while (randomspList.Contains(ran));
        randomspList.Add(ran);
        return ran;
    }
}
