/*
 * Runs one reward card on a settlement screen. FirstDisplay fades the card in and swings it
 * face-down into view, then fills its face from sprite atlases and the song table. A click flips
 * the card: each frame of the flip swaps the hidden side for the face after 90 degrees and calls
 * DisplayEff after 110, and the end of the flip calls CardRotateOver and DisplayEff again. The
 * _Display flag stops that second call from doing anything. For gold or starlight, DisplayEff
 * sends the reward to DataManager and scatters five spawned objects, and RewardToTop counts their
 * finished tweens before it fires the callbacks once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.U2D;
using UnityEngine.EventSystems;
using Localization;

public class RewardCardInfo : MonoBehaviour
{
    /// <summary>
    /// Null marks a locked card: FirstDisplay shows LockObj instead of the hidden side, and
    /// OnPointerClick ignores clicks on it.
    /// </summary>
    public enum CardEffectType
    {
        Gold = 0,
        StarLignt = 1,
        Song = 2,
        RandomSong = 3,
        Null = 4
    }

    public CardEffectType cardType;
    int reward_idx;
    int reward_val;

    /// <summary>
    /// Set once a flip has swapped WhatObj for DisplayObj, so SetCardContentState swaps only once
    /// and afterwards only checks whether to reveal.
    /// </summary>
    bool isSet = false;
    /// <summary>
    /// Blocks a second flip; only FirstDisplay clears it.
    /// </summary>
    bool isClick = false;
    Vector3 scale;


    /// <summary>
    /// Set from reward_idx in FirstDisplay: index 0 gives 0, 1 gives -1 and 2 gives 1, and any
    /// other index keeps the old value. RandomSpecialAxis uses its sign to shift the coin spread.
    /// </summary>
    public float oriention = 0f;

    private Transform parent;
    public Transform tran;
    public TouchControl2 tcl;
    public CanvasGroup canvasG;

    /// <summary>
    /// Filled by LoadSeed with five gold or star objects and handed to TopCallBack after all their
    /// tweens finish.
    /// </summary>
    List<GameObject> GoldOrStarList = new List<GameObject>();

    public GameObject mask;
    public GameObject SongObj;

    public TouchSingleControl playTouch;
    public TouchControl2 listenTouch;

    SpriteAtlas settlementAtlas = null;
    SpriteAtlas cardIconAtlas = null;

    public UnityEngine.UI.Image RewardImg;
    public UnityEngine.UI.Image RewardIcon;

    public UnityEngine.UI.Text RewardTex;
    public LocalizationText nameTex;
    public UnityEngine.UI.Text lockText;

    public GameObject WhatObj;
    public GameObject LockObj;
    public GameObject DisplayObj;

    public Transform GoldParent;
    public GameObject GoldPrefab;
    public Transform StarParent;
    public GameObject StarPrefab;
    public CanvasGroup Outcg;

    List<GameObject> effects = new List<GameObject>();
    private Action<CardEffectType, int> TouchCallBack;
    //顶部图标
    private Action<CardEffectType, List<GameObject>> TopCallBack;

    /// <summary>
    /// Makes DisplayEff run once per FirstDisplay, because both the flip's OnUpdate and its
    /// OnComplete call it.
    /// </summary>
    private bool _Display;
    /// <summary>
    /// Multiplier on flip, coin and star tween durations; at 1 they run as written.
    /// </summary>
    private float _rate = 1f;

    /// <summary>
    /// Counts finished coin or star sequences; RewardToTop fires the callbacks when it reaches 5.
    /// </summary>
    private int _effCnt;
    public Sequence seq;

    void Start()
    {
        // Cached so the flip can reparent the card to the 3D root and then put it back.
        parent = tran.parent;
        tcl.Register(OnPointerClick, OnBeginDrag, OnDrag, OnEndDrag);
    }

    void OnEnable()
    {
        // Raycasts stay off until the intro rotation ends, so a card can't be clicked while it is
        // swinging in.
        tcl.GetComponent<Empty4Raycast>().raycastTarget = false;
        DisplayObj.SetActive(false);
        WhatObj.SetActive(true);
        canvasG.alpha = 0;
    }

    void Update()
    {

    }

    /// <summary>
    /// Must run before any click: it fetches the atlases that FillContent needs, resets the click
    /// and display flags, clears the axis history and stores both callbacks.
    /// </summary>
    public void FirstDisplay(int _idx, CardEffectType _ctype, int _rval, Action<CardEffectType, List<GameObject>> _top_cb, Action<CardEffectType, int> _touch_cb)
    {
        settlementAtlas = CustomSpriteAtlasManager.Instance.FindAtlas("Settlement");
        cardIconAtlas = CustomSpriteAtlasManager.Instance.FindAtlas("CardIcon");

        isClick = false;
        _Display = false;
        randomspList.Clear();
        reward_idx = _idx;
        cardType = _ctype;
        reward_val = _rval;
        TouchCallBack = _touch_cb;
        TopCallBack = _top_cb;

        LockObj.SetActive(cardType == CardEffectType.Null);
        WhatObj.SetActive(cardType != CardEffectType.Null);
        // Shows the star count over the card's position; for example, 2 stars on the third card
        // reads "2/3".
        lockText.text = StringBuilderTool.ToString(SongManager.instance.starcnt, "/", (reward_idx + 1));
        if (reward_idx == 0)
        {
            oriention = 0;
        }
        else if (reward_idx == 1)
        {
            oriention = -1;
        }
        else if (reward_idx == 2)
        {
            oriention = 1;
        }


        // The card starts edge-on at -90 degrees on Y, so the 0.5 s rotation to zero swings it
        // into view. Raycasts and content come only when that rotation completes.
        tran.localEulerAngles = new Vector3(0, -90, 0);
        canvasG.alpha = 0;
        canvasG.DOFade(1, 0.2f).SetEase(Ease.InCirc);
        tran.DORotate(Vector3.zero, 0.5f).SetEase(Ease.InOutCirc).OnComplete(delegate ()
        {
            tcl.GetComponent<Empty4Raycast>().raycastTarget = true;
            FillContent();
        });
    }

    public void CardRotateOver()
    {
        // Any type other than gold or starlight, which means Song, RandomSong or Null, registers
        // the play button and parents two effect prefabs under DisplayObj.
        if (cardType == CardEffectType.StarLignt || cardType == CardEffectType.Gold)
        {
            CanvasClipBoard.Set(cardType == CardEffectType.StarLignt ? StarParent : GoldParent, 10);
        }
        else
        {
            playTouch.Register(OnPlayClick);
            GameObject eff = SimpleSingleton<LoadManager>.Instance.LoadObj("Prefabs/Effect/kapai_1", null);
            MyTools.BindChild(DisplayObj.transform, eff, new int[3] { 0, 0, 1 });
            effects.Add(eff);

            eff = SimpleSingleton<LoadManager>.Instance.LoadObj("Prefabs/Effect/kapai_2", null);
            MyTools.BindChild(DisplayObj.transform, eff, new int[3] { 0, 0, 1 });
            effects.Add(eff);

        }
    }

    public void FillContent()
    {
        RectTransform rt = RewardImg.GetComponent<RectTransform>();
        // Song artwork is scaled to 0.9 after SetNativeSize; gold and starlight keep native size
        // with small x offsets.
        float scal = 1;
        if (cardType == CardEffectType.Gold)
        {
            RewardImg.sprite = settlementAtlas.GetSprite("js_ic_8");
            RewardIcon.sprite = settlementAtlas.GetSprite("js_ic_6");
            RewardTex.color = SimpleSingleton<ColorManager>.Instance.GoldColor;
            RewardTex.text = StringBuilderTool.ToString("+", reward_val); ;

            rt.anchoredPosition = new Vector2(-7, 0);
        }
        else if (cardType == CardEffectType.StarLignt)
        {
            RewardImg.sprite = settlementAtlas.GetSprite("js_ic_10");
            RewardIcon.sprite = settlementAtlas.GetSprite("js_ic_5");
            RewardTex.color = SimpleSingleton<ColorManager>.Instance.StarColor;
            RewardTex.text = StringBuilderTool.ToString("+", reward_val); ;

            rt.anchoredPosition = new Vector2(-1, 0);
        }
        else if (cardType == CardEffectType.Song || cardType == CardEffectType.RandomSong)
        {
            scal = 0.9f;
            mask.SetActive(true);

            SongObj.SetActive(true);
            RewardTex.gameObject.SetActive(false);

            SongConfig card = null;
            // If the song id is not in the table, the name and image keep whatever they held
            // before.
            if (SimpleSingleton<CsvConfigTables>.Instance.SongCsvDic.TryGetValue(reward_val, out card))
            {
                nameTex.keyString = card.name;
                RewardImg.sprite = cardIconAtlas.GetSprite(StringBuilderTool.ToString("gq_pic_", card.icon));
            }
        }

        RewardImg.SetNativeSize();
        RewardImg.transform.localScale = Vector3.one * scal;
    }

    public void DisplayEff()
    {
        if (_Display) return;

        _Display = true;

        RectTransform rt = RewardImg.GetComponent<RectTransform>();
        if (cardType == CardEffectType.Gold)
        {
            DisplayGold();
            // Gold passes 1 as the second argument here and starlight passes 2.
            SimpleSingleton<DataManager>.Instance.SyncGoldStar(reward_val, 1);
            SoundController.Instance.PlaySe("medal_reward");
        }
        else if (cardType == CardEffectType.StarLignt)
        {
            DisplayStarLight();
            SimpleSingleton<DataManager>.Instance.SyncGoldStar(reward_val, 2);
            SoundController.Instance.PlaySe("sign_in");
        }
        else if (cardType == CardEffectType.Song || cardType == CardEffectType.RandomSong)
        {
            SongConfig card = null;
            if (SimpleSingleton<CsvConfigTables>.Instance.SongCsvDic.TryGetValue(reward_val, out card))
            {
                SimpleSingleton<DataManager>.Instance.SyncSongData(card
                                                            , 0
                                                            , 0
                                                            , true);
            }

            // Song cards get no burst. Instead Outcg pulses: after 0.4 s it fades to 0.2 over 0.8
            // s, and the sequence plays forward and back without end until OnDestroy kills it.
            seq = DOTween.Sequence();
            seq.AppendInterval(0.4f);
            seq.Append(Outcg.DOFade(0.2f, 0.8f));
            seq.SetLoops(-1, LoopType.Yoyo);
            SoundController.Instance.PlaySe("sign_in");

            // Song cards fire TouchCallBack at once. Gold and starlight wait for RewardToTop, and
            // only those two reach TopCallBack.
            if (TouchCallBack != null)
            {
                TouchCallBack(cardType, reward_val);
            }
        }
    }

    public void DisplayGold()
    {
        _effCnt = 0;
        SimpleSingleton<LoadManager>.Instance.LoadSeed(GoldOrStarList, GoldParent, 5, GoldPrefab);
        foreach (GameObject obj in GoldOrStarList)
        {
            // Each coin starts at (0,250), hops 40 units per axis step, drops to (horizontal*76,
            // 0) and then bounces outward. For example, horizontal 2 and vertical -1 go to
            // (80,210), then to (152,0) in 0.12 s, then to (172,40) and (192,0).
            Vector3 source_pos = new Vector3(0, 250, 0);
            obj.transform.localPosition = source_pos;
            int horizontal = RandomSpecialAxis();
            // Integer Range excludes its end, so vertical is -1 to 2, which scales the fall time
            // from 0.12 s to 0.48 s.
            int vertical = UnityEngine.Random.Range(-1, 3);
            // A coin at horizontal 0 gets no sideways bounce; otherwise the bounce follows its
            // side.
            int sign = horizontal == 0 ? 0 : horizontal / Mathf.Abs(horizontal);

            Sequence set = DOTween.Sequence();
            set.Append(obj.transform.DOLocalMove(source_pos + new Vector3(horizontal * 40, vertical * 40, 0), 0.12f * _rate).SetEase(Ease.OutSine));
            source_pos = new Vector3(horizontal * 76, 0, 0);
            set.Append(obj.transform.DOLocalMove(source_pos, 0.24f * (1 + vertical * 0.5f) * _rate).SetEase(Ease.InSine));
            set.Append(obj.transform.DOLocalMove(new Vector3(sign * 20, 40, 0) + source_pos, 0.12f * _rate).SetEase(Ease.OutSine));
            set.Append(obj.transform.DOLocalMove(new Vector3(sign * 40, 0, 0) + source_pos, 0.12f * _rate).SetEase(Ease.InSine));
            set.OnComplete(RewardToTop);
        }
    }

    public void RewardToTop()
    {
        _effCnt++;
        // Matches the five objects spawned by both burst methods; if fewer sequences complete,
        // neither callback fires.
        int nums = 5;
        if (_effCnt == nums)
        {
            if (TouchCallBack != null)
            {
                TouchCallBack(cardType, reward_val);
            }

            if (TopCallBack != null)
            {
                TopCallBack(cardType, GoldOrStarList);
            }
        }
    }

    List<int> randomspList = new List<int>();

    public int RandomSpecialAxis()
    {
        int axis = 0;
        int start = -3;
        int end = 3;

        // Starlight always uses -3 to 2. The second card (-1) draws from -1 to 4, mostly positive,
        // and the third (1) draws from -5 to 0, mostly negative.
        if (oriention != 0 && cardType != CardEffectType.StarLignt)
        {
            start = oriention < 0 ? -1 : -5;
            end = oriention < 0 ? 5 : 1;
        }

        // Spins until an unused value comes up; FirstDisplay clears randomspList, so each range
        // offers its 6 distinct values to the card's 5 coins of a round.
        do
        {
            axis = UnityEngine.Random.Range(start, end);
        } while (randomspList.Contains(axis));
        randomspList.Add(axis);
        return axis;
    }

    public void DisplayStarLight()
    {
        _effCnt = 0;
        SimpleSingleton<LoadManager>.Instance.LoadSeed(GoldOrStarList, StarParent, 5, StarPrefab);

        int index = 0;
        // Integer division: with five stars they sit 72 degrees apart.
        float angle = 360 / GoldOrStarList.Count;
        Vector3 dir;
        foreach (GameObject obj in GoldOrStarList)
        {
            obj.SetActive(true);
            obj.transform.localPosition = Vector3.zero;
            // Star i flies along i*72 degrees about Z, to a distance of 50, 100 or 150, since
            // Range(1,4) excludes 4.
            dir = Quaternion.AngleAxis(index * angle, Vector3.forward) * Vector3.right * UnityEngine.Random.Range(1, 4) * 50;

            Sequence set = DOTween.Sequence();
            // Stars leave 0.05 s apart. OnStart sets alpha to 0 just as the joined fade begins, so
            // each star fades in from invisible.
            set.AppendInterval(index * 0.05f);
            set.Append(obj.transform.DOLocalMove(dir, 0.6f * _rate).SetEase(Ease.OutCubic));
            CanvasGroup s_cg = obj.GetComponent<CanvasGroup>();
            set.Join(s_cg.DOFade(1, 0.3f * _rate).SetEase(Ease.InSine).OnStart(delegate ()
            {
                s_cg.alpha = 0;
            }));
            set.OnComplete(RewardToTop);
            index++;
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (isClick)
            return;

        if (cardType == CardEffectType.Null)
            return;

        isClick = true;
        tcl.GetComponent<Empty4Raycast>().raycastTarget = false;

        // While flipping, the card sits under the 3D root; OnComplete returns it to the cached
        // parent.
        tran.SetParent(ParentRoot.FindParent(ParentRoot.RootType.ParentRoot3D));
        isSet = false;
        Sequence flip = DOTween.Sequence();
        // Rotates to 180 degrees over 0.6 s; OnUpdate checks the angle every frame to swap sides
        // and reveal.
        flip.Append(tran.DORotate(new Vector3(0, 180, 0), 0.6f * _rate).SetEase(Ease.InCirc));
        flip.OnUpdate(delegate ()
        {
            SetCardContentState();
        });

        flip.OnComplete(delegate ()
        {
            tran.SetParent(parent);
            // SetParent keeps the world transform by default, which changes the local scale, so
            // the scale is reset after returning.
            tran.localScale = Vector3.one;
            CardRotateOver();
            DisplayEff();
        });
    }

    public void OnPlayClick(PointerEventData eventData)
    {
        // Asks the settlement UI to play the song whose id is reward_val.
        UI_Settlement ui = SimpleSingleton<UIManager>.Instance.Find<UI_Settlement>("Prefabs/UI/UI_Settlement");
        ui.PlayNewSong(reward_val);
    }

    public void OnListenClick(PointerEventData eventData)
    {
    }

    public void OnBeginDrag(PointerEventData eventData)
    {

    }

    public void OnDrag(PointerEventData eventData)
    {

    }

    public void OnEndDrag(PointerEventData eventData)
    {

    }

    public void SetCardContentState()
    {
        if (isSet)
        {
            // Once swapped, the reward is revealed as soon as the angle passes 110 degrees, before
            // the flip ends.
            if (tran.localEulerAngles.y >= 110f)
                DisplayEff();

            return;
        }
        // localEulerAngles.y reads 0 to 360; the face replaces the hidden side between 90 and 180.
        if (tran.localEulerAngles.y >= 90f && tran.localEulerAngles.y <= 180f)
        {
            isSet = true;
            WhatObj.SetActive(false);
            DisplayObj.SetActive(true);
        }
    }

    void OnDestroy()
    {
        if (seq != null)
        {
            // Stops the endless Outcg pulse that a song card started, so it does not outlive the
            // card.
            seq.Kill();
        }
    }
}
