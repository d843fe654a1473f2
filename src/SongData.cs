/*
 * Serializable save records used by DataManager: per-song results with gold and total stars,
 * settings, favourites, the musical list, tutorial steps, new-song marks, rating-prompt counters
 * and the sign-in streak. SongModelScript wraps a SongModel as an asset and initialises it on
 * Refresh.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
[Serializable]
public class SingleSongData : CustomExternalMembers
{
    public int id;
    public string name;
    public int lockType;
    
    public int maxCore;
    public int starCnt;
    public int cnt;
    public int rewardCnt;
}

[Serializable]
public class SongData
{
    public int Gold;
    /// <summary>
    /// Sum of each owned song's best star count, kept in step by DataManager.SyncSongData.
    /// </summary>
    public int TotalStarCnt;

    public List<SingleSongData> SongList = new List<SingleSongData>();

    public SingleSongData FindSingleSongData(int _id)
    {
        // A found record with cnt 0 is raised to 1 in memory; that change is only stored by the
        // next write.
        var ret = SongList.Find((SingleSongData obj) => { return obj.id == _id; });
        if (ret != null)
        {
            if (ret.cnt == 0)
                ret.cnt = 1;
        }
        return ret;
    }

    public SingleSongData AddSingleSongData(int _id,int _starCnt,int _core)
    {
        SingleSongData temp = new SingleSongData();
        temp.cnt = 1;
        temp.id = _id;
        temp.maxCore = _core;
        temp.starCnt = _starCnt;
        SongList.Add(temp);
        return temp;
    }
}
[Serializable]
public class SettingData
{
    public bool mute;//是否禁音
    public bool sign;
    public CustomLanguage language=CustomLanguage.English;
    /// <summary>
    /// -1 until a language is chosen through DataManager.SyncLanguage.
    /// </summary>
    public int languageid=-1;
    public string OriginNoteStr="piano";
    public string date;
}
[Serializable]
public class CollectData
{
    public List<int> CollectList = new List<int>();
}

[Serializable]
public class MusicalData
{
    public List<int> musicals = new List<int>();
}
[Serializable]
public class GuideData
{
    /// <summary>
    /// Three slots, indexed directly by DataManager.SyncGuide.
    /// </summary>
    public int[] guides = new int[3];
}

[Serializable]
public class NewIDData
{
    public List<int> ids = new List<int>();
    /// <summary>
    /// ids holds every marked song; needClickeIDS holds only those not yet opened.
    /// </summary>
    public List<int> needClickeIDS = new List<int>();
}

[Serializable]
public class GradeData
{
    public int pop;
    public int cnt;
    public int daypopcnt;//每天弹出记录
    public int processpopcnt;//进程只弹出一次
    public string date;
    public string firstdate;
}

[Serializable]
public class SignData
{
    /// <summary>
    /// Day of year of the last ResetSign. sign is 1 once claimed that day, and day is the streak
    /// position from 1 to 7.
    /// </summary>
    public int date;
    public int sign;
    public int day;
}

public class SongModelScript : ScriptableObject
{
    public float time = 0;
    public SongModel sm;
    
    public void Refresh()
    {
        sm.Init();
    }
}
