/*
 * Bottom bar shown during play. Refresh makes it visible and shows either the normal panel, with
 * the song name and best score, or a guide panel with an instruction for tutorial ids 10000 to
 * 10002. Outside guide mode it registers the back action with NavigationManager. The back button
 * and that registered action both play a sound and end the current game at once.
 */
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;
using UnityEngine.EventSystems;
using Localization;


public class SongBottomView : MonoBehaviour
{
    public LocalizationText nameTex;
    public LocalizationText bestTex;
    public RectTransform rtran;
    public TouchSingleControl backTouch;
    public CanvasGroup normalcg;
    public CanvasGroup guidecg;
    public CanvasGroup cg;
    public LocalizationText guideTex;

    void Start()
    {
        backTouch.Register(BackPointerClick);
    }

    public void Refresh(int _id, bool _guide, string _name)
    {
        SetState(true);

        normalcg.alpha = _guide ? 0 : 1;
        // In guide mode the hidden normal panel stops catching raycasts, so its back button can't
        // be pressed.
        normalcg.blocksRaycasts = _guide ? false : true;

        guidecg.alpha = _guide ? 1 : 0;

        bestTex.keyString = SongManager.instance.bestCore.ToString();
        nameTex.keyString = _name;


        // Any other id leaves guideTex as it was.
        if (_id == 10000)
        {
            guideTex.keyString = "Press";
        }
        else if (_id == 10001)
        {
            guideTex.keyString = "Press and Hold";
        }
        else if (_id == 10002)
        {
            guideTex.keyString = "Press both tiles";
        }

        if (!_guide)
        {
            NavigationManager.Instance.SetLocalView(NavigationManager.LocalView.Play, ()=> 
            {
                BackPointerClick(null);
            });
        }
    }

    public void SetState(bool _state)
    {
        cg.alpha = _state ? 1 : 0;
        cg.blocksRaycasts = _state;
        if (_state)
        {
            NavigationManager.Instance.Reset();
        }
    }

    public void BackPointerClick(PointerEventData eventData)
    {
        SoundController.Instance.PlaySe("bonus_gold");

        SongManager.instance.ImmediateGameOver();
    }
}
