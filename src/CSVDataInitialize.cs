/*
 * Loads the static config tables once, at Awake. It opens the "config" asset bundle, calls Refresh
 * on every ScriptableObject in it, and then assigns the dic of seven named table assets to the
 * CsvConfigTables singleton. The flag makes any further Awake call on the same component return at
 * once.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 静态配置表格初始化
/// </summary>
public class CsvDataInitialize : MonoBehaviour
{
    private bool isHaveLoad = false;
    public void Awake()
    {
        if (isHaveLoad)
            return;
        isHaveLoad = true;
        AssetBundle ab = SimpleSingleton<LoadManager>.Instance.LoadAssetBundle("config");
        
        // The as cast gives null for an asset that doesn't implement ICsvDBExport, so every
        // ScriptableObject in the bundle has to implement it.
        foreach(var asset in ab.LoadAllAssets<ScriptableObject>())
        {
            (asset as ICsvDBExport).Refresh();
        }

        SimpleSingleton<CsvConfigTables>.Instance.SongCsvDic = ab.LoadAsset<SongConfigDB>("song_list_unity").dic;
        SimpleSingleton<CsvConfigTables>.Instance.SongNameLocalizeCsvDic = ab.LoadAsset<LocializeConfigDB>("song_name").dic;
        SimpleSingleton<CsvConfigTables>.Instance.NormalLocalizeCsvDic = ab.LoadAsset<LocializeConfigDB>("normal_localize").dic;
        SimpleSingleton<CsvConfigTables>.Instance.RewardCsvDic = ab.LoadAsset<RewardConfigDB>("reward_unity").dic;
        SimpleSingleton<CsvConfigTables>.Instance.MusicalCsvDic = ab.LoadAsset<MusicalConfigDB>("musical_unity").dic;
        SimpleSingleton<CsvConfigTables>.Instance.LanguageCsvDic = ab.LoadAsset<LanguageConfigDB>("language_localize").dic;
        SimpleSingleton<CsvConfigTables>.Instance.SongCatalogCsvDic = ab.LoadAsset<SongCatalogConfigDB>("song_catalog").dic;

    }

    /// <summary>
    /// Parses Resources/Csv/&lt;name&gt; with CSVObjMapperExt into an int-keyed dictionary; when
    /// the text asset is missing, dic keeps its previous value.
    /// </summary>
    void LoadCsvAsset<T>(ref Dictionary<int, T> dic, string CsvFileName)
    {
        var csv = Resources.Load("Csv/" + CsvFileName) as TextAsset;
        if (csv == null)
        {
            return;
        }

        var mapper = new CSVObjMapperExt();
        dic = mapper.GetIntDictFromCSVString<T>(csv.text);
    }
}
