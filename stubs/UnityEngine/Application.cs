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
        ChineseSimplified,
        Spanish,
        Unknown,
    }

    public static class Application
    {
        internal static bool quitRequested; // the driver stops when this is set

        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        // The phone's language is the setting GAME_LANGUAGE (English when unset); a name this enum
        // lacks answers Unknown.
        public static SystemLanguage systemLanguage
        {
            get
            {
                var name = System.Environment.GetEnvironmentVariable("GAME_LANGUAGE");
                if (string.IsNullOrEmpty(name)) return SystemLanguage.English;
                return System.Array.IndexOf(System.Enum.GetNames(typeof(SystemLanguage)), name) >= 0 ? System.Enum.Parse<SystemLanguage>(name) : SystemLanguage.Unknown;
            }
        }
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
