/*
 * Keeps one live instance per prefab path. Open returns the cached object, or loads, parents and
 * registers a new one under its layer. Hide fades or deactivates a screen but keeps it cached,
 * while Close destroys it and removes it from both the path map and its layer set. UIDic and
 * LayerDic must stay in step, because Close(layer) reads paths from LayerDic and Close(path) looks
 * them up in UIDic.
 */
using System.Collections.Generic;
using UnityEngine;
using StaticClass;
/// <summary>
/// UI管理器
/// </summary>
public class UIManager : SimpleSingleton<UIManager>
{
    public delegate void CreatCB(GameObject go);
    public const string CommonUIPath = "Prefabs/UI/";

    //所有的UI字典
    Dictionary<string, GameObject> UIDic = new Dictionary<string, GameObject>();
    /// <summary>
    /// UI层级
    /// </summary>
    Dictionary<EUILayer, HashSet<string>> LayerDic = new Dictionary<EUILayer, HashSet<string>>();

    /// <summary>
    /// 查找UI（通过泛型 得到具体组件）
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="uiPath"></param>
    /// <returns></returns>
    public T Find<T>(string uiPath)
    {
        GameObject UIGo = null;
        if (UIDic.TryGetValue(uiPath, out UIGo))
        {
            return UIGo.GetComponent<T>();
        }
        // A path that is not open gives default(T), which is null for component types.
        return default(T);
    }
    /// <summary>
    /// 打开UI
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="uiPath"></param>
    /// <param name="layer"></param>
    /// <param name="parent"></param>
    /// <param name="cb">异步加载成功后回调方法</param>
    public T Open<T>(string uiPath, EUILayer layer, Transform parent = null, CreatCB cb = null)
    where T : MonoBehaviour
    {
        // cb is not called here; the screen comes back directly from the synchronous path
        // overload.
        GameObject UIGo = Open(uiPath, parent, layer);
        return UIGo == null ? null : UIGo.GetComponent<T>();
    }
    /// <summary>
    /// 打开UI
    /// </summary>
    /// <param name="uiPath"></param>
    public GameObject Open(string uiPath, Transform parent, EUILayer layer)
    {
        GameObject UIGo = null;
        //如果字典中有这个UI，那么直接显示打开
        if (UIDic.TryGetValue(uiPath, out UIGo))
        {
            UIGo.SetActive(true);
            return UIGo;
        }
        //如果没有，那么通过加载资源得到UI
        UIGo = LoadGameObject(uiPath, layer);
        // A failed load is not cached, so the next Open tries the load again.
        if (null == UIGo)
        {
            return UIGo;
        }
        //UI预设体 绑定父节点 默认修改坐标（便于观察查看）
        MyTools.BindChild(parent, UIGo, new int[3], false);
        //关闭其他界面的显示
        if (layer >= EUILayer.Bottom && layer <= EUILayer.Guide)
        {
            // Only layers from Bottom through Guide, in enum order, reach CloseOtherView.
            CloseOtherView(UIGo, layer);
        }
        //将当前UI使用过的路径缓存到报存的列表
        UIDic.Add(uiPath, UIGo);
        //对应层级里缓存此界面
        if (!LayerDic.ContainsKey(layer))
        {
            LayerDic[layer] = new HashSet<string>();
        }
        LayerDic[layer].Add(uiPath);
        UIGo.SetActive(true);
        return UIGo;
    }

    public GameObject LoadGameObject(string uiPath, EUILayer layer)
    {
        GameObject UIGo = LoadManager.Instance.LoadObj(uiPath);
        if (null == UIGo)
        {
            return UIGo;
        }
        // Naming the object after its path matches the scene object to its cache key.
        UIGo.name = uiPath;
        return UIGo;
    }
    /// <summary>
    /// 关闭其他可见界面
    /// </summary>
    /// <param name="goView">显示的界面</param>
    public void CloseOtherView(GameObject goView, EUILayer layer)
    {
    }

    /// <summary>
    /// 关闭指定路径的UI
    /// </summary>
    /// <param name="uiPath"></param>
    public void Close(string uiPath)
    {
        GameObject uiGo = null;
        if (!UIDic.TryGetValue(uiPath, out uiGo))
        {
            return;
        }
        // The entry is removed before the object is destroyed, so IsOpening and Find report the
        // screen gone at once.
        UIDic.Remove(uiPath);
        //遍历界面层级中所有UI界面，是否有关闭的界面
        foreach (var item in LayerDic)
        {
            if (item.Value.Contains(uiPath))
            {
                item.Value.Remove(uiPath);
                // Open registers a path in only one layer set, so the search can stop at the first
                // match.
                break;
            }
        }
        Object.Destroy(uiGo);
    }

    /// <summary>
    /// 隐藏指定路径的UI
    /// </summary>
    /// <param name="uiPath"></param>
    public void Hide(string uiPath)
    {
        GameObject uiGo = null;
        if (!UIDic.TryGetValue(uiPath, out uiGo))
        {
            return;
        }
        // Catches a cached object that was already destroyed, which Unity's overloaded == treats
        // as null.
        if (uiGo == null)
        {
            return;
        }
        var baseView = uiGo.GetComponent<UIBase>();
        // A screen with a CanvasGroup fades out and stays active; any other screen is deactivated.
        // Either way the entry stays cached, so a later Open reactivates it.
        if (baseView == null || !baseView.SetCG(0))
            uiGo.SetActive(false);
    }


    /// <summary>
    /// 关闭指定层级所有的UI
    /// </summary>
    /// <param name="layer">层级</param>
    public void Close(EUILayer layer)
    {
        HashSet<string> hashList;
        if (!LayerDic.TryGetValue(layer, out hashList))
        {
            return;
        }
        if (hashList.Count <= 0)
        {
            return;
        }
        //拷贝出来一份数据，防止listCopy在遍历过程中改变
        hashList = new HashSet<string>(hashList);
        // Walks a copy because each Close(path) removes that path from the live set.
        foreach (string hashKey in hashList)
        {
            Close(hashKey);
        }
        hashList.Clear();
    }
    //关闭所有UI
    public void CloseAll()
    {
        foreach (var item in UIDic)
        {
            Object.Destroy(item.Value);
        }
        UIDic.Clear();
        LayerDic.Clear();
    }

    //是否打开指定的界面
    public bool IsOpening(string uiPath)
    {
        // Also true for hidden screens, since Hide keeps the entry.
        return UIDic.ContainsKey(uiPath);
    }
}
