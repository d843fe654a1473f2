// Stand-in for Unity's asset import: reads the JSON prefabs and scriptable assets, WAV clips, text
// and sprite atlases of the contract's asset format, once per file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine.U2D;

namespace UnityEngine
{
    internal static class AssetLoader
    {
        /// <summary>
        /// Only these six extensions are ever read, so images, audio other than WAV, and any other
        /// files are skipped. Unity's import also brings in textures and many other asset types.
        /// </summary>
        static readonly string[] kinds = { ".prefab", ".asset", ".wav", ".txt", ".csv", ".spriteatlas" };
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static Dictionary<string, Vector2> spriteSizes;
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        internal static void Clear()
        {
            cache.Clear();
            spriteSizes = null;
            AssetBundle.Clear();
        }

        internal static IEnumerable<string> Files(string dir, SearchOption option) =>
            Directory.GetFiles(dir, "*", option).Where(f => kinds.Contains(Path.GetExtension(f).ToLowerInvariant())).OrderBy(f => f, StringComparer.Ordinal);

        // The asset at pathNoExt (any known extension, names matched without case) that fits want.
        internal static Object Load(string pathNoExt, Type want)
        {
            var dir = Path.GetDirectoryName(pathNoExt);
            var stem = Path.GetFileName(pathNoExt);
            if (!Directory.Exists(dir)) return null;
            foreach (var f in Files(dir, SearchOption.TopDirectoryOnly))
            {
                if (!string.Equals(Path.GetFileNameWithoutExtension(f), stem, StringComparison.OrdinalIgnoreCase)) continue;
                var o = Fit(LoadFile(f), want);
                if (o != null) return o;
            }
            return null;
        }

        // A prefab also answers for any component type on its root.
        internal static Object Fit(Object o, Type want)
        {
            if (o == null) return null;
            if (want.IsInstanceOfType(o)) return o;
            if (o is GameObject g && typeof(Component).IsAssignableFrom(want)) return g.GetComponent(want);
            return null;
        }

        internal static Object LoadFile(string file)
        {
            file = Path.GetFullPath(file);
            if (cache.TryGetValue(file, out var hit) && !Object.Dead(hit)) return hit;
            var name = Path.GetFileNameWithoutExtension(file);
            Object o = null;
            try
            {
                switch (Path.GetExtension(file).ToLowerInvariant())
                {
                    case ".prefab": o = LoadPrefab(file, name); break;
                    case ".asset": o = LoadScriptable(file); break;
                    case ".wav": o = AudioClip.FromWav(file); break;
                    case ".spriteatlas": o = LoadAtlas(file); break;
                    default: o = new TextAsset(File.ReadAllText(file)); break;
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Cannot load asset " + file + ": " + e.GetType().Name + ": " + (e.InnerException ?? e).Message);
                return null;
            }
            if (o == null) return null;
            o.name = name;
            return cache[file] = o;
        }

        // Unload(true) of a bundle: its assets are destroyed.
        internal static void Forget(Object o)
        {
            foreach (var k in cache.Where(p => ReferenceEquals(p.Value, o)).Select(p => p.Key).ToList()) cache.Remove(k);
            if (o is GameObject g) Engine.DestroyNow(g); else o.destroyed = true;
        }

        static Type FindType(string name, Type baseType)
        {
            if (types.TryGetValue(name, out var t) && baseType.IsAssignableFrom(t)) return t;
            for (int pass = 0; pass < 2; pass++)
            {
                if (pass == 1) LoadReferencedAssemblies();
                foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] all;
                    try { all = a.GetTypes(); } catch (ReflectionTypeLoadException e) { all = e.Types.Where(x => x != null).ToArray(); }
                    foreach (var x in all)
                        if (x.Name == name && !x.IsAbstract && !x.ContainsGenericParameters && baseType.IsAssignableFrom(x)) return types[name] = x;
                }
            }
            throw new FormatException("no " + baseType.Name + " type named '" + name + "'");
        }
        static void LoadReferencedAssemblies()
        {
            var known = new HashSet<string>(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name));
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
                foreach (var r in a.GetReferencedAssemblies())
                    if (known.Add(r.Name) && !r.Name.StartsWith("System") && !r.Name.StartsWith("Microsoft"))
                        try { Assembly.Load(r); } catch (Exception) { }
        }

        // ---- object references in asset JSON ----
        // "@<path under Assets>" is an asset; a Sprite is named plainly; inside a prefab, anything
        // else is a path from the prefab's root ("." the root, "A/B" the child B of its child A).
        static Object Resolve(string value, Type type, GameObject root, string file)
        {
            if (value.StartsWith("@"))
            {
                var asset = Load(StandIn.AssetsRoot + "/" + value.Substring(1), typeof(Component).IsAssignableFrom(type) ? typeof(GameObject) : type);
                var o = asset == null ? null : Fit(asset, type);
                if (o == null) Debug.LogError(file + ": no " + type.Name + " asset at " + value);
                return o;
            }
            if (type == typeof(Sprite)) return NamedSprite(value);
            var g = root == null ? null : Node(root, value);
            var r = g == null ? null : type == typeof(GameObject) ? g : (Object)g.GetComponent(type);
            if (r == null) Debug.LogError(file + ": no " + type.Name + " at '" + value + "'");
            return r;
        }
        static GameObject Node(GameObject root, string path)
        {
            if (path == ".") return root;
            var t = root.transform.Find(path);
            return t == null ? null : t.gameObject;
        }

        internal static Sprite NamedSprite(string name)
        {
            if (spriteSizes == null)
            {
                spriteSizes = new Dictionary<string, Vector2>();
                var dir = StandIn.AssetsRoot + "/StreamingAssets";
                if (Directory.Exists(dir))
                    foreach (var f in Directory.GetFiles(dir, "*.spriteatlas", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                        foreach (var s in ((SpriteAtlas)LoadFile(f))?.sprites.Values ?? Enumerable.Empty<Sprite>())
                            spriteSizes.TryAdd(s.name, s.rect.size);
            }
            spriteSizes.TryGetValue(name, out var size);
            return new Sprite(name, size.x, size.y);
        }

        static SpriteAtlas LoadAtlas(string file)
        {
            using var doc = JsonDocument.Parse(File.ReadAllText(file));
            var atlas = new SpriteAtlas();
            foreach (var p in doc.RootElement.GetProperty("sprites").EnumerateObject())
            {
                var wh = p.Value.EnumerateArray().Select(x => x.GetSingle()).ToArray();
                atlas.sprites[p.Name] = new Sprite(p.Name, wh[0], wh[1]);
            }
            return atlas;
        }

        static ScriptableObject LoadScriptable(string file)
        {
            using var doc = JsonDocument.Parse(File.ReadAllText(file));
            var e = doc.RootElement;
            var so = (ScriptableObject)Serial.New(FindType(e.GetProperty("type").GetString(), typeof(ScriptableObject)));
            Serial.ReadFields(so, e, (v, t) => Resolve(v, t, null, file), k => Debug.LogError(file + ": no field '" + k + "'"), "type");
            return so;
        }

        // ---- prefabs ----
        static GameObject LoadPrefab(string file, string name)
        {
            using var doc = JsonDocument.Parse(File.ReadAllText(file));
            var comps = new List<(Component, JsonElement)>();
            var root = Node(doc.RootElement, null, comps, file);
            root.name = name;
            cache[file] = root; // a prefab may name itself
            foreach (var (c, e) in comps)
                Serial.ReadFields(c, e, (v, t) => Resolve(v, t, root, file), k => Debug.LogError(file + ": " + c.GetType().Name + " has no field '" + k + "'"), "type", "listeners");
            foreach (var (c, e) in comps)
            {
                if (!e.TryGetProperty("listeners", out var ls)) continue;
                foreach (var l in ls.EnumerateArray())
                {
                    var target = Node(root, l.GetProperty("target").GetString());
                    if (target == null) Debug.LogError(file + ": no listener target '" + l.GetProperty("target").GetString() + "'");
                    else PersistentCall.Add(c, l.GetProperty("event").GetString(), target, l.GetProperty("method").GetString());
                }
            }
            return root;
        }

        static GameObject Node(JsonElement n, Transform parent, List<(Component, JsonElement)> comps, string file)
        {
            bool ui = !(n.TryGetProperty("ui", out var u) && u.ValueKind == JsonValueKind.False);
            var g = new GameObject(n.GetProperty("name").GetString(), false, ui);
            var t = g.transform;
            t.Link(parent, -1);
            float[] F(string key) => n.TryGetProperty(key, out var a) ? a.EnumerateArray().Select(x => x.GetSingle()).ToArray() : null;
            if (n.TryGetProperty("active", out var act)) g.m_Active = act.GetBoolean();
            if (t is RectTransform rt)
            {
                var an = F("anchors");
                if (an != null) { rt.anchorMin = new Vector2(an[0], an[1]); rt.anchorMax = new Vector2(an[2], an[3]); }
                var r = F("rect");
                if (r != null) { rt.anchoredPosition = new Vector2(r[0], r[1]); rt.sizeDelta = new Vector2(r[2], r[3]); }
                if (F("pivot") is float[] pv) rt.pivot = new Vector2(pv[0], pv[1]);
            }
            if (F("rot") is float[] rot) t.localEulerAngles = new Vector3(rot[0], rot[1], rot[2]);
            foreach (var p in n.EnumerateObject())
                if (Array.IndexOf(new[] { "name", "active", "ui", "rect", "anchors", "pivot", "rot", "comps", "children" }, p.Name) < 0)
                    Debug.LogError(file + ": unknown key '" + p.Name + "' on " + g.name);
            if (n.TryGetProperty("comps", out var cs))
                foreach (var c in cs.EnumerateArray())
                {
                    var comp = g.AddComponent(FindType(c.GetProperty("type").GetString(), typeof(Component)));
                    comps.Add((comp, c));
                }
            if (n.TryGetProperty("children", out var ch))
                foreach (var c in ch.EnumerateArray()) Node(c, t, comps, file);
            return g;
        }
    }
}
