// Stand-in for the player's touch screen and keys: the driver's command loop, pointer events sent to
// the topmost raycast target under the finger and delivered as Unity's event system does (to the
// nearest object up the tree with a handler), finding an object by its path, and the screen printed
// as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static partial class StandIn
    {
        static PointerEventData press;      // the pointer held down, between Down and Up
        static GameObject pressClick;       // the click handler under it when it went down

        // One command a line: wait <s>, click <path> [x y], down <path> [x y], up <path>,
        // drag <path> <dx> <dy>, key <KeyCode>, show, quit. Stops at quit, at Application.Quit or at
        // the end of input.
        public static void Run(TextReader input, TextWriter output)
        {
            Frame();
            string line;
            while (!Application.quitRequested && (line = input.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0) continue;
                int sp = line.IndexOf(' ');
                string cmd = sp < 0 ? line : line.Substring(0, sp), arg = sp < 0 ? "" : line.Substring(sp + 1).Trim();
                switch (cmd)
                {
                    case "wait":
                        if (float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out var s)) Wait(s);
                        else output.WriteLine("wait: not a number of seconds: " + arg);
                        break;
                    case "click":
                    case "down":
                    case "drag":
                        var (path, x, y) = PathAndPoint(arg);
                        if (cmd == "drag" && !x.HasValue) output.WriteLine("drag: no distance dx dy after '" + path + "'");
                        else if (cmd != "drag" && x.HasValue && !OnScreen(new Vector2(x.Value, y.Value))) output.WriteLine(cmd + ": the point " + x + " " + y + " is off the screen");
                        else if (!(cmd == "click" ? Click(path, x, y) : cmd == "down" ? Down(path, x, y) : Drag(path, x.Value, y.Value)))
                            output.WriteLine(cmd + ": no object that takes taps matches '" + path + "'" + (cmd == "drag" || !x.HasValue ? " at its centre" : " at that point"));
                        break;
                    case "up":
                        if (press == null) output.WriteLine("up: nothing is pressed");
                        else if (!Up(arg)) output.WriteLine("up: no object matches '" + arg + "'");
                        break;
                    case "key":
                        if (Enum.TryParse<KeyCode>(arg, true, out var k) && Enum.IsDefined(k)) Key(k);
                        else output.WriteLine("key: no key named '" + arg + "'");
                        break;
                    case "show": output.Write(Show()); break;
                    case "quit": return;
                    default: output.WriteLine("unknown command: " + line); break;
                }
            }
        }

        // "A/B 10 20": the last two words are the point when both are numbers.
        static (string, float?, float?) PathAndPoint(string arg)
        {
            var w = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (w.Length >= 3 && float.TryParse(w[^2], NumberStyles.Float, CultureInfo.InvariantCulture, out var x)
                && float.TryParse(w[^1], NumberStyles.Float, CultureInfo.InvariantCulture, out var y))
                return (string.Join(" ", w, 0, w.Length - 2), x, y);
            return (arg, null, null);
        }

        // ---- pointer and keys ----
        // Pointer down, up and click on the object at path, at (x, y) or at its centre; then a frame.
        // False when the tap would not reach it (see Tap).
        public static bool Click(string path, float? x = null, float? y = null)
        {
            var hit = Tap(path, x, y, out var at);
            if (hit == null) return false;
            Press(hit, at);
            Release(hit);
            Frame();
            return true;
        }

        public static bool Down(string path, float? x = null, float? y = null)
        {
            var hit = Tap(path, x, y, out var at);
            if (hit == null) return false;
            Press(hit, at);
            Frame();
            return true;
        }

        // Pointer down at the object's centre, begin drag, one drag by (dx, dy), pointer up and end
        // drag, in the order Unity sends them; a drag ends in no click. Then a frame.
        public static bool Drag(string path, float dx, float dy)
        {
            var hit = Tap(path, null, null, out var at);
            if (hit == null) return false;
            Press(hit, at);
            var data = press;
            var drag = Execute(Handler(hit, "BeginDrag"), "BeginDrag", data);
            data.delta = new Vector2(dx, dy);
            data.position = at + data.delta;
            Execute(drag, "Drag", data);
            Release(null);
            Execute(drag, "EndDrag", data);
            Frame();
            return true;
        }

        // Releases what Down pressed, over the object at path (a click when its click handler is
        // the one pressed); then a frame. False when nothing is pressed or the path matches nothing.
        public static bool Up(string path)
        {
            if (press == null) return false;
            var g = Find(path);
            Release(g);
            Frame();
            return g != null;
        }

        // Input.GetKeyDown(key) is true during the frame this runs.
        public static void Key(KeyCode key)
        {
            Input.Press(key);
            Frame();
        }

        // The pointer goes down at the point on g, the raycast target hit there.
        static void Press(GameObject g, Vector2 at)
        {
            var hit = new RaycastResult { gameObject = g, worldPosition = at };
            press = new PointerEventData { position = at, pointerEnter = g, pointerPressRaycast = hit, pointerCurrentRaycast = hit };
            pressClick = Handler(g, "PointerClick");
            press.pointerPress = Execute(Handler(g, "PointerDown"), "PointerDown", press) ?? pressClick;
        }

        static void Release(GameObject over)
        {
            var data = press;
            press = null;
            if (over != null && over != data.pointerEnter)
            {
                var at = over.transform.position;
                data.position = at;
                data.pointerEnter = over;
                data.pointerCurrentRaycast = new RaycastResult { gameObject = over, worldPosition = at };
            }
            Execute(data.pointerPress, "PointerUp", data);
            var click = over == null ? null : Handler(over, "PointerClick");
            if (click != null && click == pressClick) Execute(click, "PointerClick", data);
            data.pointerPress = null;
            pressClick = null;
        }

        static bool Handles(Component c, string evt)
        {
            if (c.destroyed) return false;
            if (c is PersistentCall p) return p.Fires(evt);
            if (c is Behaviour b && !b.isActiveAndEnabled) return false;
            return evt switch
            {
                "PointerDown" => c is IPointerDownHandler,
                "PointerUp" => c is IPointerUpHandler,
                "PointerClick" => c is IPointerClickHandler,
                "BeginDrag" => c is IBeginDragHandler,
                "Drag" => c is IDragHandler,
                _ => c is IEndDragHandler,
            };
        }

        // The nearest object from g up to the root with a handler for the event.
        static GameObject Handler(GameObject g, string evt)
        {
            for (var t = g.transform; t != null; t = t.parent)
                foreach (var c in t.gameObject.components)
                    if (Handles(c, evt)) return t.gameObject;
            return null;
        }

        // Every handler of the event on g, in component order; g, or null when it has none.
        static GameObject Execute(GameObject g, string evt, PointerEventData data)
        {
            if (Object.Dead(g)) return null;
            bool any = false;
            foreach (var c in g.components.ToArray())
            {
                if (!Handles(c, evt)) continue;
                any = true;
                if (c is PersistentCall p) { p.Invoke(data); continue; }
                try
                {
                    if (evt == "PointerDown") ((IPointerDownHandler)c).OnPointerDown(data);
                    else if (evt == "PointerUp") ((IPointerUpHandler)c).OnPointerUp(data);
                    else if (evt == "PointerClick") ((IPointerClickHandler)c).OnPointerClick(data);
                    else if (evt == "BeginDrag") ((IBeginDragHandler)c).OnBeginDrag(data);
                    else if (evt == "Drag") ((IDragHandler)c).OnDrag(data);
                    else ((IEndDragHandler)c).OnEndDrag(data);
                }
                catch (Exception e) { Engine.Report(e); }
            }
            return any ? g : null;
        }

        // ---- finding and showing ----
        // The first active object, in tree order, whose path from the scene root ends with path at a '/'.
        public static GameObject Find(string path) => First(path, g => true);

        // The same, among the objects that pass test.
        static GameObject First(string path, Func<GameObject, bool> test)
        {
            if (string.IsNullOrEmpty(path)) return null;
            GameObject Walk(Transform t, string full)
            {
                if (!t.gameObject.activeSelf) return null;
                if ((full == path || full.EndsWith("/" + path, StringComparison.Ordinal)) && test(t.gameObject)) return t.gameObject;
                foreach (var c in t.children.ToArray())
                {
                    var g = Walk(c, full + "/" + c.name);
                    if (g != null) return g;
                }
                return null;
            }
            foreach (var r in Engine.Roots())
            {
                var g = Walk(r.transform, r.name);
                if (g != null) return g;
            }
            return null;
        }

        // Where a tap on path lands, as Unity's event system finds it: the topmost raycast target
        // under the finger, at (x, y) or else at the centre of the match tried, which must be the
        // match or lie under it. The first match in tree order that such a tap reaches; null when
        // none does.
        static GameObject Tap(string path, float? x, float? y, out Vector2 at)
        {
            GameObject hit = null;
            var p = x.HasValue && y.HasValue ? new Vector2(x.Value, y.Value) : default;
            bool Reaches(GameObject g)
            {
                if (!x.HasValue || !y.HasValue)
                {
                    if (!(g.transform is RectTransform rt)) return false;
                    p = rt.WorldRect().center;
                }
                hit = TopAt(p);
                for (var t = hit?.transform; t != null; t = t.parent)
                    if (t == g.transform) return true;
                return false;
            }
            var found = First(path, Reaches);
            at = p;
            return found == null ? null : hit;
        }

        static bool OnScreen(Vector2 p) => p.x >= 0 && p.x <= Screen.width && p.y >= 0 && p.y <= Screen.height;

        // The topmost raycast target at the point: the last object drawn (in tree order) with an
        // enabled graphic that takes raycasts and holds the point, under no CanvasGroup that blocks
        // raycasts and inside every RectMask2D above it. None off the screen.
        static GameObject TopAt(Vector2 at)
        {
            GameObject top = null;
            if (!OnScreen(at)) return null;
            void Walk(Transform t)
            {
                var g = t.gameObject;
                if (!g.activeSelf) return;
                var cg = g.GetComponent<CanvasGroup>();
                if (cg != null && cg.enabled && !cg.blocksRaycasts) return;
                if (t is RectTransform rt)
                {
                    bool inside = rt.WorldRect().Contains(at);
                    var mask = g.GetComponent<UI.RectMask2D>();
                    if (!inside && mask != null && mask.enabled) return;
                    var gr = g.GetComponent<Graphic>();
                    if (inside && gr != null && gr.enabled && gr.raycastTarget) top = g;
                }
                foreach (var c in t.children.ToArray()) Walk(c);
            }
            foreach (var r in Engine.Roots()) Walk(r.transform);
            return top;
        }

        // One line per active object showing something: name (with the names of the unshown objects
        // above it up to the nearest shown one), "text", [sprite], fill, on/off of a toggle, alpha when
        // below 1, its centre (x,y) on screen, and * when it takes taps; indented under the nearest
        // shown object.
        // Objects under a CanvasGroup at alpha 0, or wholly outside a RectMask2D above them, are left
        // out. Then one line per playing sound.
        public static string Show()
        {
            var sb = new StringBuilder();
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "-- screen at {0:0.00}s --", Time.time));
            void Walk(Transform t, int depth, string prefix, float alpha, Rect? clip)
            {
                var g = t.gameObject;
                if (!g.activeSelf) return;
                foreach (var c in g.components)
                    if (c is CanvasGroup cg && cg.enabled) alpha *= cg.alpha;
                if (alpha <= 0.001f) return;
                if (t is RectTransform rt)
                {
                    var r = rt.WorldRect();
                    if (clip is Rect k && (r.xMax <= k.xMin || r.xMin >= k.xMax || r.yMax <= k.yMin || r.yMin >= k.yMax)) return;
                    var mask = g.GetComponent<UI.RectMask2D>();
                    if (mask != null && mask.enabled) clip = r;
                }
                var what = Describe(g, alpha);
                if (what != null)
                {
                    sb.Append(' ', depth * 2).Append(prefix).Append(g.name).AppendLine(what);
                    depth++;
                    prefix = "";
                }
                else prefix += g.name + "/";
                foreach (var c in t.children.ToArray()) Walk(c, depth, prefix, alpha, clip);
            }
            foreach (var r in Engine.Roots())
                if (r.activeInHierarchy) Walk(r.transform, 0, "", 1, null);
            foreach (var s in AudioSource.playing)
                sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "sound {0} {1:0.00}s{2}", s.clip.name, s.time, s.pitch != 1 ? " pitch " + s.pitch.ToString("0.##", CultureInfo.InvariantCulture) : ""));
            return sb.ToString();
        }

        static string Describe(GameObject g, float alpha)
        {
            var sb = new StringBuilder();
            float a = alpha;
            bool taps = false, shown = false;
            foreach (var c in g.components)
            {
                if (c is Behaviour b && !b.enabled) continue;
                if (c is Graphic gr)
                {
                    if (gr.color.a <= 0.001f) continue;
                    if (c is Text tx && tx.text.Length > 0) { sb.Append(" \"").Append(tx.text.Replace("\n", "\\n")).Append('"'); a = alpha * gr.color.a; shown = true; }
                    if (c is Image im && im.sprite != null)
                    {
                        sb.Append(" [").Append(im.sprite.name).Append(']');
                        if (im.fillAmount < 1) sb.Append(" fill ").Append(im.fillAmount.ToString("0.##", CultureInfo.InvariantCulture));
                        a = alpha * gr.color.a;
                        shown = true;
                    }
                }
                if (c is Toggle tg) { sb.Append(tg.isOn ? " on" : " off"); shown = true; }
                if (Handles(c, "PointerClick") || Handles(c, "PointerDown") || Handles(c, "PointerUp")) taps = true;
            }
            if (!shown && !taps) return null;
            if (a < 0.995f) sb.Append(" a=").Append(a.ToString("0.##", CultureInfo.InvariantCulture));
            Vector2 p = g.transform is RectTransform rt ? rt.WorldRect().center : (Vector2)g.transform.position;
            sb.Append(" (").Append((int)Math.Round(p.x)).Append(',').Append((int)Math.Round(p.y)).Append(')');
            if (taps) sb.Append(" *");
            return sb.ToString();
        }
    }
}
