/*
 * Gathers fixed asset path strings in one place so every loader refers to the same locations.
 * Values ending in a slash are folder prefixes, and the rest name single prefabs.
 */
using UnityEngine;

public class PathManager
{

    public const string SongCfPath = "SongCf/";

    public const string SongMPath = "SongM/";

    /// <summary>
    /// This path is also the folder that holds the two star effects below.
    /// </summary>
    public const string NotePath = "Prefabs/Note";

    public const string LineImagePath = "Prefabs/LineImage";

    public const string SongItemPath = "Prefabs/SongItem";

    public const string MusicPath = "Music/";

    public const string SingleGuide="Prefabs/SingleGuide";

    public const string SingleFinger="Prefabs/SingleFinger";

    public const string CardGoldAndStarEffPath = "Prefabs/Effect/jingbi_1";

    public const string StarEffectPath1 = "Prefabs/Note/xingxing_1";

    public const string StarEffectPath2 = "Prefabs/Note/xingxing_2";

    public const string CardEffectPath1 = "Prefabs/Effect/kapai_1";

    public const string CardEffectPath2 = "Prefabs/Effect/kapai_2";

    public const string PopEffPath = "Prefabs/Effect/wenzi_1";

    /// <summary>
    /// UI prefabs sit under Prefabs/UI.
    /// </summary>
    public const string EndlessHintDlg = "Prefabs/UI/EndlessHintDlg";

    public const string PopTextSpecial = "Prefabs/UI/PopTextSpecial";
     
    
}
