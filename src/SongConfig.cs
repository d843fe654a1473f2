/*
 * Row type for a song table. Besides the plain song fields, it turns the string lists
 * lock_condition and unlock_val into lists of integer arrays on first read and caches them.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

[Serializable]
public class SongConfig : ExternalMembers
{
    public string name;
    public int lock_type;
    public List<string> lock_condition;
    public List<string> unlock_val;

    public int tiles;
    public int max_score;
    public int bpm;
    public int icon;
    public int difficult;
    public int recommend;
    public int musicformat;

    public List<int[]> _ConditionResources = new List<int[]>();
    /// <summary>
    /// Each entry such as "1&amp;20" splits on '&amp;' into {1, 20}. Parsing only happens while the
    /// cache is empty, so entries added to lock_condition after the first read are not seen, and a
    /// non-numeric part throws FormatException.
    /// </summary>
    public List<int[]> ConditionResources { get { if (lock_condition.Count == 0) return _ConditionResources; if (_ConditionResources.Count == 0) { foreach (var str in lock_condition) { var arr = str.Split('&'); int[] conditions = new int[arr.Length]; for (int i = 0; i < arr.Length; i++) { conditions[i] = int.Parse(arr[i]); } _ConditionResources.Add(conditions); } } return _ConditionResources; } }
    public List<int[]> _UnLockValResources = new List<int[]>();
    /// <summary>
    /// Same parse and caching as ConditionResources, applied to unlock_val.
    /// </summary>
    public List<int[]> UnLockValResources { get { if (unlock_val.Count == 0) return _UnLockValResources; if (_UnLockValResources.Count == 0) { foreach (var str in unlock_val) { var arr = str.Split('&'); int[] conditions = new int[arr.Length]; for (int i = 0; i < arr.Length; i++) { conditions[i] = int.Parse(arr[i]); } _UnLockValResources.Add(conditions); } } return _UnLockValResources; } }
}
