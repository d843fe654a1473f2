// Stand-in driver for Unity's player: where the assets and the save folder are, the frame loop, reset.
using System;
using System.IO;

namespace UnityEngine
{
    public static partial class StandIn
    {
        static string assetsRoot, saveDir;
        internal static bool inFrame, endOfFramePhase;

        // The Assets folder: env GAME_ASSETS, else the first folder up from the current directory
        // (then from the program's folder) that holds Assets/Resources.
        public static string AssetsRoot
        {
            get => assetsRoot ??= Environment.GetEnvironmentVariable("GAME_ASSETS") ?? FindAssets(Directory.GetCurrentDirectory()) ?? FindAssets(AppContext.BaseDirectory);
            set => assetsRoot = value;
        }
        static string FindAssets(string dir)
        {
            for (var d = new DirectoryInfo(dir); d != null; d = d.Parent)
                if (Directory.Exists(Path.Combine(d.FullName, "Assets", "Resources"))) return Path.Combine(d.FullName, "Assets");
            return null;
        }

        // Application.persistentDataPath: env GAME_SAVE_DIR, else <repo root>/.save.
        public static string SaveDir
        {
            get => saveDir ??= Environment.GetEnvironmentVariable("GAME_SAVE_DIR") ?? Path.Combine(Path.GetDirectoryName(AssetsRoot) ?? ".", ".save");
            set => saveDir = value;
        }

        // Raised once a frame after the coroutines resume and before LateUpdate (tweens advance here).
        public static event Action FrameUpdate;

        // Raised by Reset, so the other stand-ins drop what they hold for the old scene.
        public static event Action Resetting;

        public static void Frame()
        {
            inFrame = true;
            endOfFramePhase = false;
            Time.frames++;
            Input.BeginFrame();
            AudioSource.Tick(Time.deltaTime);
            Engine.RunStarts();
            Engine.RunUpdates(false);
            Coroutine.Resume(false);
            if (FrameUpdate != null) Engine.Call(FrameUpdate);
            Engine.RunUpdates(true);
            endOfFramePhase = true;
            Coroutine.Resume(true);
            Engine.FlushDestroyed();
            Input.EndFrame();
            inFrame = false;
        }

        public static void Wait(float seconds)
        {
            int n = (int)Math.Ceiling(seconds * Time.FramesPerSecond - 1e-4);
            for (int i = 0; i < n; i++) Frame();
        }

        // Destroys every object and clears the engine's own state; the save and assets folders stay.
        public static void Reset()
        {
            Resetting?.Invoke();
            Engine.Clear();
            Coroutine.Clear();
            Time.frames = 0;
            Input.Clear();
            AudioSource.playing.Clear();
            AssetLoader.Clear();
            UnityEngine.U2D.SpriteAtlasManager.Clear();
            Random.Seed(0);
            Screen.width = 1080;
            Screen.height = 1920;
            Application.quitRequested = false;
        }
    }
}
