#if UNITY_ANDROID && !ON_LUA
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class AdsForceManager : MonoBehaviour {

    public static AdsForceManager Instance;

    List<AdsStep> RewardSteps = new List<AdsStep>();

    public string reward_place_id = "Video_Guitar";
    public string banner_place_id = "Banner_Guitar";
    public string Interstitial_place_id = "Full_Guitar";

    public bool _Test = false;

    public bool IsRequesting = false;
    private bool _init = false;
    private bool havedTimeOut = false;
    private bool couldTimeOut = false;
    public AdsLoadingView loading;

    public Action<AdsStep> RewardVideoCallback;

    private static object locker = new object();
}
#endif
