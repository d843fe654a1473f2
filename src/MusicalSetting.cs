/*
 * Refresh lists the instruments from the table whose lock type is 0 or 1, or that the player
 * already owns. It reverses that order and hands the list to the line control.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MusicalSetting : SettingBase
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
        List<MusicalConfig> list = new List<MusicalConfig>();
        foreach (KeyValuePair<int, MusicalConfig> kv in SimpleSingleton<CsvConfigTables>.Instance.MusicalCsvDic)
        {
            if (kv.Value.lock_type == 0 || kv.Value.lock_type == 1 || SimpleSingleton<DataManager>.Instance.IsInMusical(kv.Key))
                list.Add(kv.Value);
        }
        list.Reverse();
        lineControl.SetData(0, list, "My instrument");
    }
}
