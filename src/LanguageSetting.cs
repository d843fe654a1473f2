/*
 * Refresh copies every LanguageConfig from the loaded table, in the dictionary's value order, and
 * hands them to the line control with the "Language" key.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class LanguageSetting : SettingBase
{
    public LineSongControl lineControl;
    void Start()
    {
    }

    void Update()
    {
    }
    public override void Refresh()
    {
        base.Refresh();
        List<LanguageConfig> langList = new List<LanguageConfig>(SimpleSingleton<CsvConfigTables>.Instance.LanguageCsvDic.Values);

        lineControl.SetData(0, langList, "Language");
    }
}
