/*
 * Sprite collection asset with lookup by name. RealTimeInit builds the name dictionary from the
 * list, and the indexer falls back to the first sprite.
 */
using System.Collections.Generic;
using UnityEngine;

public class ImageCollect : ScriptableObject
{
    public List<Sprite> sprites = new List<Sprite>();
    public Dictionary<string, Sprite> spriteDic = new Dictionary<string, Sprite>();
    public void Add(Sprite _sprite)
    {
        sprites.Add(_sprite);
    }

    public void RealTimeInit()
    {
        // Builds only once, so sprites added later through Add are not indexed. Duplicate names
        // keep the last sprite.
        if (spriteDic.Count != 0)
            return;

        spriteDic.Clear();

        for (int i = 0; i < sprites.Count; i++)
        {
            spriteDic[sprites[i].name] = sprites[i];
        }
    }

    public Sprite this[string _name]
    {
        get
        {
            try
            {
                return spriteDic[_name];
            }
            catch (System.Exception)
            {
                // An unknown name returns the first sprite. An empty list throws here instead.
                return sprites[0];

            }
        }
    }
}
