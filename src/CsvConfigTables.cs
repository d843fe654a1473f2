using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// singleton for csv config tables
/// 静态配置表格全局唯一
/// </summary>

public class CsvConfigTables : SimpleSingleton<CsvConfigTables>
{
    /// <summary>
    /// 静态配置表格 歌曲配置 key:SongId
    /// </summary>
    public Dictionary<int, SongConfig> SongCsvDic = new Dictionary<int, SongConfig>();

    /// <summary>
    /// 多语言 歌曲名称(注：音乐节点对应的歌曲列表)
    /// </summary>
    public Dictionary<int, NormalLocalizeConfig> SongNameLocalizeCsvDic = new Dictionary<int, NormalLocalizeConfig>();

    /// <summary>
    /// 多语言 用于UI文字普通显示
    /// </summary>
    public Dictionary<int, NormalLocalizeConfig> NormalLocalizeCsvDic = new Dictionary<int, NormalLocalizeConfig>();

    /// <summary>
    /// 静态配置表格 奖励配置 key RepayId
    /// </summary>
    public Dictionary<int, RewardConfig> RewardCsvDic = new Dictionary<int, RewardConfig>();

    /// <summary>
    /// 静态配置表格 音乐节配置 key MusicalFestivalID
    /// </summary>
    public Dictionary<int, MusicalConfig> MusicalCsvDic = new Dictionary<int, MusicalConfig>();

    /// <summary>
    /// 静态配置表格 语言 key 语言ID
    /// </summary>
    public Dictionary<int, LanguageConfig> LanguageCsvDic = new Dictionary<int, LanguageConfig>();

    /// <summary>
    /// 静态配置表格 曲谱目录 key 曲谱ID
    /// </summary>
    public Dictionary<int, SongCatalogConfig> SongCatalogCsvDic = new Dictionary<int, SongCatalogConfig>();

}
