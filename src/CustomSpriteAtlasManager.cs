/*
 * Supplies SpriteAtlas assets from asset bundles through a tag-keyed dictionary. Awake loads a
 * fixed list of atlases from the "spriteatlas" bundle, then subscribes to Unity's atlasRequested
 * event. The handler answers from the dictionary and loads any missing atlas from the bundle.
 * AutoLoad with a name loads that bundle's atlases by asset name and unloads the other bundles in
 * spriteloadArr. The ab field always holds the bundle loaded most recently.
 */
using UnityEngine;
using UnityEngine.U2D;
using System.Collections.Generic;
using System.Collections;

public class CustomSpriteAtlasManager : MonoSingleton<CustomSpriteAtlasManager>
{
    AssetBundle ab;
    public static readonly string sprite_main    = "sprite_main";
    public static readonly string sprite_play    = "sprite_play";
    public static readonly string sprite_common  = "sprite_common";
    public string[] spriteloadArr = new string[] { "sprite_main","sprite_play", };
    protected override void Awake()
    {
        // Loading runs before base.Awake and before the handler is subscribed, so every listed tag
        // is already cached when the first request arrives.
        AutoLoad();
        base.Awake();
        SpriteAtlasManager.atlasRequested += AtlasRequested;
    }
    public void AtlasRequested(string tag, System.Action<SpriteAtlas> action)
    {
        SpriteAtlas mSpriteAtlas;
        // On a miss the bundle is fetched again through LoadManager, and the result is cached even
        // if LoadAsset found nothing under that tag.
        if (!SpriteAtlasDic.TryGetValue(tag, out mSpriteAtlas))
        {
            ab = SimpleSingleton<LoadManager>.Instance.LoadAssetBundle("spriteatlas");
            mSpriteAtlas = ab.LoadAsset<SpriteAtlas>(tag);
            SpriteAtlasDic[tag] = mSpriteAtlas;
        }
        action(mSpriteAtlas);
    }

    protected override void OnDestroy()
    {
        SpriteAtlasManager.atlasRequested -= AtlasRequested;
        base.OnDestroy();
    }

    /// <summary>
    /// Uses the indexer, so a tag that was never loaded throws KeyNotFoundException instead of
    /// returning null.
    /// </summary>
    public SpriteAtlas FindAtlas(string tag)
    {
        return SpriteAtlasDic[tag];
    }

    public Dictionary<string, SpriteAtlas> TempSpriteAtlasDic = new Dictionary<string, SpriteAtlas>();
	public Dictionary<string, SpriteAtlas> SpriteAtlasDic = new Dictionary<string, SpriteAtlas>();
    string[] tags = new string[] { "Card", "CardIcon", "Common1", "HomePage", "Relive", "Settlement", "SongPlay", "SongPlayBottom", "SongPlayPop", "ParticleAtlas", "Sign", "Setting" };

    public void AutoLoad()
    {
        ab = SimpleSingleton<LoadManager>.Instance.LoadAssetBundle("spriteatlas");
        foreach (string tag in tags)
        {
            SpriteAtlasDic[tag] = ab.LoadAsset<SpriteAtlas>(tag);
        }
    }
    public void AutoLoad(string _spriteAltas)
    {
        // Only names listed in spriteloadArr are handled; a name outside it loads nothing, and
        // every listed bundle is unloaded.
        foreach (string _str in spriteloadArr)
        {
            if (_str.Equals(_spriteAltas))
            {
                ab = SimpleSingleton<LoadManager>.Instance.LoadAssetBundle(_str);
                SpriteAtlas[] ss = ab.LoadAllAssets<SpriteAtlas>();
                
                foreach (var item in ss)
                {
                    SpriteAtlasDic[item.name] = item;
                }

            }
            else
            {
                //卸载
                SimpleSingleton<LoadManager>.Instance.UnLoadAssetBundle(_str);
            }

        }
    }



    /// <summary>
    /// After 12 seconds, unloads whatever bundle ab holds then; passing true also unloads the
    /// assets loaded from it.
    /// </summary>
    IEnumerator UnLoad()
    {
        yield return new WaitForSeconds(12);
        ab.Unload(true);
    }


}
