/*
 * Bottom bar of the home screen, with two toggles switching between the song list and the settings
 * view. When a toggle turns on, it registers its view with NavigationManager along with a back
 * action, hides the other view and opens its own under the song display root. Both handlers do
 * nothing while GlobalManager.quit is set or toggle_valid is off. The pointer handlers play a
 * click sound and forward the click to the matching toggle.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HomePageBottomView : UIBase
{
    public Toggle SongToggle;
    public Toggle SettingToggle;
    public GameObject songTouch;
    public GameObject settingTouch;
    public RectTransform ToggleBg;
    bool refer_to_guide = false;

    public override void Start()
    {
        base.Start();

        SongToggle.onValueChanged.AddListener(SongToggleClick);
        SettingToggle.onValueChanged.AddListener(SettingToggleClick);
        // Opens the song list at start without waiting for a toggle event.
        SongToggleClick(true);
    }

    public void SongToggleClick(bool _ison)
    {
        if (SimpleSingleton<GlobalManager>.Instance.quit)
            return;
        if (!SimpleSingleton<GlobalManager>.Instance.toggle_valid)
            return;
        // Only a toggle turning on acts; the off event is ignored.
        if (_ison)
        {
            // Going back from the song list quits the application.
            MonoSingleton<NavigationManager>.Instance.SetLocalView(NavigationManager.LocalView.SongList, () =>
              {
                  Application.Quit();
              });
            SimpleSingleton<UIManager>.Instance.Hide("Prefabs/UI/MainSettingView");
            SimpleSingleton<UIManager>.Instance.Open<SongListControl>("Prefabs/UI/SongCardListView", EUILayer.Panel1, ParentRoot.FindParent(ParentRoot.RootType.SongDisplayParentRoot)).SetCG(1);
        }
    }

    public void SettingToggleClick(bool _ison)
    {
        if (SimpleSingleton<GlobalManager>.Instance.quit)
            return;
        if (!SimpleSingleton<GlobalManager>.Instance.toggle_valid)
            return;
        if (_ison)
        {
            // Going back from settings turns the song toggle on, which reopens the song list
            // through SongToggleClick.
            MonoSingleton<NavigationManager>.Instance.SetLocalView(NavigationManager.LocalView.Setting, () =>
            {
                SongToggle.isOn = true;
            });
            // Stops AutoPlaySongControl playback before the song list is hidden.
            AutoPlaySongControl.Stop();
            SimpleSingleton<UIManager>.Instance.Hide("Prefabs/UI/SongCardListView");
            SimpleSingleton<UIManager>.Instance.Open<MainSettingView>("Prefabs/UI/MainSettingView", EUILayer.Panel1, ParentRoot.FindParent(ParentRoot.RootType.SongDisplayParentRoot)).SetCG(1);
        }
    }

    public void OnSongPointerClick(PointerEventData eventData)
    {
        if (eventData == null)
            return;
        SoundController.Instance.PlaySe("bonus_gold", false);
        SongToggle.OnPointerClick(eventData);
    }

    public void OnSettingPointerClick(PointerEventData eventData)
    {
        if (eventData == null)
            return;
        MainSettingView mainSettingView = SimpleSingleton<UIManager>.Instance.Find<MainSettingView>("Prefabs/UI/MainSettingView");
        // A click on the settings tab while it is already on calls AllPop on the open settings
        // view before the click is forwarded.
        if (mainSettingView != null && SettingToggle.isOn)
        {
            mainSettingView.AllPop();
        }
        SoundController.Instance.PlaySe("bonus_gold", false);
        SettingToggle.OnPointerClick(eventData);
    }
}
