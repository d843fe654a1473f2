/*
 * ScriptableObject pairing language names with sprites by position and looking sprites up by
 * language name. Unknown names, or lookups before RealTimeInit, fall back to the first sprite.
 */
using System.Collections.Generic;

using UnityEngine;

public class LanguageScript : ScriptableObject
{
    public List<string> lauguages = new List<string>();

    public List<Sprite> sprites = new List<Sprite>();

    public Dictionary<string, Sprite> spriteDic = new Dictionary<string, Sprite>();

    public void Add(Sprite _sprite)
    {
        sprites.Add(_sprite);
    }

    public void RealTimeInit()
    {
        if (spriteDic.Count != 0)
            return;
        spriteDic.Clear();
        // lauguages and sprites must match by position, and a shorter sprites list throws here.
        // Add appends only a sprite, so it needs a matching lauguages entry.
        for (int i = 0; i < lauguages.Count; i++)
        {
            spriteDic[lauguages[i]] = sprites[i];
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
                return sprites[0];
            }
        }
    }
}
