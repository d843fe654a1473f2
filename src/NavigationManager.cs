/*
 * Runs a registered callback once when the Android back key is pressed. SetLocalView arms it; a
 * key press disarms it before calling; Reset clears it.
 */
using System;
using UnityEngine;

public class NavigationManager : MonoSingleton<NavigationManager>
{
    public enum LocalView
    {
        SongList,
        Setting,
        Play,
        Settlement,
    }    
    public LocalView localview;
    public Action backcb;
    int handle = 0;
    void Update()
    {
        if(Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape) )
        {
            if(handle == 1 && backcb != null)
            {
                // handle is cleared before backcb runs, so one press fires once, and a callback
                // that calls SetLocalView arms the next press.
                handle = 0;
                backcb();
            }
        }
    }
    public void SetLocalView(NavigationManager.LocalView _lv, System.Action _cb)
    {
        handle = 1;
        backcb = _cb;
        localview = _lv;
    }

    public void Reset()
    {
        handle = 0;
        backcb = null;
    }


}
