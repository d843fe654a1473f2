// Stand-in for Unity's asset classes: Resources, AssetBundle (a folder), TextAsset, ScriptableObject, Sprite, Texture.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        static string Root => StandIn.AssetsRoot + "/Resources/";
        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type systemTypeInstance) => AssetLoader.Load(Root + path, systemTypeInstance);

        // Every asset in the folder and its subfolders.
        public static Object[] LoadAll(string path)
        {
            var dir = Root + path.TrimEnd('/');
            var list = new List<Object>();
            if (Directory.Exists(dir))
                foreach (var f in AssetLoader.Files(dir, SearchOption.AllDirectories))
                    if (AssetLoader.LoadFile(f) is Object o) list.Add(o);
            return list.ToArray();
        }

        /// <summary>
        /// Frees nothing and hands back an operation that already counts as done; Unity's call
        /// unloads the assets that nothing references any more.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
    }

    // A bundle is a folder under StreamingAssets; its assets are the files in it.
    public class AssetBundle : Object
    {
        static readonly HashSet<string> open = new HashSet<string>();
        string folder;
        readonly List<Object> loaded = new List<Object>();

        public static AssetBundle LoadFromFile(string path)
        {
            if (!Directory.Exists(path)) return null;
            var full = Path.GetFullPath(path);
            if (!open.Add(full))
            {
                Debug.LogError("The AssetBundle '" + path + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                return null;
            }
            return new AssetBundle { folder = full, name = Path.GetFileName(full) };
        }

        public Object LoadAsset(string name) => LoadAsset(name, typeof(Object));
        public T LoadAsset<T>(string name) where T : Object => (T)LoadAsset(name, typeof(T));
        public Object LoadAsset(string name, Type type) => Keep(AssetLoader.Load(Path.Combine(folder, name), type));

        public T[] LoadAllAssets<T>() where T : Object
        {
            var list = new List<T>();
            foreach (var f in AssetLoader.Files(folder, SearchOption.TopDirectoryOnly))
                if (AssetLoader.Fit(AssetLoader.LoadFile(f), typeof(T)) is T t) list.Add((T)Keep(t));
            return list.ToArray();
        }

        Object Keep(Object o)
        {
            if (o != null && !loaded.Contains(o)) loaded.Add(o);
            return o;
        }

        // With unloadAllLoadedObjects, the assets loaded from the bundle are destroyed too.
        public void Unload(bool unloadAllLoadedObjects)
        {
            open.Remove(folder);
            if (unloadAllLoadedObjects)
                foreach (var o in loaded) AssetLoader.Forget(o);
            loaded.Clear();
            destroyed = true;
        }

        internal static void Clear() => open.Clear();
    }

    public class TextAsset : Object
    {
        readonly string m_Text;
        public TextAsset(string text) { m_Text = text; }
        public string text => m_Text;
        public override string ToString() => m_Text;
    }

    public class ScriptableObject : Object { }

    public class Texture : Object { }

    // Art is blank: a sprite is its name and size.
    public sealed class Sprite : Object
    {
        readonly Rect m_Rect;
        internal Sprite(string name, float width, float height)
        {
            this.name = name;
            m_Rect = new Rect(0, 0, width, height);
        }
        public Rect rect => m_Rect;
    }
}
