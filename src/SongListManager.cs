/*
 * Holds the song categories shared across the song list screen as a singleton. TypeSongCls is one
 * category, with its songs, new-song ids and display flags. Init builds the categories once from
 * CSV tables and saved data. Key 1000 gathers every listed song, 100 the collected ones, and the
 * others are keyed by difficulty, with free songs unlocked on the way. SyncNewSong and
 * SyncCollectSong update lists and mark them for refresh. lastKey and lastTarget carry the last
 * played song's tab and row between SongItem and SongListControl.
 */
using System.Collections.Generic;
using UnityEngine;

public class TypeSongCls
{
    public int type;
    public int lastCnt;
    public bool shrink;
    /// <summary>
    /// reset and refresh are read and then set back to true by SongListControl.Refresh, so a false
    /// value lasts for one redraw only.
    /// </summary>
    public bool reset = true;
    public bool refresh = true;
    public bool haveNew;
    public bool catelog;
    public int cnt
    {
        get
        {
            return list.Count;
        }
    }
    public List<SongConfig> list = new List<SongConfig>();
    public List<int> newIDs = new List<int>();
    public string tip;
    public string tipIcon;
    public TypeSongCls(int _type,string _tip,string _icon,bool _catelog)
    {
        tipIcon = _icon;
        type = _type;
        tip = _tip;
        // Categories start shrunk except 101 and 1000.
        shrink = _type == 101 || _type == 1000 ? false : true;
        catelog = _catelog;
        reset = true;
    }
}

public class SongListManager : SimpleSingleton<SongListManager>
{
    public bool isCatelog = false;
    /// <summary>
    /// Key of the tab the last song was played from; -1 when none.
    /// </summary>
    public int lastKey = -1;
    public Dictionary<int,TypeSongCls> customDic = new Dictionary<int, TypeSongCls>();
    public GameObject lastTarget;

    public void Clear()
    {
        customDic.Clear();
    }
    /// <summary>
    /// Runs only while the dictionary is empty. Keys 100 and 101, and every song's difficulty, must
    /// come from the catalog table, or the indexing below throws.
    /// </summary>
    public void Init()
    {
        if (customDic.Count != 0)
            return;

        TypeSongCls _alltsc = new TypeSongCls(1000,"", "",false);
        customDic[_alltsc.type] = _alltsc;

        foreach (var item in SimpleSingleton<CsvConfigTables>.Instance.SongCatalogCsvDic)
        {
            customDic[item.Key] = new TypeSongCls(item.Key, item.Value.Name, item.Value.Icon,false);
        }

        List<SongConfig> _unlocked = new List<SongConfig>();
        foreach (var item in SimpleSingleton<CsvConfigTables>.Instance.SongCsvDic)
        {
            // Songs with musicformat 2 are left out of all lists.
            if(item.Value.musicformat != 2)
            { 
                if (SimpleSingleton<DataManager>.Instance.FindSingleSongData(item.Key) != null)
                {
                    _unlocked.Add(item.Value);
                    if (SimpleSingleton<DataManager>.Instance.IsInCollect(item.Key))
                        customDic[100].list.Add(item.Value);
                }
                else
                {
                    if (item.Value.lock_type == 0 || item.Value.lock_type == 1 || item.Value.lock_type == 2)
                    {
                        // Free songs, or paid songs priced zero, are unlocked by saving data for
                        // them; priced and ad songs stay locked in their difficulty list.
                        if (item.Value.lock_type == 0 || (item.Value.lock_type == 1 && item.Value.UnLockValResources[0][0] == 0))
                        {
                            SimpleSingleton<DataManager>.Instance.SyncSongData(item.Value, 0, 0, false);
                            _unlocked.Add(item.Value);
                        }
                        else
                        {
                            customDic[item.Value.difficult].list.Add(item.Value);
                        }
                    }
                }
            }
        }

        _alltsc.list.AddRange(_unlocked);

        // At this point category lists hold only locked songs, so key 1000 lists unlocked songs
        // first, then locked ones.
        foreach (var item in customDic)
        {
            if (item.Key != 100 && item.Key != 101
                && item.Key != 1000 && item.Value.list.Count != 0)
            {
                _alltsc.list.AddRange(item.Value.list);
            }
        }

        if (_unlocked.Count != 0)
        {
            // Reversing then inserting each at index 0 keeps the original order at the front. For
            // unlocked [A, B, C], inserting C, B, A gives [A, B, C, locked...].
            _unlocked.Reverse();
            foreach (var item in _unlocked)
            {
                customDic[item.difficult].list.Insert(0, item);
                if (SimpleSingleton<DataManager>.Instance.ND.ids.Contains(item.id))
                {
                    customDic[item.difficult].newIDs.Add(item.id);
                    customDic[1000].newIDs.Add(item.id);
                }
            }
        }
    }

    /// <summary>
    /// Songs of an unknown difficulty are ignored. A new id is added even if the song was already
    /// listed; recommended songs also join category 101.
    /// </summary>
    public void SyncNewSong(SongConfig _sc)
    {
        TypeSongCls tsc;
        if (customDic.TryGetValue(_sc.difficult, out tsc))
        {
            if (!tsc.list.Contains(_sc))
                tsc.list.Add(_sc);
            tsc.newIDs.Add(_sc.id);
            tsc.refresh = true;
            if (_sc.recommend == 1)
            {
                tsc = customDic[101];
                if (!tsc.list.Contains(_sc))
                    tsc.list.Add(_sc);
                tsc.refresh = true;
            }
        }
    }

    /// <summary>
    /// Does nothing before Init. Adds or removes the song in the collection list, then notifies
    /// subscribers with true.
    /// </summary>
    public void SyncCollectSong(SongConfig _sc,bool _collect)
    {
        if (customDic.Count == 0)
            return;
        TypeSongCls tsc = customDic[100];

        if (_collect)
        {
            tsc.list.Add(_sc);
        }
        else
        {
            tsc.list.Remove(_sc);
        }
        tsc.refresh = true;
        ExteralRefreshSongList();
    }

    public UnityEngine.Events.UnityAction<bool> RealTimeRefreshSongList;
    public void ExteralRefreshSongList()
    {
        if (RealTimeRefreshSongList != null)
            RealTimeRefreshSongList(true);
    }

    public void RegisterSongListCallBack(UnityEngine.Events.UnityAction<bool> _cb)
    {
        RealTimeRefreshSongList += _cb;
    }

    public void UnRegisterSongListCallBack(UnityEngine.Events.UnityAction<bool> _cb)
    {
        RealTimeRefreshSongList -= _cb;
    }

    /// <summary>
    /// Takes the first _cnt keys in the dictionary's enumeration order, then always puts the
    /// collection key 100 in the fourth slot, so at least four keys are needed.
    /// </summary>
    public List<int> GetKeyArr(int _cnt)
    {
        List<int> _ls = new List<int>();
        foreach (var item in customDic)
        {
            _ls.Add(item.Key);
            if (_ls.Count == _cnt)
                break;
        }
        _ls[3] = 100;
        return _ls;
    }
}
