using UnityEngine;

public class PlatformManager : SimpleSingleton<PlatformManager>
{
    public void OnRateToHuawei()
    {
        RateToOther("guitar.music.tiles.games", "com.android.vending");
    }
    public static void RateToOther(string appPkg, string marketPkg)
    {
        if (!Application.isEditor)
        {
            AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
            AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
            intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_VIEW"));
            AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
            // The app package is joined to the URI unescaped, so it must be a plain package name.
            AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "market://details?id=" + appPkg);
            intentObject.Call<AndroidJavaObject>("setData", uriObject);
            // setPackage makes only that store app handle the intent; if it is not installed,
            // Android's startActivity throws ActivityNotFoundException.
            intentObject.Call<AndroidJavaObject>("setPackage", marketPkg);
            AndroidJavaClass unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
            activity.Call("startActivity", intentObject);
        }
    }
}
