/*
 * Loads and instantiates prefabs from Resources, manages lists of prebuilt objects called seeds,
 * and caches AssetBundles loaded from StreamingAssets. The LoadObj variants instantiate an object,
 * set its active state and can parent it. LoadSeed fills a caller's list once, SetSeedActive
 * toggles part of that list, and Destory empties it. LoadAssetBundle keeps one bundle per name
 * until UnLoadAssetBundle unloads it, and LoadJsonFile reads a SongModel from the song bundle
 * through that cache. MsgCls saves and reads an object as JSON text in a GameData folder, in a
 * file named after the type.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadManager : SimpleSingleton<LoadManager> {
    public string UIPath = "Prefab/UI/";
    public string CommonPath = "Prefab/";
    public string MonsterPath = "Prefab/Monster/";
    public string EffectPath = "Prefab/Effect/";
    public string AttackArrow = "Prefab/Arrow";
    public string TerrainPath = "Prefab/Terrain/";
    public string UITexturePath = "UITexture/Other/";
    public string UITextureLoadingPath = "UITexture/LoadingBg/";
    public string UIChapterPath = "Prefab/UI/Chapter/";
    public string AudioAssetPrefabPath = "PreAsset/AudioAsset/AudioAsset";

    private string SongModelBundleStr = "songmodelbundle";
    private AssetBundle SongModelBundle;

    public delegate void LoadEndCallBack(GameObject go);
    public LoadEndCallBack LECB;

    public GameObject LoadObj(string path, LoadEndCallBack _lecb = null ,bool isActive = true )
    {
        GameObject obj = null;
        try
        {
            // Resources.Load returns null for a missing path, and instantiating null throws, so a
            // bad path is logged below and this method returns null.
            obj = Object.Instantiate(Resources.Load(path)) as GameObject;
            if (obj != null)
            {
                // The object is named by the full path it came from. The callback runs only after
                // the active state is set.
                obj.name = path;
                obj.SetActive(isActive);
                if(_lecb != null)
                    _lecb(obj);
            }
        }
        catch (System.Exception)
        {
            Debug.Log(StringBuilderTool.ToString(path, "   不存在"));
        }
        return obj;
    }

    public GameObject LoadObj(Transform parent, string path, LoadEndCallBack _lecb = null, bool isActive = true)
    {
        GameObject go = LoadObj(path, _lecb, isActive);
        MyTools.BindChild(parent, go);
        return go;
    }

    public GameObject LoadObj(Transform parent, GameObject prefab, bool isActive)
    {
        // Unlike the path overloads, this one has no try/catch and keeps Unity's "(Clone)" name.
        GameObject go = Object.Instantiate(prefab);
        go.SetActive(isActive);
        MyTools.BindChild(parent, go);
        return go;
    }

    public void MonoBehaviourState(MonoBehaviour mb, bool isDestroy, bool isActive)
    {
        if (mb == null)
            return;

        // Destroying takes priority, and isActive is ignored in that case.
        if (isDestroy)
        {
            Object.Destroy(mb.gameObject);
            return;
        }
        mb.gameObject.SetActive(isActive);
    }

    #region 种子/销毁对象池
    /// <summary>
    /// 加载种子
    /// </summary>
    /// <param name="list"></param>
    /// <param name="parent"></param>
    /// <param name="_count"></param>
    /// <param name="path"></param>
    /// <param name="isActive"></param>
    public void LoadSeed(List<GameObject> list, Transform parent, int _count, string path, bool isActive = true)
    {
        // Fills the list only while it is empty, so calling again does nothing until Destory
        // clears it. Failed loads add null entries, which SetSeedActive skips.
        if (list.Count > 0)
            return;
        for (int i = 0; i < _count; i++)
        {
            GameObject dots = SimpleSingleton<LoadManager>.Instance.LoadObj(path, null, isActive);
            list.Add(dots);
            MyTools.BindChild(parent.transform, dots);
        }
    }

    /// <summary>
    /// 加载种子
    /// </summary>
    /// <param name="list"></param>
    /// <param name="parent"></param>
    /// <param name="_count"></param>
    /// <param name="go"></param>
    /// <param name="isActive"></param>
    public void LoadSeed(List<GameObject> list, Transform parent, int _count, GameObject go, bool isActive = true)
    {
        if (list.Count > 0)
            return;
        for (int i = 0; i < _count; i++)
        {
            list.Add(LoadObj(parent, go, isActive));
        }
    }

    /// <summary>
    /// 设置种子状态
    /// </summary>
    /// <param name="isActive"></param>
    /// <param name="_idx"></param>
    /// <param name="list"></param>
    /// <param name="_count"></param>
    public void SetSeedActive(bool isActive, int _idx, List<GameObject> list, int _count = 10000)
    {
        // Starting at _idx, this toggles up to _count non-null entries, and null entries are not
        // counted. For a list of 5 whose index 2 is null, with _idx 1 and _count 2, indices 1 and
        // 3 change and the loop stops at 4.
        int cnt = 0;
        for (int i = _idx; i < list.Count; i++)
        {
            if (cnt >= _count)
                break;

            if (list[i] == null)
                continue;

            cnt++;
            list[i].SetActive(isActive);
        }
    }

    /// <summary>
    /// 销毁
    /// </summary>
    /// <param name="list"></param>
    public void Destory(List<GameObject> list)
    {
        foreach (var go in list)
        {
            Object.Destroy(go);
        }
        // Clearing the list lets LoadSeed fill it again.
        list.Clear();
    }
    #endregion

    #region 换歌
    public SongModel LoadJsonFile(string _name)
    {
        // Reads the asset from the cached song bundle, and a missing asset gives null.
        Object obj = LoadAssetBundle(SongModelBundleStr).LoadAsset(_name);

        if (obj == null)
            return null;
        return (obj as SongModelScript).sm;
    }
    #endregion

    public Dictionary<string, AssetBundle> AssetBundleDic = new Dictionary<string, AssetBundle>();
    public AssetBundle LoadAssetBundle(string _name)
    {
        AssetBundle ab;
        // A cached entry is reused only if it is non-null, so a failed load that was stored as
        // null is retried on the next call.
        if(AssetBundleDic.TryGetValue(_name, out ab) && ab != null)
        {
            return ab;
        }

        // Loads the file at streamingAssetsPath + "/" + name. AssetBundle.LoadFromFile returns
        // null if the load fails.
        ab = AssetBundle.LoadFromFile(StringBuilderTool.ToString(Application.streamingAssetsPath, "/", _name));
        AssetBundleDic[_name] = ab;
        return ab;
    }

    public void UnLoadAssetBundle(string _name,bool _all = false)
    {
        if (_all)
        {
            // With _all set, every cached bundle is unloaded with Unload(true), which also
            // destroys assets loaded from it, and _name is ignored.
            foreach (var e in AssetBundleDic)
            {
                if (e.Value == null)
                    continue;
                e.Value.Unload(true);
            }
            AssetBundleDic.Clear();
        }
        else
        {
            AssetBundle ab;
            // Only a non-null cached bundle is unloaded and removed, so a null entry stays in the
            // dictionary.
            if (AssetBundleDic.TryGetValue(_name, out ab) && ab != null)
            {
                ab.Unload(true);
                AssetBundleDic.Remove(_name);
            }
        }
    }
}

#region newclass
public class MsgCls
{
    public static void Write<T>(T packet)
    {
        // The file is named after the object's runtime type, while Read uses typeof(T). The two
        // meet only when those types match.
        string fileName = packet.GetType() + ".txt";
        string path = SimpleSingleton<AssetPathManager>.Instance.assetDepositDirectory + "GameData/";

        if (!System.IO.Directory.Exists(path))
        {
            System.IO.Directory.CreateDirectory(path);
        }

        System.IO.StreamWriter sw = null;
        // A new file is created with CreateText, and an existing one is opened with append false.
        // Either way, the old content is replaced by the JSON.
        if (!System.IO.File.Exists(path + fileName))
        {
            sw = System.IO.File.CreateText(path + fileName);
        }
        if (sw == null)
        {
            sw = new System.IO.StreamWriter(path + fileName, false);
        }

        //把json字符串整体写入到文件中 
        string json = JsonUtility.ToJson(packet);
        sw.Write(json);
        //清空缓冲区文件内容 
        sw.Flush();
        //关闭文件流，释放资源 
        sw.Close();

    }

    public static T Read<T>()
    {
        T packet;
        packet = default(T);

        string fileName = typeof(T) + ".txt";
        string path = SimpleSingleton<AssetPathManager>.Instance.assetDepositDirectory + "GameData/";

        if (!System.IO.Directory.Exists(path))
        {
            // A missing folder or file is created empty before reading, so the read below always
            // finds a file.
            System.IO.Directory.CreateDirectory(path);
        }

        //判断文件是否存在，不存在的创建 
        if (!System.IO.File.Exists(path + fileName))
        {
            System.IO.StreamWriter sw = System.IO.File.CreateText(path + fileName);
            //清空缓冲区文件内容 
            sw.Flush();
            //关闭文件流，释放资源 
            sw.Close();
        }

        //文件读取，文件中的json内容读出来 
        System.IO.StreamReader sr = new System.IO.StreamReader(path + fileName);
        string json = sr.ReadToEnd();
        //关闭文件流，释放资源 
        sr.Close();

        try
        {
            // 这一步是对象的json字符串转化为Data对象 
            packet = JsonUtility.FromJson<T>(json);
        }
        catch (System.Exception e)
        {
            // A parse failure is logged, and default(T) is returned.
            Debug.Log(e.Message);
        }

        return packet;

    }
}

#endregion
