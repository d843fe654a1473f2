// Stand-in for Unity's Application, Screen, SystemInfo, RuntimePlatform and SystemLanguage: a phone.
namespace UnityEngine
{
    public enum RuntimePlatform
    {
        Android = 11,
    }

    public enum SystemLanguage
    {
        English = 10,
    }

    public static class Application
    {
        internal static bool quitRequested; // the driver stops when this is set

        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static string dataPath => StandIn.AssetsRoot;
        public static string streamingAssetsPath => StandIn.AssetsRoot + "/StreamingAssets";
        public static string persistentDataPath => StandIn.SaveDir;

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            quitRequested = true;
        }
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1080;
        public static int height { get; internal set; } = 1920;
        public static float dpi => 440;
    }

    public static class SystemInfo
    {
        public static int systemMemorySize => 4096;
        public static string deviceModel => "StandIn Phone";
    }
}
