/*
 * Picks the active language and turns text keys into localized strings. SetLanguage takes the
 * saved language id or, when none is saved, matches the device language. Setting languageid also
 * loads the matching LanguageConfig. FindValue looks a key up in one of two tables, which are
 * rebuilt by NAME from CsvConfigTables on first use, and reads the column named by the language's
 * Short code. RegisterLocalize and Localize let other code subscribe to a refresh callback.
 */
using System;
using System.Collections.Generic;
public class LanguageManager : SimpleSingleton<LanguageManager>
{
    public CustomLanguage mLanguage = CustomLanguage.English;
    private int _languageid = -1;
    public int languageid
    {
        get
        {
            return _languageid;
        }
        set
        {
            // Each assignment also fetches the config, so an id missing from LanguageCsvDic throws
            // here.
            _languageid = value;
            languageCg = SimpleSingleton<CsvConfigTables>.instance.LanguageCsvDic[_languageid];
        }
    }
    public LanguageConfig languageCg;
    private Dictionary<string, NormalLocalizeConfig> songNameLocalizeCsvDic = new Dictionary<string, NormalLocalizeConfig>();
    public Dictionary<string, NormalLocalizeConfig> SongNameLocalizeCsvDic
    {
        get
        {
            // Filled on the first read while empty and keyed by NAME, with duplicate names keeping
            // the last entry. If the source table is empty, the fill is retried on every read.
            if (songNameLocalizeCsvDic.Count == 0)
            {
                foreach (var item in SimpleSingleton<CsvConfigTables>.instance.SongNameLocalizeCsvDic)
                {
                    songNameLocalizeCsvDic[item.Value.NAME] = item.Value;
                }
            }
            return songNameLocalizeCsvDic;
        }
    }

    private Dictionary<string, NormalLocalizeConfig> normalLocalizeCsvDic = new Dictionary<string, NormalLocalizeConfig>();
    public Dictionary<string, NormalLocalizeConfig> NormalLocalizeCsvDic
    {
        get
        {
            if (normalLocalizeCsvDic.Count == 0)
            {
                foreach (var item in SimpleSingleton<CsvConfigTables>.instance.NormalLocalizeCsvDic)
                {
                    normalLocalizeCsvDic[item.Value.NAME] = item.Value;
                }
            }
            return normalLocalizeCsvDic;
        }
    }

    public void SetLanguage()
    {
        // A stored id of -1 means no saved choice, so the system language name is compared with
        // each config's Normal column. The first match is saved back through SyncLanguage.
        if (SimpleSingleton<DataManager>.Instance.STD.languageid == -1)
        {
            string str = UnityEngine.Application.systemLanguage.ToString();
            foreach (var item in SimpleSingleton<CsvConfigTables>.instance.LanguageCsvDic)
            {
                if (item.Value.Normal.Equals(str))
                {
                    languageid = item.Value.id;
                    SimpleSingleton<DataManager>.instance.SyncLanguage(languageid);
                    break;
                }

            }
        }
        else
        {
            languageid = SimpleSingleton<DataManager>.Instance.STD.languageid;
        }

        // When no config matches, id 12 is used, and unlike a matched id it is not saved.
        if (languageid == -1)
            languageid = 12;
    }

    public string FindValue(string _key, bool _sn)
    {
        // Outside play mode, keys are returned untranslated.
        if (!UnityEngine.Application.isPlaying)
            return _key;

        NormalLocalizeConfig nlc = null;
        if (_sn)
        {
            if (SongNameLocalizeCsvDic.ContainsKey(_key))
            {
                nlc = SongNameLocalizeCsvDic[_key];
            }
        }
        else
        {
            if (NormalLocalizeCsvDic.ContainsKey(_key))
            {
                nlc = NormalLocalizeCsvDic[_key];
            }
        }

        // The key itself is returned when no language is set or the key is missing from the chosen
        // table.
        if (languageid == -1 || nlc == null)
        {
            return _key;
        }
        return nlc[languageCg.Short];
    }

    private Action OnLocalizeCB;
    public void RegisterLocalize(Action _cb ,bool _regist)
    {
        // Passing _regist as true subscribes the callback to Localize, and false unsubscribes it.
        if (_regist)
        {
            OnLocalizeCB += _cb;
        }
        else
        {
            OnLocalizeCB -= _cb;
        }
    }

    public void Localize()
    {
        if(OnLocalizeCB != null)
            OnLocalizeCB.Invoke();
    }
}
