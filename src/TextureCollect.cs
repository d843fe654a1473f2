/*
 * AssetCollect fixed to Texture, so it can be created as a ScriptableObject asset type.
 */
using UnityEngine;


public class TextureCollect : AssetCollect<Texture>
{

}
