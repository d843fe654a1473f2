/*
 * Counts frames and, once more than _UpdateInterval seconds of real time have passed, turns the
 * count into frames per second. It stores the result in the static fps field and passes it to the
 * callback. Update must be called once per frame for the count to be correct. isSampleFps is a
 * separate throttle that returns true at most once per sample interval.
 */
using UnityEngine;
using System;

public class FpsDisplay  {
    public float           _UpdateInterval = 0.1f; // how often should the number update?
    private float          _SampleInterval = 0.1f; // how often should the number update?
    private float          _LastSample;
    private float          _LastInterval;                      // Last interval end time
    private int            _Frames = 0;                  // Frames over current interval
    private float          _FPS;   
    public static float    fps;
    Action<float> FPSCallBack;
    public FpsDisplay(Action<float> _cb)
    {
        FPSCallBack = _cb;
        Init();
    }
    public FpsDisplay(){}
    public void Init()
    {
        _LastInterval = Time.realtimeSinceStartup;
        _Frames = 0;
    }
    public void SetCallBack(Action<float> _cb)
    {
        FPSCallBack = _cb;
    }
    public void StartSample(float _interval)
    {
        _SampleInterval = _interval;
        _LastSample = Time.realtimeSinceStartup ;
    }
    public bool isSampleFps {
        get
        {
            if (Time.realtimeSinceStartup - _LastSample >= _SampleInterval)
            {
                _LastSample = Time.realtimeSinceStartup;
                return true;
            }
            return false;
        }
    }
    public void Update (){
            ++_Frames;
            if (Time.realtimeSinceStartup > _LastInterval + _UpdateInterval)
            {

                // For example, 7 frames over 0.116 s gives about 60 fps. Real time is used, so
                // Time.timeScale does not affect the result.
                _FPS = _Frames / (Time.realtimeSinceStartup - _LastInterval);
                fps = _FPS;
                _Frames = 0;
                _LastInterval = Time.realtimeSinceStartup;
            if (FPSCallBack != null)
            {
                FPSCallBack(_FPS);
            }
            }
        }
}
