/*
 * Drives one row of the settings list. SetData takes an EtcCls, sets the label key and the toggle
 * state, and SetTex swaps the texts and, for type 1, the icon. Toggle changes reach ToggleClick.
 * For type 1 it stores and syncs the mute flag. For type 2 it grants a one-time reward, marks it
 * signed and plays a coin burst. DisplayGold and RewardToTop share _effCnt: each of the five coin
 * sequences calls RewardToTop when it ends, and only the fifth call sends every coin to GoldGoal.
 * Drags on the row go to the parent ScrollRect so the list still scrolls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.U2D;
using Localization;
using DG.Tweening;

public class EtcItem1 : UIChildBase
{
    private SpriteAtlas atlas = null;
    public Image icon;
    public EtcCls etc;
    public LocalizationText nameTex;
    public bool tog;
    public Toggle toggle;
    public TouchControl2 toggleTouch;

    public LocalizationText normalTex;
    public LocalizationText selectTex;
    private ScrollRect _scrollRect;
    public ScrollRect scrollRect
    {
        get
        {
            // The ScrollRect is looked up once from the parents and cached, then reused by every
            // drag handler.
            if (_scrollRect == null) _scrollRect = GetComponentInParent<ScrollRect>();
            return _scrollRect;
        }
    }
    public TouchControl2 touchControl;

    List<GameObject> GoldOrStarList = new List<GameObject>();
    public Transform GoldGoal;
    public Transform GoldParent;
    public GameObject GoldPrefab;

    float _rate = 1f;
    bool _Display = false;
    int _effCnt = 0;
    List<int> randomspList = new List<int>();

    void Start()
    {
        // touchControl only plays a point sound on click. toggleTouch routes taps through
        // OnTogglePointerClick, so the toggle changes only when that method passes the click on.
        touchControl.Register(OnPointerClick, OnBeginDrag, OnDrag, OnEndDrag);
        toggleTouch.Register(OnTogglePointerClick, OnBeginDrag, OnDrag, OnEndDrag);
        toggle.onValueChanged.AddListener(ToggleClick);
    }
    public override void SetData(object _obj)
    {
        atlas = MonoSingleton<CustomSpriteAtlasManager>.Instance.FindAtlas("Setting");
        etc = _obj as EtcCls;
        nameTex.keyString = etc.str;
        toggle.gameObject.SetActive(true);
        // Any value other than 1 shows the toggle off.
        toggle.isOn = etc.value == 1;
        SetTex();
    }
    public void SetTex()
    {
        selectTex.gameObject.SetActive(toggle.isOn);
        normalTex.gameObject.SetActive(!toggle.isOn);
        // Type 1 is the sound row built by EtcSetting1, and type 2 is a receive-once row. Other
        // types only get the visibility swap above.
        if (etc.etcType == 1)
        {
            normalTex.keyString = toggle.isOn ? "On" : "Off";
            selectTex.keyString = toggle.isOn ? "On" : "Off";
            icon.sprite = atlas.GetSprite(toggle.isOn ? "sz_tb_10_1" : "sz_tb_10");
        }
        else if (etc.etcType == 2)
        {
            normalTex.keyString = toggle.isOn ? "Received" : "Receive";
            selectTex.keyString = toggle.isOn ? "Received" : "Receive";
        }
    }
    /// <summary>
    /// 点击音乐播放的开关
    /// </summary>
    /// <param name="_ison"></param>
    public void ToggleClick(bool _ison)
    {
        if (etc.etcType == 1)
        {
            SetTex();
            // Toggle on means sound on, so mute is stored as the inverse before it is synced.
            SimpleSingleton<GlobalManager>.Instance.isMute = !_ison;
            SimpleSingleton<DataManager>.Instance.SyncSoundSet(SimpleSingleton<GlobalManager>.Instance.isMute);
        }
        else if (etc.etcType == 2)
        {
            // Once isSign is true this branch returns at once, so its 200 reward is granted only
            // while isSign is false.
            if (SimpleSingleton<GlobalManager>.Instance.isSign) return;
            SetTex();
            DisplayGold();
            SimpleSingleton<GlobalManager>.Instance.isSign = _ison;
            // The second argument 1 is the same code that MusicalItem checks against GoldCnt when
            // it passes lock_condition to this call.
            SimpleSingleton<DataManager>.Instance.SyncGoldStar(200, 1);
            SimpleSingleton<DataManager>.Instance.SyncSignSet(SimpleSingleton<GlobalManager>.Instance.isSign);
            SoundController.Instance.PlaySe("medal_reward");
        }


    }

    public void OnTogglePointerClick(PointerEventData eventData)
    {

        // When already signed, the tap only plays a click and never reaches the toggle, so the
        // toggle stays as it is.
        if (etc.etcType == 2)
        {
            if (SimpleSingleton<GlobalManager>.Instance.isSign) SoundController.Instance.PlaySe(SoundController.se_common_click);
            else toggle.OnPointerClick(eventData);
        }
        else
        {
            SoundController.Instance.PlaySe(SoundController.se_common_click);
            toggle.OnPointerClick(eventData);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        SoundController.Instance.PlayPoint();
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        scrollRect.OnBeginDrag(eventData);
    }
    public void OnDrag(PointerEventData eventData)
    {
        scrollRect.OnDrag(eventData);
    }
    public void OnEndDrag(PointerEventData eventData)
    {
        scrollRect.OnEndDrag(eventData);
    }

    public void DisplayGold()
    {
        // Reset before starting, so RewardToTop counts completions of this burst only.
        _effCnt = 0;
        CanvasClipBoard.Set(GoldParent, 10);
        // The count 5 passed here matches totalCount in RewardToTop, which waits for exactly five
        // completions before the second stage.
        SimpleSingleton<LoadManager>.Instance.LoadSeed(GoldOrStarList, GoldParent, 5, GoldPrefab, true);
        foreach (GameObject _gold in GoldOrStarList)
        {
            Vector2 pos = new Vector3(0, 40);
            RectTransform goldsRect = _gold.GetComponent<RectTransform>();
            goldsRect.anchoredPosition = pos;

            // Example: ranDirX = -2 and ranDirY = 1 give a pop to (-80, 80), then a 0.36 s fall to
            // (-152, -121), a bounce to (-172, -81) and a settle at (-192, -121). dirX is only the
            // sign of ranDirX, so the bounce size does not depend on its magnitude.
            int ranDirX = RandomSpecialAxis();
            // Range(-1, 3) gives -1 to 2, so the fall step lasts between 0.12 and 0.48 seconds.
            int ranDirY = UnityEngine.Random.Range(-1, 3);
            int dirX = ranDirX == 0 ? 0 : ranDirX / Mathf.Abs(ranDirX);

            Sequence mySequence = DOTween.Sequence();
            mySequence.Append(goldsRect.DOAnchorPos(pos + new Vector2(ranDirX * 40, ranDirY * 40), 0.12f * _rate).SetEase(Ease.InOutCirc));
            pos = new Vector2(ranDirX * 76, -121);
            mySequence.Append(goldsRect.DOAnchorPos(pos, 0.24f * (1 + ranDirY * 0.5f) * _rate).SetEase(Ease.OutCirc));
            mySequence.Append(goldsRect.DOAnchorPos(new Vector2(dirX * 20, 40) + pos, 0.12f * _rate).SetEase(Ease.InOutCirc));
            mySequence.Append(goldsRect.DOAnchorPos(new Vector2(dirX * 40, 0) + pos, 0.12f * _rate).SetEase(Ease.OutCirc));
            mySequence.OnComplete(RewardToTop);
        }
    }
    public void RewardToTop()
    {
        _effCnt++;
        int totalCount = 5;
        // Only the fifth completion starts the second stage, so all coins fly on together after
        // the last one lands.
        if (_effCnt == totalCount)
        {
            Vector3 goldGoalPos = GoldGoal.transform.position;
            for (var index = 0; index < GoldOrStarList.Count; index++)
            {
                GameObject go = GoldOrStarList[index];
                Sequence mySequence = DOTween.Sequence();
                // Each coin leaves 0.2 s after the one before it. It dims to half alpha on
                // arrival, pulses to 1.2 scale for four yoyo loops, then is destroyed. The prefab
                // needs a CanvasGroup for the alpha step.
                mySequence.Append(go.transform.DOMove(goldGoalPos, 0.3f).SetDelay(index * 0.2f).OnComplete(() =>
                {
                    go.GetComponent<CanvasGroup>().alpha = 0.5f;
                }));
                mySequence.Append(go.transform.DOScale(Vector3.one * 1.2f, 0.125f).SetLoops(4, LoopType.Yoyo));
                mySequence.OnComplete(() => { UnityEngine.Object.Destroy(go); });
            }

        }
    }
    /// <summary>
    /// Integer Range(-3, 3) excludes 3, so the values are -3 to 2. A value already in randomspList
    /// is drawn again, so each call returns one not returned before.
    /// </summary>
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
