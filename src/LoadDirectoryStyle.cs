using UnityEngine;

/// <summary>
/// Selects which directory root an asset bundle path is resolved against.
/// </summary>
public enum LoadDirectoryStyle
{
	PathNormal,	//都是放在streaming的目录
	PathRecord,	//原始资源路径
	PathUpdate	//更新资源路径
}
