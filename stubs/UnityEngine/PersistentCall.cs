// Stand-in for Unity's persistent (editor-wired) listeners: a hidden component on the owner's object
// holding the event's name, the target object and the method's name, so Instantiate clones it and
// re-points the target into the clone. Events: PointerClick, PointerDown, PointerUp (a pointer event
// reaching the owner's object), Click (Button.onClick), ValueChanged (Toggle.onValueChanged, bool).
using System;
using System.Reflection;

namespace UnityEngine
{
    internal sealed class PersistentCall : Component
    {
        [SerializeField] Component owner;
        [SerializeField] string eventName;
        [SerializeField] GameObject target;
        [SerializeField] string method;

        internal static void Add(Component owner, string eventName, GameObject target, string method)
        {
            var p = owner.gameObject.AddComponent<PersistentCall>();
            p.owner = owner;
            p.eventName = eventName;
            p.target = target;
            p.method = method;
        }

        // A pointer event reaching this object: fires while the owner is enabled.
        internal bool Fires(string evt) => eventName == evt && !Dead(owner) && !(owner is Behaviour b && !b.isActiveAndEnabled);

        // The owner's own events (Click, ValueChanged).
        internal static void Fire(Component owner, string evt, object arg)
        {
            foreach (var c in owner.gameObject.components.ToArray())
                if (c is PersistentCall p && ReferenceEquals(p.owner, owner) && p.eventName == evt) p.Invoke(arg);
        }

        // The method on the first component of the target that has it: with the argument when it
        // takes one parameter that fits it, else with none.
        internal void Invoke(object arg)
        {
            if (Dead(target)) return;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            foreach (var c in target.components.ToArray())
                for (var t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
                    foreach (var m in t.GetMethods(flags))
                    {
                        if (m.Name != method) continue;
                        var ps = m.GetParameters();
                        if (ps.Length > 1 || ps.Length == 1 && !(arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg))) continue;
                        try { m.Invoke(c, ps.Length == 1 ? new[] { arg } : null); }
                        catch (Exception e) { Engine.Report(e); }
                        return;
                    }
            Debug.LogError("Persistent listener: no method '" + method + "' on " + target.name);
        }
    }
}
