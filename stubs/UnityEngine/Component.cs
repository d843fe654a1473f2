// Stand-in for Unity's Component, Behaviour and MonoBehaviour (enabled state, coroutines).
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Of Unity's Component members, only gameObject, transform, name, GetComponent&lt;T&gt; and
    /// GetComponentInParent&lt;T&gt; exist here. GetComponents, GetComponentInChildren, tag,
    /// CompareTag and SendMessage are absent, unlike in Unity.
    /// </summary>
    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go.transform;
        internal override string GetName() => go.name;
        internal override void SetName(string value) => go.name = value;

        public T GetComponent<T>() => go.GetComponent<T>();
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;
        internal bool awoken, enabledCalled, started;
        internal Action update, lateUpdate;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (go != null && go.activeInHierarchy)
                {
                    if (value) Engine.Wake(this); else Engine.Sleep(this);
                }
            }
        }
        public bool isActiveAndEnabled => m_Enabled && go != null && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Coroutine.Start(this, routine, null);

        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

        public Coroutine StartCoroutine(string methodName, object value)
        {
            for (var t = GetType(); t != null; t = t.BaseType)
            {
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != methodName || m.GetParameters().Length > 1) continue;
                    var args = m.GetParameters().Length == 1 ? new[] { value } : null;
                    IEnumerator routine;
                    try { routine = m.Invoke(this, args) as IEnumerator; }
                    catch (TargetInvocationException e) { Engine.Report(e.InnerException); return null; }
                    return Coroutine.Start(this, routine, methodName);
                }
            }
            Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
            return null;
        }

        /// <summary>
        /// Only the string overload exists here. A coroutine started from an IEnumerator has no
        /// method name, and Unity's StopCoroutine(Coroutine) and StopCoroutine(IEnumerator) are
        /// absent.
        /// </summary>
        public void StopCoroutine(string methodName) => Coroutine.Stop(c => ReferenceEquals(c.owner, this) && c.method == methodName);
        public void StopAllCoroutines() => Coroutine.Stop(c => ReferenceEquals(c.owner, this));
    }
}
