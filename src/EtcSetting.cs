using UnityEngine;
using UnityEngine.UI;

public class EtcCls
{
    public int etcType;
    public int value;
    public string str;
}

public class EtcSetting1 : SettingBase
{

    public LineSongControl lineControl;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
    public override void Refresh()
    {
        base.Refresh();

        EtcCls soundCls = new EtcCls();
        soundCls.etcType = 1;
        soundCls.str = "Sound";
        soundCls.value = SimpleSingleton<GlobalManager>.Instance.isMute == true ? 0 : 1;
        EtcCls[] etcArr = new EtcCls[] {
            soundCls
        };
        lineControl.SetData(0, etcArr, "Menu");
    }

}
