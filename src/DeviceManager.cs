/*
 * Reads the device model and system memory once, on first Init, and flags the device as low-end.
 */
using UnityEngine;

public class DeviceManager : SimpleSingleton<DeviceManager>
{
    private bool _init = false;
    public string deviceModel;
    public int systemMemorySize;
    public bool isLowerDevice = false;
    public void Init()
    {
        if (_init) return;
        _init = true;
        deviceModel = SystemInfo.deviceModel;
        systemMemorySize = SystemInfo.systemMemorySize;
        Debug.Log(systemMemorySize);
        // Example: 768 MB sets the flag; 1024 MB sets it only when the model string exactly equals
        // the one listed model.
        isLowerDevice = systemMemorySize < 850 || deviceModel.Equals("HTC HTC HTL22");
     


    }

    public bool isDevice(string _str)
    {
        this.Init();
        return this.deviceModel.Equals(_str);
    }
}
