/*
 * Wraps TGSDK ads behind one singleton. Awake sets up the SDK. When the SDK reports that setup has
 * finished, the ad event handlers are wired and preloading starts. Each Show method checks that
 * its scene can show an ad. If it can, the ad is shown; if not, the caller's completion action
 * runs at once. The SDK's close and show-failure callbacks match the scene string against the
 * stored ids and call the actions stored by RegisterEvent or RegisterEventFullScreen. Callers
 * therefore register their actions before calling a Show method.
 */
using System;
using Together;
using UnityEngine;

public class AdsManager : MonoSingleton<AdsManager>
{
    public delegate void RewardedVideoCallback(bool hasReward);

    /// <summary>
    /// Set together with OnFailedRewardVideo by RegisterEvent; each registration replaces the
    /// earlier pair rather than adding to it.
    /// </summary>
    public Action OnCompletedRewardVideo;
    // 激励视频广告播放失败时的回调
    public Action OnFailedRewardVideo;
    public Action OnFailedFullScreen;
    /// <summary>
    /// Runs after an interstitial closes, after it fails to show, and when none is ready, so
    /// callers get one continuation whatever happens.
    /// </summary>
    public Action OnCompletedFullScreen;
    
    /// <summary>
    /// Scene ids are matched by value against the scene string TGSDK passes to the show-failure and
    /// close callbacks, which picks the actions to run.
    /// </summary>
    string AppID = "YOUR_TGSDK_APP_ID";
    string LowInterstitialID = "YOUR_INTERSTITIAL_SCENE_ID";
    string InterstitialID = "YOUR_INTERSTITIAL_SCENE_ID";
    string RewardBasedVideoID = "YOUR_REWARD_VIDEO_SCENE_ID";

    void Init()
    {
        // The callback is assigned before Initialize so it is already in place when the SDK
        // reports that setup has finished.
        TGSDK.SDKInitFinishedCallback = ADInitFinishedCallback;
        TGSDK.Initialize(AppID);
    }

    public void ADInitFinishedCallback(string msg)
    {
        // Handlers are wired only after setup finishes, and PreloadAd comes last so the load
        // callbacks are already in place when it reports.
        TGSDK.PreloadAdSuccessCallback = PreloadAdSuccessCallback;
        TGSDK.PreloadAdFailedCallback = PreloadAdFailedCallback;
        TGSDK.InterstitialLoadedCallback = InterstitialLoadedCallback;
        TGSDK.InterstitialVideoLoadedCallback = InterstitialVideoLoadedCallback;
        TGSDK.AwardVideoLoadedCallback = AwardVideoLoadedCallback;
        TGSDK.AdShowSuccessCallback = AdShowSuccessCallback;
        TGSDK.AdShowFailedCallback = AdShowFailedCallback;
        TGSDK.AdCloseCallback = AdCloseCallback;
        TGSDK.AdClickCallback = AdClickCallback;
        TGSDK.PreloadAd();
    }

    public void PreloadAdSuccessCallback(string msg)
    {
    }

    public void PreloadAdFailedCallback(string msg)
    {
    }

    public void InterstitialLoadedCallback(string msg)
    {
    }

    public void InterstitialVideoLoadedCallback(string msg)
    {
    }

    public void AwardVideoLoadedCallback(string msg)
    {
    }

    public void AdShowSuccessCallback(string scene, string msg)
    {
    }

    public void AdShowFailedCallback(string scene, string msg, string err)
    {
        // A failed rewarded video runs the failure action, but a failed interstitial of either
        // kind runs the completion action, so the game flow continues as if the ad had closed.
        if (scene == RewardBasedVideoID)
        {
            if (null != OnFailedRewardVideo)
            {
                OnFailedRewardVideo();
            }
        }
        else if (scene == InterstitialID)
        {
            if (null != OnCompletedFullScreen)
            {
                OnCompletedFullScreen();
            }
        }
        else if (scene == LowInterstitialID)
        {
            if (null != OnCompletedFullScreen)
            {
                OnCompletedFullScreen();
            }
        }
    }

    public void AdCloseCallback(string scene, string msg, bool award)
    {
        if (scene == RewardBasedVideoID)
        {
            // award is true only when the SDK reports that the reward was earned; closing early
            // takes the failure branch instead.
            if (award)
            {
                OnCompletedRewardVideo();
            }
            else if (null != OnFailedRewardVideo)
            {
                OnFailedRewardVideo();
            }
        }
        else if (scene == InterstitialID)
        {
            if (null != OnCompletedFullScreen)
            {
                OnCompletedFullScreen();
            }
        }
        else if (scene == LowInterstitialID)
        {
            if (null != OnCompletedFullScreen)
            {
                OnCompletedFullScreen();
            }
        }
    }
    
    public void AdClickCallback(string scene, string msg)
    {
    }

    /// <summary>
    /// Always reports false, so any caller that checks it never sees a banner as loaded.
    /// </summary>
    public static bool IsBannerLoaded()
    {
        return false;
    }

    public bool IsInterstitialLoaded()
    {
        return TGSDK.CouldShowAd(InterstitialID);
    }

    public bool IsLowInterstitialLoaded()
    {
        return TGSDK.CouldShowAd(LowInterstitialID);
    }

    public bool IsRewardBasedVideoLoaded()
    {
        return TGSDK.CouldShowAd(RewardBasedVideoID);

    }

    public static void ShowBanner()
    {
    }

    /// <summary>
    /// When nothing is ready, the completion action runs at once within this call instead of after
    /// an ad closes.
    /// </summary>
    public void ShowLowInterstitial()
    {
        if (IsLowInterstitialLoaded())
        {
            TGSDK.ShowAd(LowInterstitialID);
        }
        else
        {
            if (null != OnCompletedFullScreen)
            {
                OnCompletedFullScreen();
            }
        }
    }

    public void ShowInterstitial()
    {
        if (IsInterstitialLoaded())
        {
            TGSDK.ShowAd(InterstitialID);
        }
        else
        {
            if (null != OnCompletedFullScreen)
            {
                OnCompletedFullScreen();
            }
        }
    }

    /// <summary>
    /// With no video ready, the completion action runs, so the caller treats it as a finished video
    /// and grants the reward.
    /// </summary>
    public void ShowRewardBasedVideo()
    {
        if (IsRewardBasedVideoLoaded())
        {
            TGSDK.ShowAd(RewardBasedVideoID);
        }
        else
        {
            OnCompletedRewardVideo();
        }
    }

    /// <summary>
    /// base.Awake records this object as Instance first, so Instance already returns it while the
    /// SDK is still setting up.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        Init();
    }

    void OnApplicationPause(bool pauseStatus)
    {
    }

    /// <summary>
    /// Replaces both reward-video actions; the last caller to register is the one notified.
    /// </summary>
    public void RegisterEvent(Action OnCompleted, Action OnFailed)
    {
        OnCompletedRewardVideo = OnCompleted;
        OnFailedRewardVideo = OnFailed;
    }

    public void RegisterEventFullScreen(Action OnCompleted, Action OnFailed = null)
    {
        OnFailedFullScreen = OnFailed;
        OnCompletedFullScreen = OnCompleted;
    }
}
