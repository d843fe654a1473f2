/*
 * Declares shared enums for game steps, UI layer values, guide kinds, transform reset modes, song
 * phases and song end reasons.
 */
using UnityEngine;

public enum GameStep 
{
	//登陆
	LOGIN = 0,
	//UI
	UI = 1,
	//游戏
	PLAY = 2,
}

/// <summary>
/// Layer values rise from Null at -1 and MainUI at 0 up to Loading at 750, with gaps left between
/// neighbours.
/// </summary>
public enum EUILayer
{
	Null = -1,
	MainUI = 0,
	Bottom = 25,
	PanelBg = 50,
	Panel1 = 100,
	Panel2 = 150,
	Panel3 = 200,
	Panel4 = 250,
	Panel5 = 300,
	Panel6 = 350,
	Panel7 = 400,
	Panel8 = 450,
	Panel9 = 500,
	Guide = 525,
	TIPS = 550,
	Notice = 600,
	Select = 650,
	FlyWord = 700,
	Loading = 750,

}

public enum GuideType 
{
	Null = 0,

	Order = 1,	//执行序列

	PlayIsFirst = 2,	//游戏界面第一次引导
}

public enum ResetType 
{
	all = 0,

	pos = 1, 	//位置
	rot = 2, 	//旋转
	scal = 3, 	//大小
	pos_rot = 4, //位置旋转
}

public enum SongPhase 
{
	INVALID = -1,
	NULL = 0,
	STARTING = 1,
	PLAYING = 2,
	PREOVER = 3,
	OVER = 4,
	INTERVAL = 5,
}

public enum SongOverType {
	Null = 0,

	Red = 1, //失败
	End = 2, //直接结束
	OverStep = 3, // 失败
}
