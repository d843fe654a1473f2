/*
 * Where AssetPathManager.getAssetLoadURL finds an asset: inside the build, at the update URL, or
 * at the streaming URL.
 */
public enum AssetLoadPathStyle
{
    AssetLoadInnerResource = 0,
    AssetLoadOutResource = 1,
    AssetLoadStreamingResource = 2,
}
