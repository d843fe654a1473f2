/*
 * One row in the language list. SetData takes a LanguageConfig, shows its localized name and icon,
 * and turns the toggle on when its id equals the current language id. Tapping the toggle area
 * plays a click and forwards the tap to the Toggle. The value change then reaches ToggleClick,
 * which refreshes the Select/Selected texts and, when the toggle turns on, stores and syncs the
 * new language id. Drags on the row go to the enclosing ScrollRect.
 */
using Localization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.U2D;
using UnityEngine.UI;

public class LanguageItem : UIChildBase
{

    LanguageConfig lcg;

    private SpriteAtlas sa = null;

    public Image icon;
    public string str;
    public Text nameTex;
    public Toggle toggle;
    public TouchControl2 toggleTouch;
    public LocalizationText normalTex;
    public LocalizationText selectTex;
    public CanvasGroup selectCG;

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
        toggle.onValueChanged.AddListener(ToggleClick);
    }
    public override void SetData(object _obj)
    {
        sa = MonoSingleton<CustomSpriteAtlasManager>.Instance.FindAtlas("Setting");
        lcg = _obj as LanguageConfig;
        nameTex.text = lcg.Locialize;
        icon.sprite = sa.GetSprite(lcg.Normal);
        // Setting isOn fires onValueChanged when the value changes, so the guards in ToggleClick
        // decide whether this also writes the language.
        toggle.isOn = SimpleSingleton<LanguageManager>.Instance.languageid == lcg.id;
        SetTex();
    }
    public void SetTex()
    {

        // selectCG shows the highlight only while this row is on.
        selectCG.alpha = toggle.isOn ? 1 : 0;
        selectTex.gameObject.SetActive(toggle.isOn);
        normalTex.gameObject.SetActive(!toggle.isOn);
        normalTex.keyString = toggle.isOn ? "Selected" : "Select";
        selectTex.keyString = toggle.isOn ? "Selected" : "Select";
    }

    public void OnTogglePointerClick(PointerEventData eventData)
    {
        SoundController.Instance.PlaySe(SoundController.se_common_click);
        toggle.OnPointerClick(eventData);
    }


    public void ToggleClick(bool _ison)
    {
        if (SimpleSingleton<GlobalManager>.Instance.quit) return;
        if (!SimpleSingleton<GlobalManager>.Instance.toggle_valid) return;
        SetTex();
        // A row that is turned off only refreshes its texts; only the row turned on writes the id.
        if (_ison == true)
        {
            SimpleSingleton<LanguageManager>.Instance.languageid = lcg.id;
            SimpleSingleton<DataManager>.Instance.SyncLanguage(lcg.id);
        }
    }
    public void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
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
}
