// Stand-in for Unity's Time: simulated at a fixed 60 frames a second, so runs are alike.
namespace UnityEngine
{
    public static class Time
    {
        internal const int FramesPerSecond = 60;
        internal static int frames;
        public static float time => (float)((double)frames / FramesPerSecond);
        public static float deltaTime => 1f / FramesPerSecond;
        public static int frameCount => frames;
        public static float realtimeSinceStartup => time;
    }
}
