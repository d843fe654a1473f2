/*
 * Bridges to Android Java classes. On Android, Start caches the UnityPlayer class, the current
 * activity and a utility class for other code to call. GetCountry reads the default
 * java.util.Locale and builds its text from the language and country codes. It returns an empty
 * string on other platforms or when a Java call throws.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

public class JcManager : MonoBehaviour
{
    public static JcManager Instance;
    public AndroidJavaObject U3dActivity;
    public AndroidJavaClass JcUtils;

    AndroidJavaClass jcUnityPlayer;
    /// <summary>
    /// Sets the static Instance and keeps this object alive across scenes; U3dActivity and JcUtils
    /// stay null until Start runs on Android.
    /// </summary>
    void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(this.gameObject);
    }

    // Use this for initialization
    void Start()
    {

        if (Application.platform == RuntimePlatform.Android)
        {
            jcUnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");

            U3dActivity = jcUnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

            JcUtils = new AndroidJavaClass("unitytoios.huan.com.unityandroidlibrary.UnityUtils");    
        }
    }

    public string GetCountry()
    {
        string str = "";
        if (Application.platform == RuntimePlatform.Android)
        {
            try
            {
                AndroidJavaClass jcLocale = new AndroidJavaClass("java.util.Locale");
                AndroidJavaObject locale = jcLocale.CallStatic<AndroidJavaObject>("getDefault");

                // Both codes are lowercased before StringBuilderTool.ToString receives them with
                // "_" between them.
                str = StringBuilderTool.ToString(locale.Call<string>("getLanguage").ToLower() , "_", locale.Call<string>("getCountry").ToLower() );					
            }
            catch (Exception e)
            {
                // Any failure is logged and swallowed, so callers see the empty string instead of
                // an exception.
                Debug.Log(e.Message);
            }
        }
        return str;
    }
}
