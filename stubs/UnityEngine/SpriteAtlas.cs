// Stand-in for Unity's UnityEngine.U2D SpriteAtlas (read from a .spriteatlas JSON) and SpriteAtlasManager.
using System;
using System.Collections.Generic;

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        internal readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();
        public Sprite GetSprite(string name) => sprites.TryGetValue(name, out var s) ? s : null;
    }

    public static class SpriteAtlasManager
    {
        // Nothing here late-binds atlases, so the event is never raised.
#pragma warning disable CS0414
        public static event Action<string, Action<SpriteAtlas>> atlasRequested;
#pragma warning restore CS0414
        internal static void Clear() => atlasRequested = null;
    }
}
