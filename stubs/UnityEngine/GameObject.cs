// Stand-in for Unity's GameObject: active state, the component list and component lookup.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal bool m_Active = true;
        internal readonly List<Component> components = new List<Component>();
        internal bool inScene; // false for prefab assets, which are only cloned

        public GameObject(string name) : this(name, true, false) { }
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var t in components) AddComponent(t);
        }
        internal GameObject(string name, bool scene, bool ui)
        {
            this.name = name;
            Attach(ui ? new RectTransform() : new Transform());
            if (scene) Engine.Enter(this);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => m_Active;
        public bool activeInHierarchy
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                    if (!t.gameObject.m_Active) return false;
                return inScene;
            }
        }

        public void SetActive(bool value)
        {
            if (m_Active == value) return;
            bool was = activeInHierarchy;
            m_Active = value;
            Engine.ActiveChanged(this, was);
        }

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(RectTransform) && !(transform is RectTransform))
                return Engine.ToRect(this);
            // Unity adds the components named by RequireComponent and refuses a second Transform,
            // but this stub does neither and just appends a new instance of any type it is given.
            var c = (Component)Activator.CreateInstance(componentType, true);
            Attach(c);
            if (inScene) Engine.Added(c);
            return c;
        }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (var c in components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        // As Unity: only objects active in the hierarchy are searched.
        public Component GetComponentInParent(Type type)
        {
            for (var t = transform; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                var c = t.gameObject.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }
        public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));
    }
}
