/*
 * Generic ScriptableObject list of Unity assets with lookup by asset name, a random pick, a
 * round-robin pick and a pick by integer. RealTimeInit builds the name dictionary from the
 * serialized list and must run before the name indexer, which otherwise falls back to the first
 * item.
 */
using System.Collections.Generic;

using UnityEngine;

public class AssetCollect<T> : ScriptableObject where T : UnityEngine.Object
{
    public List<T> array = new List<T>();
    public Dictionary<string, T> arrDic = new Dictionary<string, T>();
    public int idx = -1;
    public virtual void RealTimeInit()
    {
        // Runs once: a non-empty dictionary means it was already built. Duplicate asset names keep
        // the last asset.
        if (arrDic.Count != 0)
            return;
        idx = -1;
        arrDic.Clear();
        for (int i = 0; i < array.Count; i++)
        {
            arrDic[array[i].name] = array[i];
        }
    }

    public virtual T this[string _name]
    {
        get
        {
            try
            {
                return arrDic[_name];
            }
            catch (System.Exception)
            {
                return array[0];
            }
        }
    }

    public T RandomVal()
    {
        return array[Random.Range(0, array.Count)];
    }

    public T OrderGet()
    {
        if (array == null || array.Count == 0)
            return default(T);
        // idx starts at -1, so the first call returns item 0; after the last item it wraps back to
        // 0.
        idx++;
        if (idx >= array.Count)
            idx = 0;
        return array[idx];
    }
    public T UniqueRandom(int _val)
    {
        if (array == null || array.Count == 0)
            return default(T);
        // Stores idx so a following OrderGet continues after this item; for example, _val 7 over 3
        // items gives index 1.
        idx = _val % array.Count;
        return array[idx];
    }

    public void Reset()
    {
        idx = -1;
    }
}
