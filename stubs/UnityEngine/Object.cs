// Stand-in for Unity's Object: name, the "destroyed == null" rule, Instantiate, Destroy, FindObjectOfType.
using System;

namespace UnityEngine
{
    public class Object
    {
        string m_Name = "";
        internal bool destroyed;

        public string name { get => GetName(); set => SetName(value); }
        internal virtual string GetName() => m_Name;
        internal virtual void SetName(string value) => m_Name = value;

        internal static bool Dead(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Dead(o);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name + " (" + GetType().FullName + ")";

        internal Object ShallowCopy() => (Object)MemberwiseClone();

        // Takes effect at the end of the current frame (of the next one when called between frames).
        public static void Destroy(Object obj)
        {
            if (!Dead(obj)) Engine.QueueDestroy(obj);
        }

        public static Object Instantiate(Object original) => Engine.Clone(original, null);
        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null);

        public static Object FindObjectOfType(Type type) => Engine.FindObjectOfType(type);

        // There is one scene and it is never unloaded.
        public static void DontDestroyOnLoad(Object target) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        /// <summary>
        /// The menu name is dropped here, while Unity keeps it and exposes it as componentMenu.
        /// </summary>
        public AddComponentMenu(string menuName) { }
    }
}
