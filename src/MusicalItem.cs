/*
 * One instrument row in the settings list. SetData takes a MusicalConfig and sets the toggle from
 * the current origin note. It records free instruments as owned, then shows either the locked
 * price panel or the unlocked panel, with special layouts for ids 1 and 4. A tap on the pay area
 * checks gold or stars, spends them, records ownership, re-runs SetData and selects the row.
 * Selecting stores the instrument as the origin note, and a tap on the row body previews its
 * sound.
 */
using Localization;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.U2D;
using UnityEngine.UI;

public class MusicalItem : UIChildBase
{

    public CanvasGroup lockCG;
    public CanvasGroup unlockCG;
    public CanvasGroup selectCG;
    public MusicalConfig mc;
    private SpriteAtlas atlas = null;

    public LocalizationText nameTex;
    public Text needTex;
    public Image needImg;
    public Image icon;
    public Image tagImg;
    public Toggle toggle;
    public TouchControl2 toggleTouch;
    public TouchControl2 payTouch;
    public GameObject RecommendObj;

    public LocalizationText normalTex;
    public LocalizationText selectTex;

    public SingleListenning sListenning;
    private ScrollRect _scrollRect;
    public ScrollRect scrollRect
    {
        get
        {
            if (_scrollRect == null) _scrollRect = GetComponentInParent<ScrollRect>();
            return _scrollRect;
        }
    }
    public TouchControl2 touchControl;

    void Start()
    {
        touchControl.Register(OnPointerClick, OnBeginDrag, OnDrag, OnEndDrag);
        toggleTouch.Register(OnTogglePointerClick, OnBeginDrag, OnDrag, OnEndDrag);
        payTouch.Register(OnPayPointerClick, OnBeginDrag, OnDrag, OnEndDrag);
        toggle.onValueChanged.AddListener(ToggleClick);
    }
    public override void SetData(object _obj)
    {
        atlas = MonoSingleton<CustomSpriteAtlasManager>.Instance.FindAtlas("Setting");
        mc = _obj as MusicalConfig;
        nameTex.keyString = mc.name;
        // Selection is matched by name against OriginNoteStr, which ToggleClick sets from mc.name.
        toggle.isOn = SingleTPool<MusicPool>.Instance.OriginNoteStr.Equals(mc.name);


        bool IsInMusical = SimpleSingleton<DataManager>.Instance.IsInMusical(mc.id);
        if (!IsInMusical)
        {
            // Example: lock_type 1 with unlock_val 0 counts as free and is recorded as owned here,
            // so its price panel is not shown.
            if (mc.lock_type == 0 || (mc.lock_type == 1 && mc.unlock_val == 0))
            {
                SimpleSingleton<DataManager>.Instance.SyncMusical(mc.id);
                IsInMusical = true;
            }
        }

        lockCG.alpha = IsInMusical ? 0 : 1;
        unlockCG.alpha = IsInMusical ? 1 : 0;
        // Only the visible panel takes raycasts, so only that panel's controls receive taps.
        lockCG.blocksRaycasts = IsInMusical ? false : true;
        unlockCG.blocksRaycasts = IsInMusical ? true : false;
        if (!IsInMusical && mc.lock_type == 1)
        {
            // Condition 1 is priced in gold and 2 in stars, matching the GoldCnt and StarCnt
            // checks in OnPayPointerClick. Other values keep the current sprite and color.
            if (mc.lock_condition == 1)
            {
                needImg.sprite = atlas.GetSprite("gqk_ic_2");
                needTex.color = SimpleSingleton<ColorManager>.Instance.GoldColor;
            }
            else if (mc.lock_condition == 2)
            {
                needImg.sprite = atlas.GetSprite("gqk_ic_1");
                needTex.color = SimpleSingleton<ColorManager>.Instance.StarColor;
            }
            needTex.text = mc.unlock_val.ToString();
        }

        icon.sprite = atlas.GetSprite("sz_tb_" + mc.icon);
        // Ids 1 and 4 get a tag sprite and mirrored layouts. Other ids keep their current
        // positions.
        if (mc.id == 1)
        {
            tagImg.sprite = atlas.GetSprite("sz_tb_ms_01");
            icon.rectTransform.anchoredPosition = Vector2.left * 40;
            tagImg.rectTransform.anchoredPosition = new Vector2(70, 60);
            sListenning.rtran.anchoredPosition = new Vector2(118, -37);
        }
        else if (mc.id == 4)
        {
            tagImg.sprite = atlas.GetSprite("sz_tb_ms_02");
            icon.rectTransform.anchoredPosition = Vector2.right * 40;
            tagImg.rectTransform.anchoredPosition = new Vector2(-70, 60);
            sListenning.rtran.anchoredPosition = new Vector2(-118, -37);

        }
        SetTex();
    }

    public void SetTex()
    {
        // The highlight is hidden whatever the toggle state is.
        selectCG.alpha = 0;
    }

    public void ToggleClick(bool _ison)
    {
        if (SimpleSingleton<GlobalManager>.Instance.quit) return;
        if (!SimpleSingleton<GlobalManager>.Instance.toggle_valid) return;
        SetTex();
        if (_ison == true)
        {
            SingleTPool<MusicPool>.Instance.SetDefaultOrigin(mc.name);
            SimpleSingleton<DataManager>.Instance.SyncOriginNote(SingleTPool<MusicPool>.Instance.OriginNoteStr);
        }
    }
    public void OnPayPointerClick(PointerEventData eventData)
    {
        bool IsInMusical = SimpleSingleton<DataManager>.Instance.IsInMusical(mc.id);
        // Owned rows and lock types other than 1 pass through with no effect.
        if (!IsInMusical && mc.lock_type == 1)
        {
            if (mc.lock_condition == 1)
            {
                // Example: unlock_val 500 with GoldCnt 300 shows the not-enough hint and returns
                // before anything is spent.
                if (SimpleSingleton<DataManager>.Instance.GoldCnt < mc.unlock_val) { CommonHintDlg.instance.OpenHintBox(SimpleSingleton<GlobalManager>.Instance.coin_not_enough); return; }
            }
            else if (mc.lock_condition == 2)
            {
                if (SimpleSingleton<DataManager>.Instance.StarCnt < mc.unlock_val) { CommonHintDlg.instance.OpenHintBox(SimpleSingleton<GlobalManager>.Instance.star_not_enough); return; }
            }
            SimpleSingleton<DataManager>.Instance.SyncMusical(mc.id);
            // The price is passed negated, so the same call that adds rewards subtracts it from
            // the currency named by lock_condition.
            SimpleSingleton<DataManager>.Instance.SyncGoldStar(-mc.unlock_val, mc.lock_condition);
            // Re-running SetData switches the row to the unlocked panel. Setting isOn afterwards
            // selects the new instrument through ToggleClick.
            SetData(mc);
            toggle.isOn = true;
        }
    }

    public void OnTogglePointerClick(PointerEventData eventData)
    {
        SoundController.Instance.PlaySe(SoundController.se_common_click);
        toggle.OnPointerClick(eventData);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // A preview that is already playing is not restarted. sListenning is given the clip's
        // total time.
        if (SoundController.Instance.IsSePlaying(mc.name) == false)
        {

            SoundController.Instance.PlaySe(mc.name);
            sListenning.SetState(true, SoundController.Instance.GetSeTotalTime(mc.name));
        }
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
}
