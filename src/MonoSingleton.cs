/*
 * Gives each component type T one shared instance. The first read of Instance finds an existing T
 * in the scene or creates a GameObject named after the type to hold one. Awake overwrites the
 * stored instance with the object that woke. OnDestroy of the stored instance clears it, so the
 * next read searches or creates again.
 */
using System;
using UnityEngine;

public class MonoSingleton<T> : MonoBehaviour where T:MonoBehaviour
{

    /// <summary>
    /// singleton的实例。
    /// </summary>
    private static T s_Instance = null;

    public static T Instance {
        get {
            // Once s_IsCreated is true, the getter returns the stored value without checking it,
            // until OnDestroy resets the flag.
            if (!s_IsCreated)
            {
                if ((UnityEngine.Object)s_Instance == (UnityEngine.Object)null)
                {
                    s_Instance = UnityEngine.Object.FindObjectOfType(typeof(T)) as T;
                    if ((UnityEngine.Object)s_Instance == (UnityEngine.Object)null)
                    {
                        s_Instance = new GameObject(typeof(T).Name).AddComponent(typeof (T)) as T;
                    }
                    s_IsCreated = true;
                }
            }

            return s_Instance;
        }
    }

    protected virtual void Awake() 
    {
        s_Instance = this as T;
        s_IsCreated = true;
    }

    /// <summary>
    /// 监听销毁事件。
    /// </summary>
    protected virtual void OnDestroy() 
    {
        // Only the stored instance clears it; an older copy going away leaves the newer one.
        if (s_Instance != this as T)
            return;
        if (s_Instance)
            UnityEngine.Object.Destroy(s_Instance);

        s_Instance = null;
        s_IsCreated = false;
    }

   private static bool s_IsCreated = false;
}
