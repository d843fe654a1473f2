/*
 * Stores two real-time marks, a start set by TimeRecord(true) and an end set by TimeRecord(false);
 * DiffTime gives end minus start in seconds.
 */
using UnityEngine;

public class TimeManager : SimpleSingleton<TimeManager>
{
    private float end_time;
    private float start_time;
    /// <summary>
    /// 记录时间的接口
    /// </summary>
    /// <param name="isBegain">true 为开始记录 false结束记录</param>
    public float TimeRecord(bool isBegain)
    {
        end_time = isBegain ? end_time : Time.realtimeSinceStartup;
        start_time = isBegain ? Time.realtimeSinceStartup : start_time;
        return Time.time;
    }
    public float DiffTime { get => end_time - start_time; }

}
