/*
 * Keeps reusable instances of the prefabs found under the Resources folder "Prefabs/Note", grouped
 * by prefab name. PreLoad must run first, because it builds the name-to-prefab table and an empty
 * free list and in-use list for each name, and New and Store index those dictionaries directly.
 * New hands out a free instance or makes a new one and marks it in use, and Store moves it back to
 * the free list. ReInitPool returns every instance to the free lists and repositions them, and the
 * DestroyPool overloads destroy instances.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameObjPool : SingleTPool<GameObjPool>
{
    /// <summary>
    /// 整体池
    /// </summary>
    public Dictionary<string, List<GameObject>> poolDic = new Dictionary<string, List<GameObject>>();
    /// <summary>
    /// Instances given out by New and not yet returned by Store, listed under each prefab name.
    /// </summary>
    public Dictionary<string, List<GameObject>> UsingDic = new Dictionary<string, List<GameObject>>();
    /// <summary>
    /// Holds the component that New&lt;T&gt; found for each instance, so GetComponent runs only
    /// once per object. The key is the object alone, so a later call with a different T gets the
    /// first cached component cast to that T.
    /// </summary>
    private Dictionary<GameObject, Component> objMonoDic = new Dictionary<GameObject, Component>();
    private Dictionary<string, GameObject> objDic = new Dictionary<string, GameObject>();
    private GameObject temp;
    private Component mono;

    public void PreLoad()
    {
        // Loading happens once. While the prefab table is non-empty, a later call returns here and
        // the existing lists are kept.
        if (objDic.Count != 0)
            return;
        //Prefabs/Note
        Object[] os = Resources.LoadAll("Prefabs/Note");
        foreach (var item in os)
        {
            objDic[item.name] = item as GameObject;

            poolDic[item.name] = new List<GameObject>();
            UsingDic[item.name] = new List<GameObject>();
        }
    }

    /// <summary>
    /// 预加载
    /// </summary>
    public void PreLoadInstance()
    {
    }

    public void UnLoad()
    {
        objDic.Clear();
        Resources.UnloadUnusedAssets();
    }

    public GameObject InstanGameObj(string _name)
    {
        // Throws KeyNotFoundException for a name that PreLoad did not load. The name is reset so
        // that it equals the pool key instead of Unity's "(Clone)" name.
        GameObject go = GameObject.Instantiate(objDic[_name]);
        go.name = _name;
        return go;
    }

    public T New<T>(string str) where T : Component
    {
        temp = New(str);
        if (!objMonoDic.TryGetValue(temp, out mono))
        {
            mono = temp.GetComponent<T>();
            objMonoDic[temp] = mono;
        }

        return mono as T;
    }

    public GameObject New(string str)
    {
        GameObject go = null;
        // Takes the first free instance. Remove finds the first match, which is that same element.
        if (poolDic[str].Count > 0)
        {
            go = poolDic[str][0];
            poolDic[str].Remove(go);
        }
        else
        {
            go = InstanGameObj(str);
        }
        // Both branches mark the object as in use, so it must later be passed to Store under the
        // same name to become free again.
        UsingDic[str].Add(go);

        return go;
    }

    /// <summary>
    /// The result goes in neither list, so the pool never reuses, repositions or destroys it.
    /// </summary>
    public GameObject NewNoStore(string str)
    {
        return InstanGameObj(str);
    }

    public void Store(string str, GameObject g)
    {
        // Nothing checks that the object belongs to this name or is already free, so storing one
        // object twice lists it twice.
        poolDic[str].Add(g);
        UsingDic[str].Remove(g);
    }

    public void ReInitPool()
    {
        foreach (var item in UsingDic)
        {
            if (!poolDic.ContainsKey(item.Key))
                poolDic[item.Key] = new List<GameObject>();

            // Every in-use instance is moved to its free list, so after this call New can hand any
            // of them out again.
            poolDic[item.Key].AddRange(item.Value);
            UsingDic[item.Key].Clear();
        }
        foreach (var item in poolDic)
        {
            foreach (var el in poolDic[item.Key])
            {
                try
                {
                    // Puts each free instance at local x equal to GlobalManager.canvasValue.x,
                    // with y and z at 0. If one fails, for example because it was destroyed, its
                    // key is logged and the loop goes on.
                    el.transform.localPosition = Vector3.right * SimpleSingleton<GlobalManager>.Instance.canvasValue.x;
                }
                catch (System.Exception)
                {

                    Debug.Log( item.Key);
                }
            }
        }
    }

    public void DestroyPool()
    {
        temp = null;
        mono = null;
        // The component cache is cleared because every cached object is destroyed below.
        objMonoDic.Clear();
        foreach (var item in UsingDic)
        {
            if (!poolDic.ContainsKey(item.Key))
                poolDic[item.Key] = new List<GameObject>();

            poolDic[item.Key].AddRange(item.Value);
            UsingDic[item.Key].Clear();
        }
        foreach (var item in poolDic)
        {
            foreach (var el in poolDic[item.Key])
            {
                Object.Destroy(el);
            }
            // The keys and the prefab table stay, so New still works afterwards and builds fresh
            // instances.
            poolDic[item.Key].Clear();
        }
    }

    /// <summary>
    /// 销毁池
    /// </summary>
    /// <param name="str"></param>
    public void DestroyPool(string str)
    {
        // Destroys both free and in-use instances for this name and removes the name from both
        // dictionaries. The prefab stays in objDic, but New with this name fails its lookup until
        // both lists exist again.
        if (poolDic.ContainsKey(str))
        {
            if (poolDic[str] != null && poolDic[str].Count != 0)
            {
                foreach (var item in poolDic[str])
                {
                    Object.Destroy(item);
                }
            }

            poolDic.Remove(str);
        }

        if (UsingDic.ContainsKey(str))
        {
            if (UsingDic[str] != null && UsingDic[str].Count != 0)
            {
                foreach (var item in UsingDic[str])
                {
                    Object.Destroy(item);
                }
            }

            UsingDic.Remove(str);
        }
    }
}
