/*
 * Holds one text in several languages, one public field per language code, and looks it up by code
 * through a dictionary that is cached after its first use.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class NormalLocalizeConfig : ExternalMembers
{
    public string NAME;

    public string EN;
    public string CN;
    public string TW;
    public string RU;
    public string DE;
    public string KR;
    public string JP;
    public string FR;
    public string AR;
    public string ES;
    public string IT;
    public string VN;
    public string PT;

    Dictionary<string, string> _valueDic = new Dictionary<string, string>();
    public Dictionary<string, string> valueDic
    {
        get
        {
            // Built on the first read and cached, so later changes to the language fields are not
            // seen. VN and PT fall back to EN when empty, e.g. VN = "" gives the EN text.
            if (_valueDic.Count == 0)
            {
                _valueDic["EN"] = this.EN;
                _valueDic["CN"] = this.CN;
                _valueDic["TW"] = this.TW;
                _valueDic["RU"] = this.RU;
                _valueDic["DE"] = this.DE;
                _valueDic["KR"] = this.KR;
                _valueDic["JP"] = this.JP;
                _valueDic["FR"] = this.FR;
                _valueDic["AR"] = this.AR;
                _valueDic["ES"] = this.ES;
                _valueDic["IT"] = this.IT;
                _valueDic["VN"] = string.IsNullOrEmpty(this.VN) ? this.EN : this.VN;
                _valueDic["PT"] = string.IsNullOrEmpty(this.PT) ? this.EN : this.PT;
            }
            return _valueDic;
        }
    }

    public string this[string _name]
    {
        get
        {
            // A code the dictionary lacks, such as "NAME", or a null code ends in the catch and
            // returns EN.
            try
            {
                return this.valueDic[_name];
            }
            catch (System.Exception)
            {
                return EN;
            }
        }
    }
}
