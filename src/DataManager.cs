/*
 * Singleton that owns every persisted player record: song results with gold and total stars,
 * settings, favourites, the musical list, tutorial steps, new-song marks, rating-prompt counters
 * and daily sign-in. Each record is read through MsgCls on first access, replaced by a fresh
 * object when nothing is stored, and written back through MsgCls after changes. Two
 * Action<int,int> events tell the UI what changed. RealTimeRefreshPGS carries a currency type and
 * its new total. RealTimeRefreshIndividualEvent carries a song id and its star count, or 0. A song
 * must be owned before it can be favourited.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class DataManager : SimpleSingleton<DataManager>
{
    #region 歌曲数据
    SongData _SD;
    /// <summary>
    /// Raised with a song id and its star count, or with 0 when only a favourite or new mark
    /// changed, so per-song views can redraw.
    /// </summary>
    public System.Action<int, int> RealTimeRefreshIndividualEvent;
    /// <summary>
    /// Raised with a type and its new total: 1 is gold and 2 is stars. HomePageTopView also handles
    /// 3.
    /// </summary>
    public System.Action<int, int> RealTimeRefreshPGS;
    public SongData SD
    {
        get
        {
            // Loaded once; a missing save yields an empty SongData, which is only stored by the
            // next write.
            if (_SD == null)
            {
                _SD = MsgCls.Read<SongData>();
                if (_SD == null)
                {
                    _SD = new SongData();
                }
            }
            return _SD;
        }
    }

    public int GoldCnt { get { return SD.Gold; } }
    public int StarCnt { get { return SD.TotalStarCnt; } }

    public bool isSongHaved(int _id)
    {
        return FindSingleSongData(_id) != null;
    }

    public SingleSongData FindSingleSongData(int _id)
    {
        return SD.FindSingleSongData(_id);
    }

    /// <summary>
    /// Adds _cnt to gold when _type is 1 or to stars when it is 2. Any other type changes nothing
    /// but still raises RealTimeRefreshPGS with 0 and saves.
    /// </summary>
    public void SyncGoldStar(int _cnt, int _type = 1)
    {
        var val = 0;
        if (_type == 1)
        {
            SD.Gold += _cnt;
            val = SD.Gold;
        }
        else if (_type == 2)
        {
            SD.TotalStarCnt += _cnt;
            val = SD.TotalStarCnt;
        }
        if (RealTimeRefreshPGS != null)
        {
            RealTimeRefreshPGS(_type, val);
        }
        MsgCls.Write<SongData>(SD);
    }

    public void SyncSongRewardCnt(int _id)
    {
        // An unknown id changes nothing, but the record is still saved.
        var lsd = FindSingleSongData(_id);

        if (lsd != null)
        {
            lsd.rewardCnt++;
        }

        MsgCls.Write<SongData>(SD);
    }

    /// <summary>
    /// 保存单曲数据
    /// </summary>
    public SingleSongData SyncSongData(SongConfig _sc, int _starCnt, int _core, bool _new = true)
    {
        var isDiff = false;
        var current = FindSingleSongData(_sc.id);
        if (current == null)
        {
            // First result for this song creates its record. Unless _new is false, it also marks
            // the song new through SyncNewID, which saves the new-id record.
            current = SD.AddSingleSongData(_sc.id, _starCnt, _core);
            if (_new)
                SyncNewID(_sc.id);
            isDiff = true;
        }
        else
        {
            // Keeps the best stars and score. Old stars are taken off the total here and the kept
            // value is added back below; for example, a total of 10 with old 2 and new 3 stars
            // gives 11.
            isDiff = current.starCnt < _starCnt || current.maxCore < _core;
            SD.TotalStarCnt -= current.starCnt;
            current.starCnt = current.starCnt < _starCnt ? _starCnt : current.starCnt;
            current.maxCore = current.maxCore < _core ? _core : current.maxCore;
        }
        SD.TotalStarCnt += current.starCnt;
        // Events and the save happen only for a new record or an improvement. Otherwise the total
        // is restored unchanged and nothing is written.
        if (isDiff)
        {
            if (RealTimeRefreshIndividualEvent != null)
            {
                RealTimeRefreshIndividualEvent(current.id, current.starCnt);
            }
        }
        if (isDiff)
        {
            if (RealTimeRefreshPGS != null)
            {
                RealTimeRefreshPGS(2, SD.TotalStarCnt);
            }
            MsgCls.Write<SongData>(SD);
        }
        return current;
    }

    public void RegisterIndividualEventCallBack(Action<int, int> _cb)
    {
        RealTimeRefreshIndividualEvent += _cb;
    }

    public void UnRegisterIndividualEventCallBack(Action<int, int> _cb)
    {
        RealTimeRefreshIndividualEvent -= _cb;
    }

    /// <summary>
    /// Subscribers must unregister, as HomePageTopView does in OnDestroy, or this singleton keeps a
    /// reference to them and keeps calling them.
    /// </summary>
    public void RegisterPGSCallBack(Action<int, int> _cb)
    {
        RealTimeRefreshPGS += _cb;
    }

    public void UnRegisterPGSCallBack(Action<int, int> _cb)
    {
        RealTimeRefreshPGS -= _cb;
    }

    #endregion

    #region 系统数据设置
    SettingData _STD;
    public SettingData STD
    {
        get
        {
            if (_STD == null)
            {
                _STD = MsgCls.Read<SettingData>();
                if (_STD == null)
                {
                    _STD = new SettingData();
                }
            }
            return _STD;
        }
    }

    public void SyncLanguage(int _id)
    {
        // An unchanged id skips both the save and the LanguageManager.Localize redraw.
        if (STD.languageid == _id)
            return;
        STD.languageid = _id;
        MsgCls.Write<SettingData>(STD);
        SimpleSingleton<LanguageManager>.instance.Localize();
    }

    public void SyncOriginNote(string _str)
    {
        // Name of the note sound set; an unchanged value skips the save.
        if (STD.OriginNoteStr.Equals(_str))
            return;
        STD.OriginNoteStr = _str;
        MsgCls.Write<SettingData>(STD);
    }
    public void SyncSoundSet(bool _val)
    {
        if (STD.mute == _val)
            return;
        STD.mute = _val;
        MsgCls.Write<SettingData>(STD);
    }

    public void SyncSignSet(bool _val)
    {
        if (STD.sign == _val && (!_val || isHaveSign))
            return;
        STD.sign = _val;
        // The date is stored as year/month/day without zero padding whenever the flag changes,
        // including when it is turned off, or is set again on a later day.
        STD.date = System.DateTime.Now.Year + "/"+ System.DateTime.Now.Month +"/"+ System.DateTime.Now.Day;
        MsgCls.Write<SettingData>(STD);

    }

    public bool isHaveSign
    {
        get
        {
            // True only while the flag is set and the stored date string equals today's, so the
            // flag lapses on the next calendar day.
            if (!STD.sign || string.IsNullOrEmpty(STD.date))
            {
                return false;
            }
            var date_str = System.DateTime.Now.Year + "/" + System.DateTime.Now.Month + "/" + System.DateTime.Now.Day;
            return STD.date.Equals(date_str);
        }
    }
    #endregion

    #region 音乐节收藏手机



    MusicalData _MD;

    public MusicalData MD
    {
        get
        {
            if (_MD == null)
            {
                _MD = MsgCls.Read<MusicalData>();
                if (_MD == null)
                {
                    _MD = new MusicalData();
                }
            }
            return _MD;
        }
    }

    public void SyncMusical(int _id)
    {
        // Adds an id once; repeat calls neither duplicate it nor save.
        if (!MD.musicals.Contains(_id))
        {
            MD.musicals.Add(_id);
            MsgCls.Write<MusicalData>(MD);
        }
    }

    public bool IsInMusical(int _id)
    {
        return MD.musicals.Contains(_id);
    }

    #endregion

    #region 收藏歌曲

    CollectData _CTD;

    public CollectData CTD
    {
        get
        {
            if (_CTD == null)
            {
                _CTD = MsgCls.Read<CollectData>();
                if (_CTD == null)
                {
                    _CTD = new CollectData();
                }
            }
            return _CTD;
        }
    }

    public bool IsInCollect(int _id)
    {
        return CTD.CollectList.Contains(_id);
    }

    public bool SyncCollect(SongConfig _sc)
    {
        bool isInCollect = false;
        // A song the player doesn't own returns false with no change and no save.
        if (FindSingleSongData(_sc.id) == null)
            return isInCollect;
        // Toggles the favourite and returns the new state. SongListManager then updates its list,
        // and the per-song event fires with 0.
        if (!CTD.CollectList.Contains(_sc.id))
        {
            CTD.CollectList.Add(_sc.id);
            isInCollect = true;
        }
        else
        {
            CTD.CollectList.Remove(_sc.id);
            isInCollect = false;
        }
        SimpleSingleton<SongListManager>.instance.SyncCollectSong(_sc, isInCollect);
        if (RealTimeRefreshIndividualEvent != null)
            RealTimeRefreshIndividualEvent(_sc.id, 0);
        MsgCls.Write<CollectData>(CTD);
        return isInCollect;
    }
    #endregion

    #region 随机出歌

    public List<SongConfig> LockSongList = new List<SongConfig>();

    /// <summary>
    /// Rebuilds the list of songs not yet owned, skipping difficulty 0 and 5. It must run before
    /// RandomSong, which returns null on an empty list.
    /// </summary>
    public void CaluLeaveLockSong()
    {
        LockSongList.Clear();
        foreach (var item in SimpleSingleton<CsvConfigTables>.instance.SongCsvDic)
        {
            if (item.Value.difficult != 0)
            {
                if (item.Value.difficult != 5)
                {
                    if (!isSongHaved(item.Key))
                        LockSongList.Add(item.Value);
                }
            }
        }
    }

    public SongConfig RandomSong()
    {
        if (LockSongList.Count == 0)
        {
            return null;
        }
        // The integer Random.Range excludes its upper bound, so the index stays inside the list.
        var index = UnityEngine.Random.Range(0, LockSongList.Count);
        return LockSongList[index];
    }



    #endregion

    #region 新功能引导

    GuideData _GD;
    public GuideData GD
    {
        get
        {
            if (_GD == null)
            {
                _GD = MsgCls.Read<GuideData>();
                if (_GD == null)
                {
                    _GD = new GuideData();
                }
            }
            return _GD;
        }
    }

    public void SyncGuide(int _idx, int _val)
    {
        // Writes the step value to both the saved array and GlobalManager's copy. A fresh
        // GuideData has three slots, so _idx outside 0..2 throws.
        GD.guides[_idx] = _val;
        SimpleSingleton<GlobalManager>.Instance.guides[_idx] = _val;
        MsgCls.Write<GuideData>(GD);
    }

    #endregion

    #region 新歌标记
    NewIDData _ND;
    public NewIDData ND
    {
        get
        {
            if (_ND == null)
            {
                _ND = MsgCls.Read<NewIDData>();
                if (_ND == null)
                {
                    _ND = new NewIDData();
                }
            }
            return _ND;
        }
    }

    public void SyncNewID(List<int> _ids, bool _add)
    {
        // An empty list returns without saving.
        if (_ids.Count == 0)
            return;
        foreach (var item in _ids)
        {
            // Adding puts each new id into both ids and needClickeIDS. Removing only touches ids,
            // so the unread mark stays until SyncClickedID.
            if (_add)
            {
                if (!ND.ids.Contains(item))
                {
                    ND.ids.Add(item);
                    ND.needClickeIDS.Add(item);
                }
            }
            else
            {
                if (ND.ids.Contains(item))
                    ND.ids.Remove(item);
            }
        }
        MsgCls.Write<NewIDData>(ND);
    }

    public void SyncNewID(int _id)
    {
        // Saves even when the id was already marked.
        if (!ND.ids.Contains(_id))
        {
            ND.ids.Add(_id);
            ND.needClickeIDS.Add(_id);
        }

        MsgCls.Write<NewIDData>(ND);
    }
    public void SyncClickedID(int _id)
    {
        if (ND.needClickeIDS.Count == 0)
            return;
        // Clears the unread mark and raises the per-song event with 0 so views redraw; an id with
        // no mark changes nothing.
        if (ND.needClickeIDS.Contains(_id))
        {
            ND.needClickeIDS.Remove(_id);
            if (RealTimeRefreshIndividualEvent != null)
                RealTimeRefreshIndividualEvent(_id, 0);
            MsgCls.Write<NewIDData>(ND);
        }
    }

    public bool isNewSong(int _id)
    {
        return ND.needClickeIDS.Contains(_id);
    }
    #endregion

    #region 评分弹窗

    GradeData _GED;
    public GradeData GED
    {
        get
        {
            if (_GED == null)
            {
                _GED = MsgCls.Read<GradeData>();
                if (_GED == null)
                {
                    _GED = new GradeData();
                }
            }
            return _GED;
        }
    }

    public void SyncGradeData(int _star, int _pop = 0)
    {
        // Once pop is 1, which _pop 2 sets, counting stops for good.
        if (GED.pop == 1)
            return;
        // In nativeGuade mode each call adds one to cnt and stores _pop as pop. The exception is
        // when cnt is 2 and _star is below 2; isPopGrade then needs cnt to reach 3.
        if (SimpleSingleton<GlobalManager>.Instance.nativeGuade)
        {
            if (GED.cnt == 2 && _star < 2)
                return;
            GED.cnt++;
            GED.pop = _pop;
            MsgCls.Write<GradeData>(GED);
            return;
        }
        var tempAdd = 0;
        // _pop 0 counts a play as one point. It counts as two when it is on firstdate, cnt is
        // still 0 and _star is at least 2; for example, cnt goes from 0 to 2 and reaches the
        // prompt threshold at once. _pop 1 records a shown prompt for the day and for this run.
        if (_pop == 0)
        {
            tempAdd = 1;
            if (date.Equals(GED.firstdate) && GED.cnt == 0)
            {
                tempAdd = _star >= 2 ? 2 : 1;
            }
        }
        else if (_pop == 1)
        {
            GED.daypopcnt++;
            GED.processpopcnt++;
        }
        else if (_pop == 2)
        {
            GED.pop = 1;
        }
        GED.cnt += tempAdd;
        MsgCls.Write<GradeData>(GED);
    }

    public bool isPopGrade()
    {
        // Never after pop is 1; in nativeGuade mode, once cnt is at least 3.
        if (GED.pop == 1)
            return false;
        if (SimpleSingleton<GlobalManager>.Instance.nativeGuade)
        {
            return GED.cnt >= 3;
        }
        // Otherwise the prompt is blocked when processpopcnt is 1, or when daypopcnt is 2 on
        // firstdate or 1 on later days, and it needs cnt of at least 2.
        if (GED.processpopcnt == 1)
            return false;
        if (date.Equals(GED.firstdate))
        {
            if (GED.daypopcnt == 2)
                return false;
        }
        else
        {
            if (GED.daypopcnt == 1)
                return false;
        }
        return GED.cnt >= 2;
    }

    public void Reset()
    {
        // nativeGuade mode only zeroes cnt.
        if (SimpleSingleton<GlobalManager>.Instance.nativeGuade)
        {
            GED.cnt = 0;
            return;
        }
        if (GED.pop == 1)
            return;
        var newCnt = 0;
        var newDayPopCnt = 0;
        // The first call stores firstdate and zeroes the counters. On the same day as the last
        // Reset the counts carry over, and a new day zeroes cnt and daypopcnt. processpopcnt is
        // always zeroed, allowing one prompt per run.
        if (string.IsNullOrEmpty(GED.firstdate))
        {
            GED.firstdate = date;
        }
        else if (date.Equals(GED.date))
        {
            if (date.Equals(GED.firstdate) && GED.cnt == 0)
            {
                // Seeds one point so that any further play on the first day reaches the threshold
                // of 2. daypopcnt is zeroed on this path.
                newCnt = 1;
            }
            else
            {
                newCnt = GED.cnt;
                newDayPopCnt = GED.daypopcnt;
            }
        }
        GED.date = date;
        GED.cnt = newCnt;
        GED.daypopcnt = newDayPopCnt;
        GED.processpopcnt = 0;
        MsgCls.Write<GradeData>(GED);
    }


    #endregion

    #region 签到

    /// <summary>
    /// Filled once by the date property and then reused, so a session running past midnight keeps
    /// the earlier day.
    /// </summary>
    public string _date;
    SignData _SND;
    public SignData SND
    {
        get
        {
            if (_SND == null)
            {
                _SND = MsgCls.Read<SignData>();
                if (_SND == null)
                {
                    _SND = new SignData();
                }
            }
            return _SND;
        }
    }

    public void ResetSign()
    {
        var needUpdate = true;

        // Compares day of year only. A stored day of exactly yesterday advances the streak day,
        // wrapping from 7 to 1, and any other gap restarts at 1; for example, stored 100, today
        // 101 and day 7 give day 1. sign is cleared either way.
        if (SND.date == DateTime.Now.DayOfYear)
        {
            needUpdate = false;
        }

        if (needUpdate)
        {
            if (DateTime.Now.AddDays(-1).DayOfYear == SND.date)
            {
                SND.day++;
                if (SND.day > 7)
                {
                    SND.day = 1;
                }
            }
            else
            {
                SND.day = 1;
            }
            SND.sign = 0;
            SND.date = DateTime.Now.DayOfYear;

            MsgCls.Write<SignData>(SND);
        }
    }

    public void SyncSign()
    {
        // Marks today as signed once; ResetSign clears the mark on a new day.
        if (SND.sign == 1)
            return;
        SND.sign = 1;
        MsgCls.Write<SignData>(SND);
    }

    public bool IsSign { get { return SND.sign == 1; } }

    /// <summary>
    /// Year/month/day without zero padding, the same form stored in GradeData dates.
    /// </summary>
    public string date { get { if (string.IsNullOrEmpty(_date)) _date = DateTime.Now.Year + "/" + DateTime.Now.Month + "/" + DateTime.Now.Day; return _date; } }

    #endregion
}
