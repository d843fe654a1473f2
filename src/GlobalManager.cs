/*
 * Shared holder for game-wide settings and state that other classes read: master volume, canvas
 * measurements, guide progress, current song configs, play flags and UI message strings. Most
 * members are plain public fields. Only the guide checks, the effect switch and the lazily created
 * FPS display contain logic.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GlobalManager : SimpleSingleton<GlobalManager>
{
    public float volume = 1.0f;

    /// <summary>
    /// GameObjPool.ReInitPool uses canvasValue.x as the local x position for parked pooled objects.
    /// </summary>
    public Vector2 canvasValue;
    public Vector2 scaleRateToScene;
    public Vector2 scaleRateToReference;
    public float canvas_Y_Dpi;

    public int ConstFrameCnt = 60;
    public bool musicalRefresh = true;
    public bool settingRefresh = true;

    public bool isMute;
    public bool isSign;
    public GameStep gameStep = GameStep.UI;
    public bool nativeGuade = true;
    public bool toggle_valid = true;

    #region new
    public int newBuyID = -1;
    public List<int> newIDs = new List<int>();
    public List<int> newCollectIDs = new List<int>();
    public int firstSongID = 27;
    #region guide
    public GuideType customGuideType = GuideType.Order;

    public int FirstGuide()
    {
        // Gives 1 only for the PlayIsFirst guide type and 0 for every other type.
        if (customGuideType == GuideType.PlayIsFirst)
            return 1;
        return 0;
    }

    /// <summary>
    /// guides must be assigned before isGuided is called with a step other than 0, and that step
    /// must be a valid index into the array.
    /// </summary>
    public int[] guides;//0未出现 1出现已取消 >2成功完成
    public Vector3 firstGuidePos;
    public Transform firstGuideTarget;
    public GameStep lgameStep;
    public bool isGuided(int _step)
    {
        // Step 0 counts as guided without reading the array; any other step checks whether its
        // flag equals 1.
        return (_step == 0) || (guides[_step] == 1);
    }
    #endregion
    #endregion

    //human element
    public bool useEffect
    {
        get
        {
            // Effects are on unless DeviceManager marks the device as a lower device.
            return !SimpleSingleton<DeviceManager>.instance.isLowerDevice;
        }
    }

    public string loadfail = "Video can not be loaded";

    public SongConfig sc;
    public SongConfig sc_temp;

    public string coin_not_enough = "Not enough coins.";
    public string star_not_enough = "Not enough stars.";
    public bool isAutoPlay;
    public System.Type GetType(string _type)
    {
        return System.Type.GetType(_type);
    }

    public bool quit;

    private FpsDisplay _fps;
    public FpsDisplay fps
    {
        get
        {
            // Built on first access and then reused by every later read.
            if (_fps == null)
            {
                _fps = new FpsDisplay();
            }
            return _fps;
        }
    }
}
