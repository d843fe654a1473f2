/*
 * Holds the game's named UI colours, which Init fills once from six-digit hex strings, and
 * converts between hex text and Color. The two Relive strings are rich-text opening tags that set
 * colour and size.
 */
using UnityEngine;
using System;

public class ColorManager :SimpleSingleton<ColorManager> {
    public Color GoldColor,StarColor,EasyColor,NormalColor,HardColor,CrazyColor,WhiteColor;
    public string ReliveColor1, ReliveColor2;
    bool _init;
	public void Init () {
        if (_init) return;
        _init = true;
        WhiteColor = GetColor("FFFFFF");
        StarColor=GetColor("FF8E5C");
        GoldColor = GetColor("FFB33A");
        EasyColor = GetColor("82C6A0");
        NormalColor = GetColor("52A8EB");
        HardColor = GetColor("BB6AFF");
        CrazyColor = GetColor("FF4949");
        ReliveColor1 = "<color=#66C9C1><size=36>";
        ReliveColor2 = "<color=#FFB33A><size=45>";
	}
    /// <summary>
    /// Reads RRGGBB pairs as base 16 and fixes alpha at 1, so "FF8E5C" gives (1, 0.557, 0.361).
    /// Input shorter than six characters throws.
    /// </summary>
    public Color GetColor(string str)
    {
        Int32 R = Convert.ToInt32(str.Substring(0, 2), 16);
        Int32 G = Convert.ToInt32(str.Substring(2, 2), 16);
        Int32 B = Convert.ToInt32(str.Substring(4, 2), 16);
        return new Color((float)R / 255, (float)G / 255, (float)B / 255, 1f);  
    }
    /// <summary>
    /// Truncates each channel, so 0.5 becomes 127 (7f). The result is lowercase in square brackets,
    /// with alpha dropped.
    /// </summary>
    public string ColorToStr(Color col)
    {
        string r = ((int)(col.r * 255f)).ToString("x2");
        string g = ((int)(col.g * 255f)).ToString("x2");
        string b = ((int)(col.b * 255f)).ToString("x2");
        return "[" + r + g + b + "]";

    }
}
