/*
 * Measures elapsed time either in rendered frames or in real seconds since startup, and reports
 * when a set duration has passed.
 */
using UnityEngine;

public class CustomTimer {
    float dur, startTime,startFrame;
    bool Timing;
    bool FrameTimer;

    public CustomTimer(bool _frameTimer) {
        FrameTimer = _frameTimer;
    }
    /// <summary>
    /// This constructor leaves FrameTimer false, so the timer runs in real seconds and the frame
    /// count passed to SetTime has no effect.
    /// </summary>
    public CustomTimer(float _dur)
    {
        SetTime(_dur, GlobalManager.Instance.ConstFrameCnt, true);
    }
    public void SetTime(float _dur,int _frameRate = 60,bool _start = true)
    {
        dur = _dur;
        if (FrameTimer)
        {
            // Frame mode converts seconds to frames, so 2 s at a frame rate of 60 gives a
            // 120-frame target.
            dur *= _frameRate;
        }
        SetTimingState(_start);
        startTime = FrameTimer ? Time.frameCount : Time.realtimeSinceStartup;
    }
    public bool isToTime {
        get {
            if (Timing) {
                return FrameTimer ? (Time.frameCount - startTime >= dur) : (Time.realtimeSinceStartup - startTime >= dur);
            }
            return false;
        }
    }
    public float ThoughTime {
        get { return FrameTimer ? (Time.frameCount - startTime) : (Time.realtimeSinceStartup - startTime); }
    }
    public bool isTiming {
        get { return Timing; }
    }
    public void SetTimingState(bool _state) {
        Timing = _state;
    }
}
