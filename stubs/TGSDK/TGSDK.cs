// Stand-in for the ad SDK (TGSDK): set-up and preloading report at once; a shown ad is watched to
// the end and reports success and close (with the reward) on the next frame. Env TGSDK_NO_ADS=1
// (read at each call) makes no ad ready.
using System;
using UnityEngine;

namespace Together
{
    public static class TGSDK
    {
        public static Action<string> SDKInitFinishedCallback;
        public static Action<string> PreloadAdSuccessCallback;
        public static Action<string> PreloadAdFailedCallback;
        public static Action<string> InterstitialLoadedCallback;
        public static Action<string> InterstitialVideoLoadedCallback;
        public static Action<string> AwardVideoLoadedCallback;
        public static Action<string, string> AdShowSuccessCallback;
        public static Action<string, string, string> AdShowFailedCallback;
        public static Action<string, string, bool> AdCloseCallback;
        public static Action<string, string> AdClickCallback;

        static bool preloaded;
        static string showing;
        static int showFrame;

        static bool NoAds { get { return Environment.GetEnvironmentVariable("TGSDK_NO_ADS") == "1"; } }

        public static void Initialize(string appId)
        {
            // appId is never read in this stub.
            SDKInitFinishedCallback?.Invoke("");
        }

        public static void PreloadAd()
        {
            if (NoAds)
            {
                PreloadAdFailedCallback?.Invoke("no ad");
                return;
            }
            preloaded = true;
            PreloadAdSuccessCallback?.Invoke("");
            InterstitialLoadedCallback?.Invoke("");
            InterstitialVideoLoadedCallback?.Invoke("");
            AwardVideoLoadedCallback?.Invoke("");
        }

        public static bool CouldShowAd(string sceneId)
        {
            return preloaded && !NoAds;
        }

        public static void ShowAd(string sceneId)
        {
            Debug.Log("[ad] showing " + sceneId);
            showing = sceneId;
            showFrame = Time.frameCount;
            StandIn.FrameUpdate -= Update;
            StandIn.FrameUpdate += Update;
            StandIn.Resetting -= Drop;
            StandIn.Resetting += Drop;
        }

        // An ad shown before the engine's Reset is dropped.
        static void Drop()
        {
            showing = null;
            StandIn.FrameUpdate -= Update;
        }

        static void Update()
        {
            if (showing == null || Time.frameCount == showFrame) return;
            string scene = showing;
            showing = null;
            StandIn.FrameUpdate -= Update;
            if (!CouldShowAd(scene))
            {
                Debug.Log("[ad] failed " + scene);
                AdShowFailedCallback?.Invoke(scene, "", "no ad ready");
                return;
            }
            AdShowSuccessCallback?.Invoke(scene, "");
            Debug.Log("[ad] closed " + scene + ", watched to the end");
            AdCloseCallback?.Invoke(scene, "", true);
        }
    }
}
