using UnityEngine;

/// <summary>
/// Member order fixes the underlying values, so insert new kinds only at the end.
/// </summary>
public enum GameAssetStyle
{
	/// <summary>
	///  遊戲對象舉型
	/// </summary>
	PrefabObject,


	/// <summary>
	/// 圖片遊戲對象類型
	/// </summary>
	ImageObject,


	/// <summary>
	/// 文本遊戲對象類型
	/// </summary>
	TextObject,


	/// <summary>
	///材質遊戲對象類型
	/// </summary>
	MatObject,


	/// <summary>
	/// Shader類型
	/// </summary>
	ShaderObject,


	/// <summary>
	/// FBX動畫剪輯類型
	/// </summary>
	AnimClipObject,


	/// <summary>
	/// 動畫控制器類型
	/// </summary>
	AnimControlObject,


	/// <summary>
	/// 音頻文件類型
	/// </summary>
	AudioObject,


	/// <summary>
	/// 遊戲UI類型
	/// </summary>
	GUISkinObject,


	/// <summary>
	/// 字體類型
	/// </summary>
	FontObject,


	/// <summary>
	/// 場景類型
	/// </summary>
	SceneObject,


	/// <summary>
	/// 地形資源類型
	/// </summary>
	TerrainAssetObject,


	/// <summary>
	/// 光照探針類型
	/// </summary>
	LightProbesObject,


	/// <summary>
	/// 動態資源類型
	/// </summary>
	DynamicAssetObject,


	/// <summary>
	/// 天空盒資源
	/// </summary>
	CubeMapAssetObject,


	/// <summary>
	/// 光暈資源
	/// </summary>
	FlareAssetObject,

	/// <summary>
	/// 靜態場景參數資源
	/// </summary>
	SceneDataStaticObject
};
