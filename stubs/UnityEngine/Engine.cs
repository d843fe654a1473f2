// Stand-in for Unity's player loop internals: the scene's objects, Awake/OnEnable/Start/Update/
// LateUpdate/OnDisable/OnDestroy messages, delayed Destroy, Instantiate's tree cloning.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
        static readonly List<Object> doomed = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        internal static IEnumerable<GameObject> Roots()
        {
            foreach (var g in objects.ToArray())
                if (g.transform.parent == null) yield return g;
        }

        internal static void Report(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        static MethodInfo Message(Type type, string name)
        {
            if (messages.TryGetValue((type, name), out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(Object); t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return messages[(type, name)] = m;
        }
        static void Send(Behaviour b, string name)
        {
            var m = Message(b.GetType(), name);
            if (m == null) return;
            try
            {
                var r = m.Invoke(b, null);
                // Any message that returns an IEnumerator is run as a coroutine here, Awake
                // included; in Unity, Start may be a coroutine but Awake may not.
                if (r is IEnumerator e && b is MonoBehaviour mb) mb.StartCoroutine(e);
            }
            catch (Exception e) { Report(e); }
        }
        static Action Delegate(Behaviour b, string name)
        {
            var m = Message(b.GetType(), name);
            return m == null || m.ReturnType != typeof(void) ? null : (Action)System.Delegate.CreateDelegate(typeof(Action), b, m);
        }
        internal static void Call(Action a)
        {
            try { a(); } catch (Exception e) { Report(e); }
        }

        // A GameObject joins the scene: new GameObject(), or a finished clone.
        internal static void Enter(GameObject g)
        {
            g.inScene = true;
            objects.Add(g);
            foreach (var c in g.components) Register(c);
        }
        static void Register(Component c)
        {
            if (!(c is Behaviour b)) return;
            b.update = Delegate(b, "Update");
            b.lateUpdate = Delegate(b, "LateUpdate");
            behaviours.Add(b);
        }
        internal static void Added(Component c)
        {
            Register(c);
            if (c is Behaviour b && c.go.activeInHierarchy) Wake(b);
        }

        internal static void Wake(Behaviour b)
        {
            if (b.destroyed) return;
            if (!b.awoken) { b.awoken = true; Send(b, "Awake"); }
            if (b.enabled && !b.enabledCalled && !b.destroyed && b.go.activeInHierarchy) { b.enabledCalled = true; Send(b, "OnEnable"); }
        }
        internal static void Sleep(Behaviour b)
        {
            if (!b.enabledCalled) return;
            b.enabledCalled = false;
            Send(b, "OnDisable");
        }

        // Objects under g (g included) that are active in themselves, parents first.
        static List<GameObject> Subtree(GameObject g, bool activeOnly)
        {
            var list = new List<GameObject>();
            void Walk(Transform t)
            {
                if (activeOnly && t != g.transform && !t.gameObject.m_Active) return;
                list.Add(t.gameObject);
                foreach (var c in t.children.ToArray()) Walk(c);
            }
            Walk(g.transform);
            return list;
        }

        internal static void ActiveChanged(GameObject g, bool was)
        {
            if (!g.inScene || g.activeInHierarchy == was) return;
            if (was) Deactivate(g); else Activate(g);
        }
        static void Activate(GameObject g)
        {
            foreach (var o in Subtree(g, true))
                foreach (var c in o.components.ToArray())
                    if (c is Behaviour b && o.activeInHierarchy) Wake(b);
        }
        static void Deactivate(GameObject g)
        {
            foreach (var o in Subtree(g, true))
                foreach (var c in o.components.ToArray())
                    if (c is Behaviour b) Disable(b);
        }
        static void Disable(Behaviour b)
        {
            Sleep(b);
            if (b is MonoBehaviour mb) mb.StopAllCoroutines();
        }

        // AddComponent<RectTransform>() on a plain object: the RectTransform takes the Transform's place.
        internal static RectTransform ToRect(GameObject g)
        {
            var old = g.transform;
            var rt = new RectTransform { go = g, m_LocalRotation = old.m_LocalRotation, m_LocalScale = old.m_LocalScale };
            g.components[0] = rt;
            int i = old.m_Parent?.children.IndexOf(old) ?? -1;
            var p = old.m_Parent;
            old.Link(null, -1);
            rt.Link(p, i);
            rt.m_LocalPosition = old.m_LocalPosition;
            foreach (var c in old.children.ToArray()) c.Link(rt, -1);
            old.destroyed = true;
            return rt;
        }

        internal static Object FindObjectOfType(Type type)
        {
            foreach (var g in objects)
            {
                if (g.destroyed || !g.activeInHierarchy) continue;
                if (type.IsInstanceOfType(g)) return g;
                var c = g.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        // ---- the frame ----
        internal static void RunStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (var b in behaviours.ToArray())
                {
                    if (b.started || !b.enabledCalled || b.destroyed) continue;
                    b.started = any = true;
                    Send(b, "Start");
                }
            }
        }
        internal static void RunUpdates(bool late)
        {
            foreach (var b in behaviours.ToArray())
            {
                var a = late ? b.lateUpdate : b.update;
                if (a != null && b.started && b.enabledCalled && !b.destroyed) Call(a);
            }
        }

        internal static void QueueDestroy(Object o)
        {
            if (!doomed.Contains(o)) doomed.Add(o);
        }
        internal static void FlushDestroyed()
        {
            while (doomed.Count > 0)
            {
                var o = doomed[0];
                doomed.RemoveAt(0);
                DestroyNow(o);
            }
        }
        internal static void DestroyNow(Object o)
        {
            if (Object.Dead(o)) return;
            if (o is GameObject g) DestroyTree(g);
            else if (o is Component c) DestroyComponent(c, true);
            else o.destroyed = true;
        }
        static void DestroyTree(GameObject g)
        {
            var all = Subtree(g, false);
            if (g.activeInHierarchy) Deactivate(g);
            foreach (var o in all)
                foreach (var c in o.components.ToArray()) DestroyComponent(c, false);
            g.transform.Link(null, -1);
            foreach (var o in all) { o.destroyed = true; objects.Remove(o); }
        }
        static void DestroyComponent(Component c, bool detach)
        {
            if (c.destroyed) return;
            if (c is Behaviour b)
            {
                Disable(b);
                if (b.awoken) Send(b, "OnDestroy");
                behaviours.Remove(b);
            }
            c.destroyed = true;
            if (detach) c.go.components.Remove(c);
        }

        internal static void Clear()
        {
            for (int i = 0; i < 3 && objects.Count > 0; i++)
            {
                foreach (var g in new List<GameObject>(Roots())) DestroyNow(g);
                FlushDestroyed();
            }
            foreach (var g in objects) g.destroyed = true;
            objects.Clear();
            behaviours.Clear();
            doomed.Clear();
        }

        // ---- Instantiate ----
        internal static Object Clone(Object original, Transform parent)
        {
            if (Object.Dead(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject g) return CloneTree(g, parent, null);
            if (original is Component c)
            {
                var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
                CloneTree(c.go, parent, map);
                return map[c];
            }
            var copy = original.ShallowCopy();
            copy.name = original.name + "(Clone)";
            return copy;
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            map ??= new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            GameObject Build(GameObject s, Transform into)
            {
                var d = new GameObject(s.name, false, s.transform is RectTransform) { m_Active = s.m_Active };
                map[s] = d;
                map[s.transform] = d.transform;
                pairs.Add((s.transform, d.transform));
                for (int i = 1; i < s.components.Count; i++)
                {
                    var sc = s.components[i];
                    var dc = (Component)Activator.CreateInstance(sc.GetType(), true);
                    d.Attach(dc);
                    map[sc] = dc;
                    pairs.Add((sc, dc));
                }
                d.transform.Link(into, -1);
                foreach (var ch in s.transform.children) Build(ch.gameObject, d.transform);
                return d;
            }
            var root = Build(source, null);
            foreach (var (s, d) in pairs) Serial.CopyFields(s, d, o => map.TryGetValue(o, out var m) ? m : o);
            root.name = source.name + "(Clone)";
            root.transform.Link(parent, -1);
            var all = Subtree(root, false);
            foreach (var o in all) Enter(o);
            if (root.activeInHierarchy) Activate(root);
            return root;
        }
    }
}
